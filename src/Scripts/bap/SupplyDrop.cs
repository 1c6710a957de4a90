/*
 * Each frame that the crate is within about 14.1 units (squared distance under 200) of its linked
 * SupplyPoint, it stops that point's particle effect.
 */
using tactical.gamemode.sniper;
using UnityEngine;

namespace tactical.gamemode
{
	public class SupplyDrop : MonoBehaviour
	{
		public SupplyPoint dropPoint { get; set; }

		private void Start()
		{
		}

		private void Update()
		{
			if (dropPoint != null)
			{
				float num = Vector3.SqrMagnitude(base.transform.position - dropPoint.transform.position);
				if (num < 200f)
				{
					dropPoint.DisableEffect();
				}
			}
		}
	}
}
