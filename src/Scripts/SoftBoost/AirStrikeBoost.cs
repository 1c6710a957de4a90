/*
 * Implements the air strike boost as a two-step action. Activate only arms it; the next Fire drops
 * a bomb above the point the main camera looks at, then spends one charge and disarms. The boost
 * cannot be armed while the wolf pack boost is active.
 */
using UnityEngine;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.sound;

namespace tactical.softboost
{
	public class AirStrikeBoost : MonoBehaviour
	{
		public static AirStrikeBoost Instance = null;

		[SerializeField] private GameObject bombPrefab = null;
		[SerializeField] private float dropHeight = 100.0f;
		[SerializeField] private float timeToImpact = 3.0f;
		[SerializeField] private float fallVelocity = 60.0f;

		private bool isActive;
		private SoftBoostActivation activator;

		public bool IsActive
		{
			get { return isActive; }
		}

		void Start()
		{
			// Instance is assigned in Start, so other scripts see null before this object has
			// started.
			Instance = this;
			activator = GetComponentInParent<SoftBoostActivation>();
		}

		public bool CanActivate()
		{
			if (GamePlayerStats.AirStrikeCount <= 0 || isActive)
			{
				return false;
			}
			return WolfPackBoost.Instance == null || !WolfPackBoost.Instance.IsActive;
		}

		public void Activate()
		{
			isActive = true;
		}

		public void Deactivate()
		{
			isActive = false;
			if (activator != null)
			{
				activator.UpdateGUI();
			}
		}

		public void Fire()
		{
			if (!isActive || Camera.main == null)
			{
				return;
			}

			RaycastHit hit;
			Transform cam = Camera.main.transform;
			// A miss keeps the boost armed and spends nothing.
			if (!Physics.Raycast(new Ray(cam.position, cam.forward), out hit, 10000.0f))
			{
				return;
			}

			GameObject bombObject = (GameObject)Instantiate(bombPrefab, hit.point + Vector3.up * dropHeight, Quaternion.identity);
			AirStrikeBomb bomb = bombObject.GetComponent<AirStrikeBomb>();
			bomb.ImpactPosition = hit.point;
			// The tech level shortens the fall delay, e.g. a 3 second base with a 0.2 decrease
			// gives 2.4 seconds.
			bomb.EnableWaitTime = timeToImpact * (1.0f - TechModifiers.airStrikeWaitTimeDecrease[GamePlayerStats.TechAirStrikeTimeToImpact]);
			bomb.FallVelocity = fallVelocity;
			bomb.CallbackReceiver = this;

			GamePlayerStats.AirStrikeCount--;
			SniperGamePlayer.AirStrikesUsed++;
			Deactivate();
		}

		public void OnBombHit(AirStrikeBomb bomb)
		{
			SoundManager.instance.PlaySound("missile_explosion_distant", 1.0f, bomb.transform.position, 1000.0f);
		}
	}
}
