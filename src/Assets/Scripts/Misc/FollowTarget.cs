/*
 * Queues transforms and, once woken, hands them one at a time to the shared PanToTargetHelper.
 * Each target is held for timeForFollowing seconds after the camera arrives, then the next one
 * follows. Destroyed or inactive targets are dropped every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.misc
{
	// Pans the sniper camera over its targets one after another (through PanToTargetHelper)
	public class FollowTarget : MonoBehaviour
	{
		public bool isHitmanTarget;
		public bool isMarkerTarget;
		public float timeForFollowing = 1.0f;

		private List<Transform> targets = new List<Transform>();
		private bool isAwake;
		private float followTime;

		public List<Transform> GetTargets()
		{
			return targets;
		}

		public void AddTarget(Transform target)
		{
			targets.Add(target);
		}

		public void WakeUp()
		{
			isAwake = true;
			followTime = 0.0f;
		}

		void Update()
		{
			if (!isAwake)
				return;
			PanToTargetHelper panHelper = PanToTargetHelper.Instance;
			targets.RemoveAll(t => t == null || !t.gameObject.activeInHierarchy);
			// A followTime above zero means this object has started a pan, so a helper switched
			// off elsewhere ends the sequence.
			if (targets.Count == 0 || (followTime > 0.0f && !panHelper.GetIsActive()))
			{
				Sleep(panHelper);
				return;
			}
			if (panHelper.GetTarget() != targets[0])
			{
				panHelper.IsHitmanCamera = isHitmanTarget;
				panHelper.SetIsActive(true);
				panHelper.SetTarget(targets[0]);
				// This tiny positive value marks the pan as started without counting any time yet.
				followTime = 0.0001f;
			}
			else if (panHelper.IsAtTarget())
			{
				followTime += Time.deltaTime;
				if (followTime >= timeForFollowing)
				{
					targets.RemoveAt(0);
					followTime = 0.0001f;
					if (targets.Count == 0)
						Sleep(panHelper);
				}
			}
		}

		private void Sleep(PanToTargetHelper panHelper)
		{
			isAwake = false;
			isMarkerTarget = false;
			targets.Clear();
			if (followTime > 0.0f && panHelper.GetIsActive() && !panHelper.IsUsedAsSoftboost())
				panHelper.SetIsActive(false);
			followTime = 0.0f;
		}
	}
}
