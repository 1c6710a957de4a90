/*
 * Runs a sniper-support boost. Once Activate is called, each frame it raycasts from the main
 * camera to enemy targets and assigns each visible target other than tanks, jeeps, trucks and
 * helicopters to a sniper point. From that point it draws a laser that fades in and eases onto the
 * target. After 1.5 seconds with targets, or on ShootIfAble, it switches to shooting, and each
 * sniper fires after its own random delay. When all have fired, one WolfPackCount charge is spent
 * and Deactivate clears lasers and lists. Start zeroes the shared laser material's alpha and
 * OnDestroy restores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using tactical;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.markersystem;
using tactical.misc;
using tactical.objects.weapons;
using tactical.softboost;
using tactical.sound;

namespace tactical.softboost
{
	public class WolfPackBoost : MonoBehaviour
	{
		public static WolfPackBoost Instance = null;

		/// <summary>
		/// Per-sniper state: the firing point, its target and the laser object. It also holds the
		/// eased laser end point, the countdown before firing, and flags for fired, fully faded
		/// out, and whether the laser is fading in or out.
		/// </summary>
		public class SniperAndTarget
		{
			public Vector3 sniper;
			public InteractiveObject target;
			public GameObject laser;
			public Vector3 lastFramePos;
			public float randomTimer;
			public bool hasShot;
			public bool setToRemove;
			public bool fadeIn = true;
		}

		[SerializeField]
		private Vector3[] sniperPositions = null;

		[SerializeField]
		private Material laserMaterial = null;

		[SerializeField]
		private float minRandomShootTimer = 0.1f;

		[SerializeField]
		private float maxRandomShootTimer = 0.6f;

		[SerializeField]
		private bool useRandomPositions = true;

		/// <summary>
		/// Cap on simultaneous snipers, read from the tech table at the current tech level in Start
		/// and in UpdateMaxNumberOfSnipers.
		/// </summary>
		private int myMaxNumberOfSnipers;

		private List<InteractiveObject> myTargets = new List<InteractiveObject>();
		private List<SniperAndTarget> mySnipersWithTargets = new List<SniperAndTarget>();

		private bool isActive = false;
		private bool shoot = false;

		private SoftBoostActivation activator;

		private float shootTimer = 0.0f;

		private List<LineRenderer> myAllRenderedLines = new List<LineRenderer>();

		private float maxLaserAlpha = 1.0f;

		public bool IsActive
		{
			get { return isActive; }
		}

		private void Start()
		{
			Instance = this;
			activator = GetComponentInParent<SoftBoostActivation>();

			// Picks six points within 50 units of the camera. Each point is retried until it lies
			// behind the camera (negative dot with its forward) and more than 2 units above it;
			// Vector3.zero marks a point not yet found.
			if (useRandomPositions)
			{
				sniperPositions = new Vector3[6];
				for (int i = 0; i < sniperPositions.Length; i++)
				{
					do
					{
						sniperPositions[i] = Vector3.zero;
						Vector3 randomPos = UnityEngine.Random.insideUnitSphere * 50 + Camera.main.transform.position;

						Vector3 pos = new Vector3(randomPos.x, randomPos.y, randomPos.z);
						Vector3 dirToPos = (pos - Camera.main.transform.position).normalized;

						if (Vector3.Dot(dirToPos, Camera.main.transform.forward) < 0)
						{
							if (pos.y > Camera.main.transform.position.y + 2)
							{
								sniperPositions[i].x = pos.x;
								sniperPositions[i].y = pos.y;
								sniperPositions[i].z = pos.z;
							}
						}
					}
					while (sniperPositions[i] == Vector3.zero);
				}
			}

			// A zero alpha in the material leaves maxLaserAlpha at 1. The shared material is then
			// made transparent, so each laser's copy of it starts invisible and fades in.
			Color col = laserMaterial.GetColor("_TintColor");
			if (col.a != 0)
			{
				maxLaserAlpha = col.a;
			}

			laserMaterial.SetColor("_TintColor", new Color(col.r, col.g, col.b, 0f));

			myMaxNumberOfSnipers = System.Convert.ToInt32(TechModifiers.numberOfWolfPackSnipers[GamePlayerStats.TechWolfPackSniperLevel]);
		}

		/// <summary>
		/// Puts back the shared material's alpha that Start set to zero.
		/// </summary>
		private void OnDestroy()
		{
			Color col = laserMaterial.GetColor("_TintColor");
			laserMaterial.SetColor("_TintColor", new Color(col.r, col.g, col.b, maxLaserAlpha));
		}

		public void ShootIfAble()
		{
			if (mySnipersWithTargets.Count > 0)
				shoot = true;
		}

		private void Update()
		{
			// Aiming phase: runs while active until shoot is set; after that each frame goes to
			// Shoot instead.
			if (isActive && !shoot)
			{
				// The scan repeats myMaxNumberOfSnipers times per frame. AddTarget ignores targets
				// already taken and refuses new ones once the cap is reached.
				for (int counter = 0; counter < myMaxNumberOfSnipers; counter++)
				{
					if (mySnipersWithTargets.Count <= myMaxNumberOfSnipers)
					{
						List<InteractiveObject> plausibleTargets = GameHelpers.AllEnemyTargetsList;

						for (int i = 0; i < plausibleTargets.Count; i++)
						{
							Debug.Log(plausibleTargets[i].name);
						}

						RaycastHit info = new RaycastHit();

						for (int i = 0; i < plausibleTargets.Count; i++)
						{
							if (plausibleTargets[i] == null)
							{
								continue;
							}

							if (plausibleTargets[i].ObjectType != InteractiveObject.InteractiveObjectType.TANK &&
								plausibleTargets[i].ObjectType != InteractiveObject.InteractiveObjectType.JEEP &&
								plausibleTargets[i].ObjectType != InteractiveObject.InteractiveObjectType.TRUCK &&
								plausibleTargets[i].ObjectType != InteractiveObject.InteractiveObjectType.HELICOPTER)
							{
								RaycastToTarget(info, plausibleTargets[i]);
							}
						}
					}
				}

				// Shooting starts after more than 1.5 seconds of frames that have at least one
				// target, e.g. on the 91st frame at a steady 60 fps.
				if (mySnipersWithTargets.Count != 0)
				{
					shootTimer += Time.deltaTime;
					if (shootTimer > 1.5f)
					{
						shoot = true;
						shootTimer = 0.0f;
					}
				}

				for (int i = 0; i < mySnipersWithTargets.Count; i++)
				{
					if (mySnipersWithTargets[i].target.HeadTransform != null)
					{
						// The laser end moves a deltaTime*5 fraction of the remaining gap each
						// frame, e.g. 10% at 50 fps, and snaps onto the head once within 0.1
						// units. The attack point is used when there is no head.
						Vector3 lerpedPos = Vector3.Lerp(mySnipersWithTargets[i].lastFramePos, mySnipersWithTargets[i].target.HeadTransform.position, Time.deltaTime * 5);
						if (Vector3.Distance(lerpedPos, mySnipersWithTargets[i].target.HeadTransform.position) < 0.1f)
						{
							lerpedPos = mySnipersWithTargets[i].target.HeadTransform.position;
						}
						mySnipersWithTargets[i].laser.GetComponent<LineRenderer>().SetPosition(1, lerpedPos);
						mySnipersWithTargets[i].lastFramePos = lerpedPos;
					}
					else
					{
						Vector3 lerpedPos = Vector3.Lerp(mySnipersWithTargets[i].lastFramePos, mySnipersWithTargets[i].target.AttackTransform.position, Time.deltaTime * 5);
						if (Vector3.Distance(lerpedPos, mySnipersWithTargets[i].target.AttackTransform.position) < 0.1f)
						{
							lerpedPos = mySnipersWithTargets[i].target.AttackTransform.position;
						}
						mySnipersWithTargets[i].laser.GetComponent<LineRenderer>().SetPosition(1, lerpedPos);
						mySnipersWithTargets[i].lastFramePos = lerpedPos;
					}

					// A dead target's laser fades out and is then removed below.
					if (!mySnipersWithTargets[i].target.IsAlive)
					{
						mySnipersWithTargets[i].fadeIn = false;
					}

					if (mySnipersWithTargets[i].fadeIn)
					{
						FadeInLaser(mySnipersWithTargets[i].laser.GetComponent<LineRenderer>());
					}
					else
					{
						FadeOutLaser(mySnipersWithTargets[i]);
					}

					// Entries whose laser has fully faded are destroyed and dropped, and j-- keeps
					// the next entry from being skipped. The target stays in myTargets, so it
					// still counts toward the cap until Deactivate.
					for (int j = 0; j < mySnipersWithTargets.Count; j++)
					{
						if (mySnipersWithTargets[j].setToRemove)
						{
							Destroy(mySnipersWithTargets[j].laser);
							mySnipersWithTargets.RemoveAt(j);
							j--;
						}
					}
				}
			}
			else if (shoot)
			{
				Shoot();
			}
		}

		/// <summary>
		/// Each frame while shooting, every sniper's random delay counts down. When it runs out the
		/// sniper fires once, or only hides its laser if its target has already died.
		/// </summary>
		private void Shoot()
		{
			Ray shootRay = new Ray();
			for (int i = 0; i < mySnipersWithTargets.Count; i++)
			{
				mySnipersWithTargets[i].randomTimer -= Time.deltaTime;
				if (mySnipersWithTargets[i].randomTimer <= 0 && !mySnipersWithTargets[i].hasShot)
				{
					Vector3 sniper = mySnipersWithTargets[i].sniper;

					if (!mySnipersWithTargets[i].target.IsAlive)
					{
						mySnipersWithTargets[i].hasShot = true;
						mySnipersWithTargets[i].laser.GetComponent<LineRenderer>().enabled = false;
					}
					else
					{
						Vector3 tar = new Vector3();
						if (mySnipersWithTargets[i].target.HeadTransform != null)
						{
							tar = mySnipersWithTargets[i].target.HeadTransform.position;
						}
						else
						{
							tar = mySnipersWithTargets[i].target.AttackTransform.position;
						}

						// The ray passed to the hit starts at the sniper point, not at the camera.
						Vector3 dir = (tar - sniper).normalized;
						shootRay.direction = dir;
						shootRay.origin = mySnipersWithTargets[i].sniper;

						SoundManager.instance.PlaySound("sniper_rifle", 1.5f, 128);

						mySnipersWithTargets[i].laser.GetComponent<LineRenderer>().enabled = false;
						TargetHitAndKilled(mySnipersWithTargets[i].target, shootRay, tar);
						mySnipersWithTargets[i].hasShot = true;
					}
				}
			}

			// The boost ends only when every entry has fired. An empty list also counts as
			// finished, which spends a charge and deactivates.
			bool shouldStop = true;
			for (int i = 0; i < mySnipersWithTargets.Count; i++)
			{
				if (!mySnipersWithTargets[i].hasShot)
				{
					shouldStop = false;
					break;
				}
			}

			if (shouldStop)
			{
				GamePlayerStats.WolfPackCount--;
				AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.WolfPackUsed);
				Deactivate();
			}
			else
			{
				// Snipers still waiting keep their lasers tracking the target with the same easing
				// as the aiming phase.
				for (int i = 0; i < mySnipersWithTargets.Count; i++)
				{
					if (!mySnipersWithTargets[i].hasShot)
					{
						if (mySnipersWithTargets[i].target.HeadTransform != null)
						{
							Vector3 lerpedPos = Vector3.Lerp(mySnipersWithTargets[i].lastFramePos, mySnipersWithTargets[i].target.HeadTransform.position, Time.deltaTime * 5);
							if (Vector3.Distance(lerpedPos, mySnipersWithTargets[i].target.HeadTransform.position) < 0.1f)
							{
								lerpedPos = mySnipersWithTargets[i].target.HeadTransform.position;
							}
							mySnipersWithTargets[i].laser.GetComponent<LineRenderer>().SetPosition(1, lerpedPos);
							mySnipersWithTargets[i].lastFramePos = lerpedPos;
						}
						else
						{
							Vector3 lerpedPos = Vector3.Lerp(mySnipersWithTargets[i].lastFramePos, mySnipersWithTargets[i].target.AttackTransform.position, Time.deltaTime * 5);
							if (Vector3.Distance(lerpedPos, mySnipersWithTargets[i].target.AttackTransform.position) < 0.1f)
							{
								lerpedPos = mySnipersWithTargets[i].target.AttackTransform.position;
							}
							mySnipersWithTargets[i].laser.GetComponent<LineRenderer>().SetPosition(1, lerpedPos);
							mySnipersWithTargets[i].lastFramePos = lerpedPos;
						}
					}
				}
			}
		}

		private void TimeSlicedUpdate()
		{
			if (isActive && mySnipersWithTargets.Count <= myMaxNumberOfSnipers)
			{
				List<InteractiveObject> plausibleTargets = GameHelpers.AllEnemyTargetsList;

				RaycastHit info = new RaycastHit();

				for (int i = 0; i < plausibleTargets.Count; i++)
				{
					RaycastToTarget(info, plausibleTargets[i]);
				}
			}
		}

		private void FadeInLaser(LineRenderer laser)
		{
			Color col = laser.material.GetColor("_TintColor");

			// Alpha moves a deltaTime*0.5 fraction toward maxLaserAlpha per frame, e.g. from 0 to
			// 0.01 at 50 fps with a maximum of 1, so it only approaches the maximum gradually.
			float val = Mathf.Lerp(col.a, maxLaserAlpha, Time.deltaTime * 0.5f);
			col = new Color(col.r, col.g, col.b, val);

			laser.material.SetColor("_TintColor", col);
		}

		private void FadeOutLaser(SniperAndTarget sniperAndTarget)
		{
			Color col = sniperAndTarget.laser.GetComponent<LineRenderer>().material.GetColor("_TintColor");

			float val = Mathf.Lerp(col.a, 0.0f, Time.deltaTime * 0.5f);
			col = new Color(col.r, col.g, col.b, val);

			sniperAndTarget.laser.GetComponent<LineRenderer>().material.SetColor("_TintColor", col);
			if (val <= 0.01f)
			{
				sniperAndTarget.setToRemove = true;
			}
		}

		/// <summary>
		/// Requires a remaining charge, no active air strike boost, and this boost not already
		/// running.
		/// </summary>
		public bool CanActivate()
		{
			if (GamePlayerStats.WolfPackCount <= 0)
			{
				return false;
			}

			if (AirStrikeBoost.Instance.IsActive)
			{
				return false;
			}

			if (isActive)
			{
				return false;
			}

			return true;
		}

		public void Activate()
		{
			isActive = true;
		}

		/// <summary>
		/// Ends both phases, destroys every laser, forgets all targets and refreshes the parent
		/// activator's GUI.
		/// </summary>
		public void Deactivate()
		{
			shoot = false;

			isActive = false;

			for (int i = 0; i < mySnipersWithTargets.Count; i++)
			{
				Destroy(mySnipersWithTargets[i].laser);
			}

			mySnipersWithTargets.Clear();
			myTargets.Clear();

			activator.UpdateGUI();
		}

		private bool CheckIfValidTarget(InteractiveObject target)
		{
			// A target qualifies when it is not already taken, is alive, fits within the sniper
			// cap, has a head or attack point to aim at, and at least one sniper point exists.
			if (!myTargets.Contains(target) &&
				target.IsAlive &&
				myTargets.Count + 1 <= myMaxNumberOfSnipers &&
				(target.HeadTransform != null || target.AttackTransform != null) &&
				(sniperPositions.Length > 0))
			{
				return true;
			}

			return false;
		}

		private void AddTarget(InteractiveObject target)
		{
			if (CheckIfValidTarget(target))
			{
				myTargets.Add(target);

				SniperAndTarget sniperAndTarget = new SniperAndTarget();
				sniperAndTarget.target = target;
				// Targets beyond the number of points share the last one, e.g. the 8th target with
				// 6 points gets index 5.
				int index = Math.Min(myTargets.Count - 1, sniperPositions.Length - 1);
				sniperAndTarget.sniper = sniperPositions[index];

				sniperAndTarget.laser = new GameObject();
				sniperAndTarget.laser.AddComponent<LineRenderer>();
				LineRenderer line = sniperAndTarget.laser.GetComponent<LineRenderer>();
				line.positionCount = 2;
				line.material = new Material(laserMaterial);
				line.startWidth = 0.05f;
				line.endWidth = 0.05f;
				line.SetPosition(0, sniperAndTarget.sniper);
				Vector3 pos = sniperAndTarget.sniper;
				// The laser starts pointing 50 units straight down from the sniper point, then
				// Update eases its end onto the target.
				pos.y = pos.y + -Vector3.up.y * 50;
				line.SetPosition(1, pos);
				line.enabled = true;
				sniperAndTarget.lastFramePos = pos;

				// A random delay between the serialized bounds, so the snipers fire one after
				// another rather than together.
				sniperAndTarget.randomTimer = UnityEngine.Random.Range(minRandomShootTimer, maxRandomShootTimer);
				sniperAndTarget.hasShot = false;

				SoundManager.instance.PlaySound("night_vision_activated", 0.25f, sniperAndTarget.sniper, 100f);
				mySnipersWithTargets.Add(sniperAndTarget);

				// Set marker on target
				Marker m = target.GetComponentInChildren<Marker>();
				if (m != null)
				{
					MarkerSystem.EnableMarker(m);
					m.Activate();
				}
			}
		}

		public void ActivateAsACheat()
		{
			if (isActive)
			{
				return;
			}

			if (ActiveSniperRifle.Instance.IsChangingClip)
			{
				return;
			}

			Activate();
		}
		private void RaycastToTarget(RaycastHit info, InteractiveObject plausibleTarget)
		{
			if (plausibleTarget == null || plausibleTarget.AttackTransform == null)
				return;

			Ray r = new Ray();
			// Casts from the camera toward the attack point up to 20000 units. The target is added
			// only when the first hit is its own object or one for which
			// GameHelpers.ObjectIsParent returns true with it, so targets behind other colliders
			// are skipped.
			r.direction = (plausibleTarget.AttackTransform.position - Camera.main.transform.position).normalized;
			r.origin = Camera.main.transform.position;
			Debug.DrawRay(r.origin, r.direction, Color.red, 1f);
			if (Physics.Raycast(r, out info, 20000f))
			{
				if (info.collider.gameObject == plausibleTarget.gameObject ||
				GameHelpers.ObjectIsParent(plausibleTarget.gameObject, info.collider.gameObject))
				{
					AddTarget(plausibleTarget);
				}
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawRay(new Ray(Camera.main.transform.position, Camera.main.transform.forward));
			for (int i = 0; i < mySnipersWithTargets.Count; i++)
			{
				Gizmos.DrawLine(mySnipersWithTargets[i].sniper, mySnipersWithTargets[i].target.AttackTransform.position);
			}

			if (sniperPositions != null)
			{
				for (int i = 0; i < sniperPositions.Length; i++)
				{
					Gizmos.DrawSphere(sniperPositions[i], 1.0f);
				}
			}
		}

		/// <summary>
		/// Characters take the hit with the shot ray and aim point, and drones, vehicles and
		/// generic objects take direct damage. Any other type is left untouched. Both paths pass
		/// 800000 as the damage value.
		/// </summary>
		private void TargetHitAndKilled(InteractiveObject target, Ray shootRay, Vector3 weighPoint)
		{
			if (target.IsCharacter)
			{
				target.IsHitBy(null, shootRay, weighPoint, 800000);
				SoundManager.instance.PlaySound("player_bullet_impact_on_head_in_helmet", 1f, 1);
			}
			else if (target.IsDrone || target.IsVehicle || target.IsGeneric)
			{
				target.TakeDamage(800000, new Vector3());

				if (target.IsGeneric)
				{
					SoundManager.instance.PlaySound("player_bullet_impact_on_head_in_helmet", 1f, 1);
				}
				else
				{
					SoundManager.instance.PlaySound("player_bullet_impact_on_metall_object", 1f, 1);
				}
			}
		}

		public void UpdateMaxNumberOfSnipers()
		{
			myMaxNumberOfSnipers = System.Convert.ToInt32(TechModifiers.numberOfWolfPackSnipers[GamePlayerStats.TechWolfPackSniperLevel]);
		}
	}
}
