/*
 * Draws one crosshair texture from a list at the centre of the screen with the immediate-mode GUI
 * every GUI pass. The centred rectangle is computed once in Start from the selected texture's
 * size.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossHair : MonoBehaviour 
{
	//PUBLIC DECLARATIONS
	public List<Texture2D> crosshairTexture;
	public int currentTexture;
	
	//PRIVATE DECLARATIONS
	Rect position;
	
	private void Start()
	{
		// Integer division centres the texture: a 1920-wide screen and a 64-pixel texture give x =
		// 928. The rectangle is not recomputed if the screen or the texture changes later.
		position = new Rect((Screen.width - crosshairTexture[currentTexture].width) / 2,(Screen.height - crosshairTexture[currentTexture].height) / 2, crosshairTexture[currentTexture].width, crosshairTexture[currentTexture].height);
	}
	
	private void OnGUI()
	{
		GUI.DrawTexture(position, crosshairTexture[currentTexture]);
	}
}
