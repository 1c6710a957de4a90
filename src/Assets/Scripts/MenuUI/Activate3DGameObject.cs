/*
 * On Awake, hides the listed objects. If the list is empty or unset, it first fills the list with
 * every direct child and hides those.
 */
using UnityEngine;

public class Activate3DGameObject : MonoBehaviour
{
	public GameObject[] myChildren;

	void Awake()
	{
		if (myChildren == null || myChildren.Length == 0)
		{
			myChildren = new GameObject[transform.childCount];
			for (int i = 0; i < myChildren.Length; i++)
			{
				myChildren[i] = transform.GetChild(i).gameObject;
			}
		}
		foreach (GameObject child in myChildren)
		{
			child.SetActive(false);
		}
	}
}
