/*
 * Flies a mouse-steered object. Each frame while InFlight, Update turns the mouse axes into yaw,
 * pitch and roll velocities that build up and decay. It applies them as a rotation on the
 * Rigidbody, can level the roll after a quiet spell, and eases the body forward. Start sets
 * InFlight, the only state Update acts on. A trigger hit, unless Immortal is set, hands the body
 * to physics and calls Kill, which moves to Chrashed and spawns a timed crash effect.
 */
using tactical.utility;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace tactical.objects.vehicles
{
	public class Predator : MonoBehaviour
	{

		public enum PredatorState
		{

			Unknown = 0,

			InFlight,
			Chrashed,
			Exploded

		}

		private Rigidbody rigidBdy;

		private float verticalInputRatio;
		private float horizontalInputRatio;

		/// <summary>
		/// Seconds the roll velocity has stayed within reorientationVelocityThreshold; it is reset
		/// to zero whenever roll velocity leaves that range.
		/// </summary>
		private float reorientationTimer;

		private Vector3 adjustedOrientationVelocity;

		/// <summary>
		/// Multiplied component-wise into the applied rotation. Start sets z to -1, so roll is
		/// applied with the opposite sign to its accumulated value, while yaw and pitch pass
		/// through unchanged.
		/// </summary>
		private Vector3 orientationDirection = Vector3.one;
		/// <summary>
		/// Per-frame Euler increments in degrees. They persist between frames, so input builds them
		/// up and damping lets them decay.
		/// </summary>
		private Vector3 orientationVelocity = Vector3.zero;

		private PredatorState currentState;

		[Header("Misc settings")]
		[SerializeField]
		private bool immortal = false;
		[SerializeField]
		private GameObject explosionParticleSystemPrefab;
		[SerializeField]
		private GameObject crashedParticleSystemPrefab;

		[Header("Movement settings")]
		[SerializeField]
		private float moveVelocity = 100.0f;
		[SerializeField]
		private Vector3 orientationSpeed = Vector3.one;
		[SerializeField]
		private Vector3 orientationAngularDampening = Vector3.one;
		[SerializeField]
		private float orientationSpeedMultiplier = 1.0f;

		[Header("Reorientation settings")]
		[SerializeField]
		private bool automaticReorientation = false;


		[SerializeField]
		private bool movementDisabled = true;
		[SerializeField]
		private float explosionRadius = 1.0f;
		[SerializeField]
		private float explosionForce = 100.0f;
		[SerializeField]
		private float reorientationSpeed = 1.0f;
		[SerializeField]
		private float reorientationVelocityThreshold = 0.01f;
		[SerializeField]
		private float timeUntilReorientation = 2.0f;

		public PredatorState CurrentState
		{

			get
			{

				return this.currentState;

			}
		}

		public float YawAngularDampening
		{

			get
			{

				return this.orientationAngularDampening.y;

			}

			set
			{

				this.orientationAngularDampening.y = value;

			}
		}

		public float PitchAngularDampening
		{

			get
			{

				return this.orientationAngularDampening.x;

			}

			set
			{

				this.orientationAngularDampening.x = value;

			}
		}

		public float RollAngularDampening
		{

			get
			{

				return this.orientationAngularDampening.z;

			}

			set
			{

				this.orientationAngularDampening.z = value;

			}
		}

		public bool MovementDisabled
		{

			get
			{

				return this.movementDisabled;

			}

			set
			{

				this.movementDisabled = value;

			}
		}

		public bool Immortal
		{

			get
			{
				return immortal;
			}

			set
			{
				immortal = value;
			}
		}

		public float YawSpeed
		{

			get
			{

				return this.orientationSpeed.y;

			}

			set
			{

				this.orientationSpeed.y = value;

			}
		}

		public float PitchSpeed
		{

			get
			{

				return this.orientationSpeed.x;

			}

			set
			{

				this.orientationSpeed.x = value;

			}
		}

		public float RollSpeed
		{

			get
			{

				return this.orientationSpeed.z;

			}

			set
			{

				this.orientationSpeed.z = value;

			}
		}

		public float SpeedMultiplier
		{

			get
			{

				return this.orientationSpeedMultiplier;

			}

			set
			{

				this.orientationSpeedMultiplier = value;
			}
		}

		private void Awake()
		{

			this.rigidBdy = this.GetComponent<Rigidbody>();

		}

		private void Start()
		{

			this.orientationVelocity = Vector3.zero;
			this.orientationDirection.z = -1.0f;
			this.verticalInputRatio = 0.0f;
			this.horizontalInputRatio = 0.0f;

			this.currentState = PredatorState.InFlight;

		}

		private void Update()
		{

			switch (currentState)
			{

				case PredatorState.InFlight:

					var toTargetTransform = Quaternion.identity;

					this.horizontalInputRatio = CrossPlatformInputManager.GetAxis("Mouse X");
					this.verticalInputRatio = CrossPlatformInputManager.GetAxis("Mouse Y");

					// Horizontal mouse input drives both yaw (y) and roll (z), and vertical input
					// drives pitch (x). Example: input 1, deltaTime 0.02, speed 1 and multiplier 1
					// add 0.02 degrees per frame.
					this.orientationVelocity.y += horizontalInputRatio * (Time.deltaTime * this.orientationSpeed.y * this.orientationSpeedMultiplier);
					this.orientationVelocity.x += verticalInputRatio * (Time.deltaTime * this.orientationSpeed.x * this.orientationSpeedMultiplier);
					this.orientationVelocity.z += horizontalInputRatio * (Time.deltaTime * this.orientationSpeed.z * this.orientationSpeedMultiplier);

					// Damping pulls each axis toward zero by the fraction deltaTime * damping *
					// multiplier per frame. With the numbers above (fraction 0.02) and held input,
					// velocity settles where gain equals loss, near 0.98 degrees per frame. A
					// fraction of 1 or more zeroes the axis in one frame, because Lerp clamps.
					this.orientationVelocity.y = Mathf.Lerp(this.orientationVelocity.y, 0.0f, Time.deltaTime * this.orientationAngularDampening.y * this.orientationSpeedMultiplier);
					this.orientationVelocity.x = Mathf.Lerp(this.orientationVelocity.x, 0.0f, Time.deltaTime * this.orientationAngularDampening.x * this.orientationSpeedMultiplier);
					this.orientationVelocity.z = Mathf.Lerp(this.orientationVelocity.z, 0.0f, Time.deltaTime * this.orientationAngularDampening.z * this.orientationSpeedMultiplier);

					this.adjustedOrientationVelocity = this.orientationVelocity;
					this.adjustedOrientationVelocity.Scale(this.orientationDirection);

					// Multiplying on the right applies the increment in the body's own axes rather
					// than in world axes.
					toTargetTransform.eulerAngles = this.adjustedOrientationVelocity;

					this.rigidBdy.rotation = this.rigidBdy.rotation * toTargetTransform;

					if (this.automaticReorientation)
					{

						// Levelling starts only after roll velocity has stayed near zero for
						// timeUntilReorientation seconds. The timer keeps running once levelling
						// begins, so levelling continues until roll velocity leaves the threshold.
						if (Mathf.Abs(this.orientationVelocity.z) <= this.reorientationVelocityThreshold)
						{
							this.reorientationTimer += Time.deltaTime;

							if (this.reorientationTimer >= this.timeUntilReorientation)
							{
								Vector3 euler = this.rigidBdy.rotation.eulerAngles;
								// LerpAngle takes the short way round, so a roll of 350 degrees
								// moves toward 360 rather than back through 180.
								euler.z = Mathf.LerpAngle(euler.z, 0.0f, Time.deltaTime * this.reorientationSpeed);

								this.rigidBdy.rotation = Quaternion.Euler(euler);
							}
						}
						else
						{

							this.reorientationTimer = 0.0f;
						}
					}

					if (!movementDisabled)
					{

						Vector3 target = this.rigidBdy.position + this.rigidBdy.transform.forward * (Time.deltaTime * this.moveVelocity);
						// Moves 20 percent of the way toward a point one full step ahead. With
						// moveVelocity 100 and deltaTime 0.02 the step is 2 units, so the body
						// advances 0.4 units per frame.
						this.rigidBdy.position = Vector3.Lerp(this.rigidBdy.position, target, 0.2f);

					}

					break;

				case PredatorState.Unknown:
				default:
					break;

			}
		}

		public void Kill()
		{

			// Only an InFlight Predator reacts, and it leaves InFlight here, so later calls fall
			// to the default case and do nothing.
			switch (currentState)
			{

				case PredatorState.InFlight:

					currentState = PredatorState.Chrashed;

					if (crashedParticleSystemPrefab != null)
					{

						Vector3 dir = Vector3.up;
						Vector3 pos = this.transform.position;

						GameObject expObj = GameObject.Instantiate(crashedParticleSystemPrefab);
						KillMe killMe = expObj.AddComponent<KillMe>();
						ParticleSystem expPartSys = expObj.GetComponentInChildren<ParticleSystem>();

						// KillMe gets the particle system's duration as its lifetime. The prefab
						// must contain a ParticleSystem in its hierarchy for that duration to be
						// read.
						killMe.LifeTime = expPartSys.duration;

						expObj.transform.position = pos;
						expObj.transform.up = dir;
						expPartSys.Play();

						this.gameObject.SetActive(false);

					}

					break;

				case PredatorState.Unknown:
				default:
					break;
			}

		}

		private void OnTriggerEnter(Collider other)
		{

			if (immortal)
			{

				return;
			}

			Debug.Log("Predator collided with: " + other.name);

			// Random.rotation's Euler angles give each torque component a value from 0 to 360.
			// Turning off kinematic mode with gravity on lets the physics engine tumble the body
			// and pull it down.
			this.rigidBdy.AddTorque(UnityEngine.Random.rotation.eulerAngles);
			this.rigidBdy.isKinematic = false;
			this.rigidBdy.useGravity = true;

			Kill();

		}
	}
}
