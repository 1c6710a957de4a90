/*
 * Sets the screen to a fraction of the resolution found at first use, with a fraction chosen for
 * the scene type, except on the Windows editor and player. The first Awake on another platform
 * records the starting resolution in a static field. Every later scale, including the
 * loading-screen call, is taken from that recorded value. OnDisable sets the screen back to the
 * recorded resolution. Sniper scenes also enable bloom on the main camera when the saved bloom
 * preference is 1, on every platform.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Attach to cameras to set their resolutions to values modified by the quality presets
/// </summary>
public class SetResolution : MonoBehaviour
{
	/// <summary>
	/// Static so the first resolution seen is kept across scenes and later scales do not build on
	/// earlier ones.
	/// </summary>
	private static bool initialResolutionSet = false;
	private static Resolution initialResolution;
	
	[SerializeField]
	private float menuSceneResolutionFactor = 1.0f;
	
	[SerializeField]
	private float sniperSceneResolutionFactor = 0.625f;
	
	[SerializeField]
	private float gunshipSceneResolutionFactor = 0.5f;
	
	private enum SceneType
	{
		SCENE_UNKNOWN,
		SCENE_MENU,
		SCENE_SNIPER,
		SCENE_GUNSHIP,
		SCENE_CHESTOPENING
	}
	
	[SerializeField]
	private SceneType sceneType;

	public SetResolution() {
	}

	private void Awake()
	{
		// Not applicable to the Windows editor or player
		if ( Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer ) {
			if ( !initialResolutionSet ) {
				initialResolution = Screen.currentResolution;
				Debug.Log( "Initial resolution: " + initialResolution.width + ", " + initialResolution.height );
				initialResolutionSet = true;
			}
		
			float resolutionFactor = 1.0f;
			switch ( sceneType ) {
				case SceneType.SCENE_MENU:
					resolutionFactor = menuSceneResolutionFactor;
					break;
				case SceneType.SCENE_SNIPER:
					// With saved quality setting 3 the sniper scene keeps the full factor of 1.
					if ( PlayerPrefs.GetInt( tactical.menu.QualitySettings.QualitySettingsName, 0 ) != 3 ) {
						resolutionFactor = sniperSceneResolutionFactor;
					}
					break;
				case SceneType.SCENE_GUNSHIP:
					resolutionFactor = gunshipSceneResolutionFactor;
					break;
				case SceneType.SCENE_CHESTOPENING:
					resolutionFactor = menuSceneResolutionFactor;
					break;
			}
			
			// The cast drops the fraction: 1920x1080 at the gunship factor 0.5 gives 960x540.
			int targetWidth = (int) (initialResolution.width * resolutionFactor);
			int targetHeight = (int) (initialResolution.height * resolutionFactor);
			Debug.Log( "Setting resolution: " + targetWidth + ", " + targetHeight );
			Screen.SetResolution( targetWidth, targetHeight, true, 0 );
		}
		
		// Runs on every platform, unlike the resolution change above.
		switch ( sceneType ) {
			case SceneType.SCENE_SNIPER:
				if ( PlayerPrefs.GetInt( tactical.menu.QualitySettings.BloomName, 0) == 1 ) {
					Camera.main.GetComponent<BloomOptimized>().enabled = true;
				}
				break;
		}
	}
	
	public void SetInLoadingScreensResolution( float targetResolutionFactor ) {
		// Not applicable to the Windows editor or player
		if ( Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer ) {
			
			// Scales from the resolution that Awake recorded, so an Awake on this platform needs
			// to have run first.
			int targetWidth = (int) (initialResolution.width * targetResolutionFactor);
			int targetHeight = (int) (initialResolution.height * targetResolutionFactor);
			Debug.Log( "Setting resolution: " + targetWidth + ", " + targetHeight );
			Screen.SetResolution( targetWidth, targetHeight, true, 0 );
		}
	}
	
	private void OnDisable()
	{
		// Not applicable to the Windows editor or player
		if ( Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer ) {
			Screen.SetResolution( initialResolution.width, initialResolution.height, true, 0 );
		}
	}
}
