/*
 * Swaps a renderer's shared material between its starting one and a scoped one when asked. It does
 * nothing without a Renderer.
 */
using UnityEngine;

public class SwitchMaterialOnObjectWhenScoped : MonoBehaviour
{
	[SerializeField]
	private Material scopedMaterial;

	private Renderer myRenderer;
	private Material normalMaterial;

	void Awake()
	{
		myRenderer = GetComponent<Renderer>();
		if (myRenderer)
		{
			// Captured once in Awake, so that toggleMaterial(false) restores it.
			normalMaterial = myRenderer.sharedMaterial;
		}
	}

	public void toggleMaterial(bool useScopedMaterial)
	{
		if (myRenderer)
		{
			myRenderer.sharedMaterial = useScopedMaterial ? scopedMaterial : normalMaterial;
		}
	}
}
