/*
 * Aims and fires for the player for a fixed time. Each frame it keeps the pan helper on a living
 * target and shoots when the helper says so. It picks a new target when the current one dies or
 * the helper is idle. Activating spends one charge, and the countdown or Deactivate switches the
 * helper off.
 */
using UnityEngine;
using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.misc;

namespace tactical.softboost
{
	public class FollowTargetBoost : MonoBehaviour
	{
		[SerializeField] private float duration = 15.0f;

		private bool isActive;
		private float timeLeft;
		private InteractiveObject currentTarget;

		public bool IsActive
		{
			get { return isActive; }
		}

		public bool CanActivate()
		{
			return GamePlayerStats.FollowTargetCount > 0 && !isActive;
		}

		public void Activate()
		{
			GamePlayerStats.FollowTargetCount--;
			isActive = true;
			timeLeft = duration;
			currentTarget = null;
		}

		public void Deactivate()
		{
			isActive = false;
			currentTarget = null;
			if (PanToTargetHelper.Instance != null)
			{
				PanToTargetHelper.Instance.SetIsActive(false);
			}
		}

		void Update()
		{
			if (!isActive)
			{
				return;
			}

			// Uses scaled frame time, so a paused game does not use up the duration.
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0.0f)
			{
				Deactivate();
				return;
			}

			if (currentTarget != null && currentTarget.IsAlive && PanToTargetHelper.Instance.GetIsActive())
			{
				// The boost takes the shot once the camera has rested on the target long enough.
				if (PanToTargetHelper.Instance.ShouldShoot() && tactical.objects.weapons.ActiveSniperRifle.Instance != null)
				{
					tactical.objects.weapons.ActiveSniperRifle.Instance.ShootRifle();
				}
				return;
			}

			// This is reached when there is no target, the target died or the helper went idle.
			// With no enemy left, the helper is switched off but the boost keeps running until
			// time runs out.
			currentTarget = FindTarget();
			if (currentTarget == null)
			{
				PanToTargetHelper.Instance.SetIsActive(false);
				return;
			}
			PanToTargetHelper.Instance.SetTarget(currentTarget.AttackTransform != null ? currentTarget.AttackTransform : currentTarget.transform);
			PanToTargetHelper.Instance.SetIsActive(true);
			PanToTargetHelper.Instance.SetUsedAsSoftboost(true);
		}

		InteractiveObject FindTarget()
		{
			if (Camera.main == null)
			{
				return null;
			}
			Transform cam = Camera.main.transform;
			InteractiveObject best = null;
			// Picks the target closest to the view direction: a dot of 1 is straight ahead and 0.5
			// is 60 degrees off. Starting at -1 lets any target win except one exactly behind.
			float bestDot = -1.0f;
			foreach (InteractiveObject target in GameHelpers.AllEnemyTargetsList)
			{
				if (target == null || !target.IsAlive || !target.gameObject.activeInHierarchy)
				{
					continue;
				}
				Transform t = target.AttackTransform != null ? target.AttackTransform : target.transform;
				float dot = Vector3.Dot(cam.forward, (t.position - cam.position).normalized);
				if (dot > bestDot)
				{
					bestDot = dot;
					best = target;
				}
			}
			return best;
		}
	}
}
