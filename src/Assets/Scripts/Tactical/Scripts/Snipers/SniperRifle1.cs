/*
 * A SniperRifle subtype that adds an inspector-editable RifleDesc of general and scope settings.
 */
using UnityEngine;

namespace tactical.objects.weapons
{
    public class SniperRifle1 : SniperRifle
    {
		public RifleParts.RifleDesc rifleDesc;
    }
	
}
