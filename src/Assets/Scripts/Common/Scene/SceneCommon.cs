/*
 * Configures the shared manager objects under one scene root, switching named child objects on or
 * off in Awake according to the scene type set in the inspector. It exposes itself as a static
 * instance and keeps a static restart flag that flips on each sniper-scene load. Shortly after a
 * sniper scene starts, it chooses which soft-boost activator to show, and in sniper scenes it
 * turns off the player hit effects once the game leaves its normal state. Its branches read static
 * state from the sniper and gunship game modes and from GameHelpers.
 */
using UnityEngine;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.characters;
using tactical.objectivesystem;

namespace tactical.scene
{
	public class SceneCommon : MonoBehaviour 
	{
		/// <summary>
		/// Set per scene in the inspector; the default SCENE_UNKNOWN matches no branch in Awake, so
		/// no child is touched.
		/// </summary>
		[SerializeField]
		SceneType sceneType = SceneType.SCENE_UNKNOWN;

		public enum SceneType
		{
			SCENE_UNKNOWN,
			SCENE_MENU,
			SCENE_SNIPER,
			SCENE_GUNSHIP,
			SCENE_MISSILE,
			SCENE_CHESTOPENING
		}

		public SceneType CurrentSceneType
		{
			get
			{
				return sceneType;
			}
		}

		/// <summary>
		/// Static, so it survives scene loads; each sniper-scene Awake inverts it, e.g. false to
		/// true on the first load and back to false on the next.
		/// </summary>
		public static bool restart = false;

		/// <summary>
		/// Assigned in Awake, so it is null before any SceneCommon wakes and refers to the most
		/// recently awakened one afterwards.
		/// </summary>
		static SceneCommon instance = null;

		public static SceneCommon Instance
		{
			get
			{
				return SceneCommon.instance;
			}
		}

		// Use this for initialization
		void Start () 
		{
		
		}

