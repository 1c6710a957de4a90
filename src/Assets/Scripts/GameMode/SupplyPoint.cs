/*
 * Holds a drop-site particle effect that destroys itself once all of its child particle systems
 * have stopped and have no particles left. DisableEffect stops them, and SupplyDrop calls it as
 * the crate nears.
 */
using UnityEngine;

namespace tactical.gamemode
{
	public class SupplyPoint : MonoBehaviour
	{
		private void Start()
		{
			particleSystems = base.GetComponentsInChildren<ParticleSystem>();
		}

		private void Update()
		{
			bool flag = true;
			for (int i = 0; i < particleSystems.Length; i++)
			{
				if (!particleSystems[i].isStopped || particleSystems[i].particleCount != 0)
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				Destroy(gameObject);
			}
		}

		public void DisableEffect()
		{
			for (int i = 0; i < particleSystems.Length; i++)
			{
				particleSystems[i].Stop();
			}
		}

		private ParticleSystem[] particleSystems;
	}
}
