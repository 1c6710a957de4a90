using UnityEngine;

/// <summary>
/// Persists across scene loads; Unity only does this for root objects.
/// </summary>
public class MenuSoldierScript : MonoBehaviour
{
	void Awake ()
	{
		// Don't destroy this object when loading a new level
		DontDestroyOnLoad(transform.gameObject);	
	}
}
