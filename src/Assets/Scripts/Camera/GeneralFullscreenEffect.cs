/*
 * A full-screen image effect that runs the camera output through one material via a render texture
 * it owns. Start turns the component off if render textures are unsupported. OnRenderImage makes
 * the texture match the source size, and OnDisable destroys it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GeneralFullscreenEffect : ImageEffectBase
{
	[SerializeField]
	private Material material;
	private RenderTexture renderTexture;
	
	protected override void Start() {
		if (!SystemInfo.supportsRenderTextures) {
			Debug.LogError("RenderTexture not supported by platform");
			enabled = false;
			return;
		}
		
		base.Start();
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		
		DestroyImmediate(renderTexture);
	}
	
	void OnRenderImage( RenderTexture source, RenderTexture destination ) {		
		// Rebuilt when missing or when the source size changes, such as after a resolution change;
		// the new texture is first filled with the source.
		if ( renderTexture == null || renderTexture.width != source.width || renderTexture.height != source.height ) {
			DestroyImmediate( renderTexture );
			renderTexture = new RenderTexture( source.width, source.height, 0 );
			// Hidden and not saved, so it never appears in the scene or the asset files.
			renderTexture.hideFlags = HideFlags.HideAndDontSave;
			Graphics.Blit(source, renderTexture);
		}

		// Writes the material's output into the owned texture and then copies that texture to the
		// screen.
		Graphics.Blit(source, renderTexture, material);
		Graphics.Blit(renderTexture, destination);
	}
}
