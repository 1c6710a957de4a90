/*
 * Runs in edit mode as well as play mode, and every frame moves point 1 of this object's
 * UILineRenderer to the world x and y of nextTech, doing nothing while nextTech is unset.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TechTreeProgressionLine : MonoBehaviour {

	public Image nextTech;
	LineRenderer linerenderer;
	UILineRenderer uilinerenderer;

	// Use this for initialization
	void Start () {
		uilinerenderer = gameObject.GetComponent<UILineRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		updatePosition();
	}

	void updatePosition()
	{
		if (nextTech != null)
		{
			Vector3 position = nextTech.transform.position;
			uilinerenderer.Points[1].Set(position.x, position.y);
		}
	}
}