		/// <summary>
		/// Every name passed to transform.Find must be a direct child of this object; Find returns
		/// null otherwise and the chained gameObject access throws.
		/// </summary>
		void Awake()
		{
			instance = this;


			if (sceneType == SceneType.SCENE_SNIPER) 
			{
				restart = !restart;
				transform.Find ("_SniperHUD").gameObject.SetActive(true);
				
				if (!SniperGameMode.IsInSummary) 
				{
					transform.Find ("_BlackScreen").gameObject.SetActive(true);
				} else 
				{
					transform.Find ("_BlackScreen").gameObject.SetActive(false);
				}
				
				transform.Find ("_PlayerStats").gameObject.SetActive(true);
				transform.Find ("_SniperGameMode").gameObject.SetActive(true);
				transform.Find ("_GameHelpers").gameObject.SetActive(true);
				transform.Find ("_SniperGamePlayer").gameObject.SetActive(true);
				transform.Find ("_SniperRifleActivator").gameObject.SetActive(true);
				transform.Find ("_MarkerSystem").gameObject.SetActive(true);
				transform.Find ("_ObjectiveSystem").gameObject.SetActive(true);
				transform.Find ("_SoundManager").gameObject.SetActive(true);
				transform.Find ("_LightmapManager").gameObject.SetActive(true);
				transform.Find ("_CameraShake").gameObject.SetActive(true);
				transform.Find ("_PlayerHitEffectSystem").gameObject.SetActive(true);
				transform.Find ("_CorpseDisposalManager").gameObject.SetActive(true);

				EnemyWaveController waveController = FindObjectOfType <EnemyWaveController>();
				BaseObjective objective = FindObjectOfType <BaseObjective>();

				// A wave controller with no objective in the scene selects wave play: the wave UI
				// is shown and the corpse limit drops to 3.
				if(waveController && !objective)
				{
					transform.Find ("WaveCanvas").gameObject.SetActive(true);
					transform.Find ("_CorpseDisposalManager").GetComponent<CorpseDisposalManager>().maxCorpseCount = 3;
				}
				else
				{
					transform.Find ("WaveCanvas").gameObject.SetActive(false);
				}

				// Invoke looks LateStart up by its name string, so that method must keep its name;
				// it is scheduled only for sniper scenes.
				Invoke("LateStart", 0.01f);
			} 
			else if(sceneType == SceneType.SCENE_MENU)
			{
				transform.Find ("_SniperHUD").gameObject.SetActive(false);
				transform.Find ("_BlackScreen").gameObject.SetActive(true);
				transform.Find ("_PlayerStats").gameObject.SetActive(true);	
				transform.Find ("_GameHelpers").gameObject.SetActive(true);
				transform.Find ("_SniperGamePlayer").gameObject.SetActive(true);
				transform.Find ("_SoundManager").gameObject.SetActive(true);
				transform.Find ("_CameraShake").gameObject.SetActive(false);	
				transform.Find ("_CorpseDisposalManager").gameObject.SetActive(false);
			}
			else if (sceneType == SceneType.SCENE_GUNSHIP)
			{
				transform.Find ("_CanvasGunShip").gameObject.SetActive(true);
				transform.Find ("_SniperHUD").gameObject.SetActive(false);
				if (!GunshipGameMode.IsInSummary) 
				{
					transform.Find ("_BlackScreen").gameObject.SetActive(true);
				} else 
				{
					transform.Find ("_BlackScreen").gameObject.SetActive(false);
				}
				transform.Find ("_PlayerStats").gameObject.SetActive(true);
				transform.Find ("_GameHelpers").gameObject.SetActive(true);
				transform.Find ("_MarkerSystem").gameObject.SetActive(true);
				transform.Find ("_ObjectiveSystem").gameObject.SetActive(true);
				transform.Find ("_SoundManager").gameObject.SetActive(true);
				transform.Find ("_LightmapManager").gameObject.SetActive(true);
				transform.Find ("_SniperGameMode").gameObject.SetActive(false);
				transform.Find ("_GunshipGameMode").gameObject.SetActive(true);
				transform.Find ("_CorpseDisposalManager").gameObject.SetActive(false);
				// Only SoftBoostActivationGunship ends active, since it is switched off and then
				// on again.
				transform.Find ("SoftBoostActivationSniper").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationMinigun").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationGunship").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationGunship").gameObject.SetActive(true);
				// GameObject.Find searches the whole scene rather than just children, and returns
				// null when no active object has that name.
				GameObject pspobj = GameObject.Find("_SniperSceneParameters");
				if(pspobj != null)
				{pspobj.SetActive(false);}

			}
			else if(sceneType == SceneType.SCENE_MISSILE)
			{
				transform.Find ("_BlackScreen").gameObject.SetActive(true);
				transform.Find ("_PlayerStats").gameObject.SetActive(true);
				transform.Find ("_GameHelpers").gameObject.SetActive(true);
				transform.Find ("_MarkerSystem").gameObject.SetActive(true);
				transform.Find ("_ObjectiveSystem").gameObject.SetActive(true);
				transform.Find ("_SoundManager").gameObject.SetActive(true);
				transform.Find ("_LightmapManager").gameObject.SetActive(true);
				transform.Find ("_CameraShake").gameObject.SetActive(true);
				transform.Find ("_CorpseDisposalManager").gameObject.SetActive(false);
			}
			else if(sceneType == SceneType.SCENE_CHESTOPENING)
			{
				transform.Find ("_SniperHUD").gameObject.SetActive(false);
				
				transform.Find ("_BlackScreen").gameObject.SetActive(true);
				
				transform.Find ("_PlayerStats").gameObject.SetActive(true);
				transform.Find ("_GameHelpers").gameObject.SetActive(true);
				transform.Find ("_SniperGamePlayer").gameObject.SetActive(true);
				transform.Find ("_SoundManager").gameObject.SetActive(true);
				transform.Find ("Pause Canvas").gameObject.SetActive(false);
				transform.Find ("_CameraShake").gameObject.SetActive(false);	
				transform.Find ("_CorpseDisposalManager").gameObject.SetActive(false);
			}


		}
		
			
		void Update()
		{

			// Reads the type through Instance, the last awakened SceneCommon. Transform.Find also
			// returns inactive children, so this disables the hit effect object again every frame
			// while the state is not normal.
			if (Instance.CurrentSceneType == SceneType.SCENE_SNIPER && SniperGameMode.GameState != SniperGameMode.SniperGameState.SNIPERGAME_NORMAL) 
			{
                Transform playerHitEffedSystem = transform.Find("_PlayerHitEffectSystem");
                if (playerHitEffedSystem != null)
                {
                    playerHitEffedSystem.gameObject.SetActive(false);
                }
			}



		}

		/// <summary>
		/// Turns all three activators off and then switches on the one that matches the level: the
		/// minigun activator when GameHelpers.IsMinigunLevel holds, otherwise the sniper one.
		/// </summary>
		void LateStart()
		{
			if (GameHelpers.IsMinigunLevel) 
			{
				transform.Find ("SoftBoostActivationSniper").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationMinigun").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationGunship").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationMinigun").gameObject.SetActive(true);
			} else 
			{
				transform.Find ("SoftBoostActivationSniper").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationMinigun").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationGunship").gameObject.SetActive(false);
				transform.Find ("SoftBoostActivationSniper").gameObject.SetActive(true);
			}
		}

	}
}
