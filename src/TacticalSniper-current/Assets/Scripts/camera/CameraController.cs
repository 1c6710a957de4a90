/*
 * Runs the camera as a state machine: Start builds one state object per CameraStateType, gives
 * each its inspector-configured properties and the shared camera references, initializes them all,
 * then activates the initial state. Each frame Update drives the active state and asks it for a
 * successor through TransferToState. Any value other than STATE_NONE makes ActivateState stop the
 * old state and start the new one. FixedUpdate and LateUpdate are forwarded to whichever state is
 * active. Other code reads shared property objects through this controller, so one state can seed
 * values for the next before the switch happens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using tactical.gamemode.missile;
using tactical.misc;

namespace tactical.camera
{
	public class CameraController : MonoBehaviour {

		/// <summary>
		/// Selects when the bullet camera may be used; within this class the values are only stored
		/// and handed out through the two public getters.
		/// </summary>
		public enum BulletCameraActivationType
		{
			ACTIVATE_ON_LAST_ENEMY = 0,
			ACTIVATE_RANDOM = 1,
			ACTIVATE_ALWAYS = 2,
			ACTIVATE_NEVER = 3
		}

        [System.Serializable]
        public struct BulletCameraActivationProperties
        {
            public BulletCameraActivationType bulletCameraActivationType;
            public float bulletCameraActivationPercent;

            public BulletCameraActivationProperties(BulletCameraActivationType type, float percent)
            {
                bulletCameraActivationType = type;
                bulletCameraActivationPercent = percent;
            }
        }

		public CameraStateType InitialState { get { return initialState; }}

		public CameraMissileCrashedState.MissileCrashedProperties MissileCrashedProperties { get { return missileCrashedProperties; } }

		[SerializeField]
		CameraStateType initialState = CameraStateType.STATE_SNIPER_RIFLE;

		[SerializeField]
		private CameraSniperTransitionState.SniperTransitionProperties sniperTransitionProperties;

		[SerializeField]
		private CameraSniperFollowBulletState.SniperFollowBulletProperties sniperFollowBulletProperties;

        /// <summary>
        /// Alternative follow-bullet settings. Every activation of the follow-bullet state replaces
        /// that state's properties with one entry of this array, so the single
        /// sniperFollowBulletProperties above is only what the state sees during Initialize and
        /// until its first activation.
        /// </summary>
        [SerializeField]
        private CameraSniperFollowBulletState.SniperFollowBulletProperties[] sniperFollowBulletProperties2;

		public CameraSniperRifleState.SniperRifleProperties GetSniperRifleProperties()
		{
			return sniperRifleProperties;
		}

		[SerializeField]
		private CameraSniperRifleState.SniperRifleProperties sniperRifleProperties;

		[SerializeField]
		private CameraGunShipState.GunShipProperties gunShipProperties;

		[SerializeField]
		private CameraMissileInFlightState.MissileInFlightProperties missileInFlightProperties;

		[SerializeField]
		private CameraMissileLockTargetState.MissileLockTargetProperties missileLockTargetProperties;
		public CameraMissileLockTargetState.MissileLockTargetProperties MissileLockTargetProperties { get { return missileLockTargetProperties; } }

		[SerializeField]
		private CameraMissileCrashedState.MissileCrashedProperties missileCrashedProperties;

		[SerializeField]
		private CameraMissileHitState.MissileHitProperties missileExplodedProperties;

        [SerializeField]
        private CameraPredatorState.PredatorProperties predatorProperties;

		/// <summary>
		/// Holds the type of the previously active state while ActivateState runs, which is how it
		/// detects a return from the bullet camera.
		/// </summary>
		CameraStateType CurrentCameraStateType;
		
		[SerializeField]
		private CameraRTSState.RTSProperties rtsProperties;


		private Camera cameraComponent;
		private Dictionary<CameraStateType, CameraBaseState> states;

		
		/// <summary>
		/// Projection matrix captured at the end of Start, after the initial state has been started
		/// and updated once.
		/// </summary>
		public Matrix4x4 OriginalCameraFrustum { get; set; }

		private CameraBaseState activeState;				
		public CameraBaseState ActiveState { get { return activeState; } }
		
		public bool StartSniperTransition { get; set; }
		public Transform TargetSniperTransform { get; set; }

		/// <summary>
		/// Both default to ACTIVATE_RANDOM, with 0.25 for the sniper mode and 0.15 for the wave
		/// mode; the inspector may override them.
		/// </summary>
		[Header("Bullet Camera Properties")]
		[SerializeField]
		private BulletCameraActivationProperties bulletCameraActivationSniper = new BulletCameraActivationProperties(BulletCameraActivationType.ACTIVATE_RANDOM, 0.25f);
		[SerializeField]
		private BulletCameraActivationProperties bulletCameraActivationWave = new BulletCameraActivationProperties(BulletCameraActivationType.ACTIVATE_RANDOM, 0.15f);

		public BulletCameraActivationProperties BulletCameraActivationSniper { get { return bulletCameraActivationSniper; } }
		public BulletCameraActivationProperties BulletCameraActivationWave { get { return bulletCameraActivationWave; } }

		private CustomRandomGenerator randomGenerator = new CustomRandomGenerator();

		void Start()
		{
			cameraComponent = GetComponent<Camera> ();

			states = new Dictionary<CameraStateType, CameraBaseState>();

			states [CameraStateType.STATE_SNIPER_RIFLE] = new CameraSniperRifleState ();			
			states [CameraStateType.STATE_SNIPER_TRANSITION] = new CameraSniperTransitionState ();
			states [CameraStateType.STATE_SNIPER_FOLLOW_BULLET] = new CameraSniperFollowBulletState ();
			
			states [CameraStateType.STATE_GUN_SHIP] = new CameraGunShipState ();

			states [CameraStateType.STATE_MISSILE_INFLIGHT] = new CameraMissileInFlightState ();
			states [CameraStateType.STATE_MISSILE_LOCKTARGET] = new CameraMissileLockTargetState ();
			states [CameraStateType.STATE_MISSILE_CRASHED] = new CameraMissileCrashedState ();
			states [CameraStateType.STATE_MISSILE_HIT] = new CameraMissileHitState ();

			states [CameraStateType.STATE_RTS] = new CameraRTSState ();

			states [CameraStateType.STATE_PREDATOR] = new CameraPredatorState ();

			((CameraSniperRifleState)states [CameraStateType.STATE_SNIPER_RIFLE]).Properties = sniperRifleProperties;
			((CameraSniperTransitionState)states [CameraStateType.STATE_SNIPER_TRANSITION]).Properties = sniperTransitionProperties;
			((CameraSniperFollowBulletState)states [CameraStateType.STATE_SNIPER_FOLLOW_BULLET]).Properties = sniperFollowBulletProperties;

			((CameraGunShipState)states [CameraStateType.STATE_GUN_SHIP]).Properties = gunShipProperties;

			((CameraMissileInFlightState)states [CameraStateType.STATE_MISSILE_INFLIGHT]).Properties = missileInFlightProperties;
			((CameraMissileLockTargetState)states [CameraStateType.STATE_MISSILE_LOCKTARGET]).Properties = missileLockTargetProperties;
			((CameraMissileCrashedState)states [CameraStateType.STATE_MISSILE_CRASHED]).Properties = missileCrashedProperties;			
			((CameraMissileHitState)states [CameraStateType.STATE_MISSILE_HIT]).Properties = missileExplodedProperties;

			((CameraRTSState)states [CameraStateType.STATE_RTS]).Properties = rtsProperties;

			((CameraPredatorState)states [CameraStateType.STATE_PREDATOR]).Properties = predatorProperties;

			// Every state shares the same controller, GameObject and Camera component. Initialize
			// runs once per state here, while Start and Stop run on every activation.
			foreach (var state in states.Values) {
				state.CameraController = this;
				state.CameraObject = gameObject;
				state.CameraComponent = cameraComponent;
				state.Initialize();
			}
			
			// Because old and new type are the same here, the rifle-after-bullet-camera branch in
			// ActivateState cannot fire on this first activation.
			CurrentCameraStateType = initialState;
			ActivateState (initialState);


			OriginalCameraFrustum = cameraComponent.projectionMatrix;

		}

		/// <summary>
		/// Switches in a fixed order: stop the old state, pick the new one, adjust its properties,
		/// start it, record its type, then run one Update so the new state places the camera in the
		/// same frame as the switch. On the first call activeState is null, so nothing is stopped.
		/// </summary>
		private void ActivateState(CameraStateType newStateType)
		{
			if ( activeState != null )
			{
				activeState.Stop ();
			}

			activeState = states [newStateType];

            // The index comes from randomGenerator.RandomRange(0, 3), so
            // sniperFollowBulletProperties2 needs as many entries as that call can return.
            if (newStateType == CameraStateType.STATE_SNIPER_FOLLOW_BULLET)
            {
                int newBulletCamIndex = randomGenerator.RandomRange(0, 3);
                ((CameraSniperFollowBulletState)states[CameraStateType.STATE_SNIPER_FOLLOW_BULLET]).Properties = sniperFollowBulletProperties2[newBulletCamIndex];
            }
            else if (newStateType == CameraStateType.STATE_SNIPER_RIFLE && CurrentCameraStateType == CameraStateType.STATE_SNIPER_FOLLOW_BULLET)
            {
                ((CameraSniperRifleState)states[CameraStateType.STATE_SNIPER_RIFLE]).BulletCameraJustFinished = true;
            }

			activeState.Start ();
			// Recorded only after Start, so the branch above could still compare against the
			// outgoing type.
			CurrentCameraStateType = newStateType;
			activeState.Update ();
		}

		public void Update()
		{
            // While paused, neither the state nor transitions are updated; FixedUpdate and
            // LateUpdate below still forward to the active state.
            if (PauseGame.paused)
            {
                return;
            }

			activeState.Update ();

			// STATE_NONE means stay. A switch requested here takes effect in the same frame,
			// including the extra Update inside ActivateState.
			CameraStateType potentialCurrentState = activeState.TransferToState();
			
			if ( potentialCurrentState != CameraStateType.STATE_NONE)
			{
				ActivateState( potentialCurrentState );
			}			

		}

		/// <summary>
		/// Assumes the sniper rifle state is active, since the result of the as-cast is used
		/// without a null check.
		/// </summary>
		public void RecoilStartUpdate()
		{
			CameraSniperRifleState sniperState = activeState as CameraSniperRifleState;
			sniperState.StartRecoil ();
		}

		public void FixedUpdate()
		{
			activeState.FixedUpdate ();
		}

		public void LateUpdate()
		{
			activeState.LateUpdate ();
		}

		/// <summary>
		/// Draws the main camera's frustum, which need not be this object's camera, as debug lines
		/// each time gizmos are drawn.
		/// </summary>
		void OnDrawGizmos(){
			DrawFrustum(Camera.main);
		}
		
		void DrawFrustum(Camera cam)
		{
			Vector3[] n = new Vector3[4];
			Vector3[] f = new Vector3[4];
			
			// GeometryUtility returns planes as left, right, bottom, top, near, far. Swapping the
			// second and third gives left, bottom, right, top, so each side plane and the next in
			// the cycle meet along one frustum edge.
			Plane[] p = GeometryUtility.CalculateFrustumPlanes(cam);
			
			//switch second and third plane
			Plane temp = p[1];
			p[1] = p[2];
			p[2] = temp;
			
			for (int i = 0; i < 4; i++)
			{
				
				// Corner i is where the near (index 4) or far (index 5) plane meets side planes i
				// and (i + 1) mod 4; for i = 3 that pair is top and left.
				n[i] = Plane3Intersect(p[4], p[i], p[(i + 1) % 4]); //near corners on the created projection matrix
				f[i] = Plane3Intersect(p[5], p[i], p[(i + 1) % 4]); //far corners on the created projection matrix
			}
			
			for (int i = 0; i < 4; i++)
			{
				// Red closes the near rectangle, blue the far one, and green joins matching
				// corners; each line lasts Time.deltaTime seconds, about one frame.
				Debug.DrawLine(n[i], n[(i + 1) % 4], Color.red, Time.deltaTime, true);
				Debug.DrawLine(f[i], f[(i + 1) % 4], Color.blue, Time.deltaTime, true);
				Debug.DrawLine(n[i], f[i], Color.green, Time.deltaTime, true);
				
			}
		}
		
		/// <summary>
		/// Solves n·x + d = 0 for three planes with the triple-product formula. Example: planes x =
		/// 1, y = 2, z = 3 have d = -1, -2, -3, so the numerator is 1·(1,0,0) + 2·(0,1,0) +
		/// 3·(0,0,1) = (1,2,3), the denominator n1·(n2×n3) is 1, and the point is (1,2,3). If the
		/// normals are not independent, the denominator is zero and the result is not finite.
		/// </summary>
		Vector3 Plane3Intersect(Plane p1, Plane p2, Plane p3) { //get the intersection point of 3 planes
			return ((-p1.distance * Vector3.Cross(p2.normal, p3.normal)) +
			        (-p2.distance * Vector3.Cross(p3.normal, p1.normal)) +
			        (-p3.distance * Vector3.Cross(p1.normal, p2.normal))) /
				(Vector3.Dot(p1.normal, (Vector3.Cross(p2.normal, p3.normal))));
		}
		
		
	}
}
