using UnityEngine;

namespace tactical.persistentstorage
{
	public class ProgressLoad : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			// Runs once, before this component's first frame update.
			StorageManager.Instance.LoadData2 (true);
		}
	}
}
