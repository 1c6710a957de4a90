using UnityEngine;
using System;

using tactical.gamemode.sniper;
using tactical.misc;

namespace tactical.scene
 {
	public class SniperSceneParameters : MonoBehaviour
	{
		[SerializeField]
		int initialClipCount = 4;

		[SerializeField]
		bool unlimitedClipCount = false;
		
		[SerializeField]
		float maxBulletSimulationTime = 3.0f;
		
		[SerializeField]
		float initialPlayerHealth = 5.0f;
		
		[SerializeField]
		Vector3 bulletSpawnCameraOffset = Vector3.zero;
		
		[SerializeField]
		bool atNightLevel = false;
		
		/// <summary>
		/// Instance is whichever SniperSceneParameters ran Awake last.
		/// </summary>
		static SniperSceneParameters instance = null;

        WindParameters windParameters;

		public static SniperSceneParameters Instance
		{
			get { return SniperSceneParameters.instance; }
		}

		public int InitialClipCount
		{
			get
			{
				return this.initialClipCount;
			}
		}
		
		public bool UnlimitedClipCount
		{
			get
			{
				return this.unlimitedClipCount;
			}
		}

		/// <summary>
		/// Time period in seconds after which the bullet will automatically stop simulating. 
		/// Used to remove bullets which went to infinity on a headlong path.
		/// </summary>
		/// <value>The max bullet simulation time.</value>
		public float MaxBulletSimulationTime
		{
			get
			{
				return this.maxBulletSimulationTime;
			}
		}
		
		public bool AtNightLevel
		{
			get
			{
				return this.atNightLevel;
			}
		}
		
		/// <summary>
		/// Used to offset raytrace point at which the bullet will be spawned.
		/// Used because the barrel doesn't align with camera screen center.
		/// </summary>
		/// <value>The bullet spawn camera offset.</value>
		public Vector3 BulletSpawnCameraOffset
		{
			get
			{
				return this.bulletSpawnCameraOffset;
			}
		}
		
		public Vector3 WindVector
		{
			get 
			{
				if (this.windParameters != null) 
				{
					return this.windParameters.CurrentWindVector;
				}

				// Fallback wind used when the scene has no WindParameters.
				return new Vector3(0.1f, 0.0f, 0.0f);
			}
		}

        Transform rifleTransform = null;

        public Transform RifleTransform
        {
            get
            {
                return rifleTransform;
            }
        }

		void Awake()
		{
			instance = this;

            // Looked up once. A WindParameters that appears later is not picked up.
            this.windParameters = UnityEngine.Object.FindObjectOfType<WindParameters>();

            // Requires an object tagged MainCamera. The attach point starts at the camera's
            // position and is parented to the camera's parent, so it follows that parent and not
            // the camera's own rotation.
            rifleTransform = new GameObject().transform;
            rifleTransform.name = "RifleAttachTransform";
            rifleTransform.position = Camera.main.transform.position;
            rifleTransform.parent = Camera.main.transform.parent;
		}

	    void Start()
		{
			// Resets the player's health each time this component starts.
			SniperGameMode.PlayerHealth = this.initialPlayerHealth;
		}
	}
}
