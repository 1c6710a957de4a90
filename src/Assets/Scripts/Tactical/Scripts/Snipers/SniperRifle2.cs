/*
 * A SniperRifle subtype that declares no members of its own.
 */
using UnityEngine;

namespace tactical.objects.weapons
{
    public class SniperRifle2 : SniperRifle
    {
    }
}
