/*
 * Keeps a static reference to the active rifle and works out how many targets one bullet can hit:
 * one, plus the last penetratingBulletHits tech entry when penetrating bullets are active.
 * Instance must be set before GetMaxBulletHitCount is called.
 */
using UnityEngine;


namespace tactical.objects.weapons
{
	public class ActiveSniperRifle : MonoBehaviour
	{		
		public static Rifle Instance = null;

        public static int GetMaxBulletHitCount()
        {
            int bulletHits = 1; // always 1

            if (Instance.PenetratingBulletsActive)
            {
                var enabledTechPenetratingIndex = (int)TechModifiers.penetratingBulletHits[TechModifiers.penetratingBulletHits.Length - 1]; // Number of hits depends on tech level
                bulletHits = bulletHits + enabledTechPenetratingIndex;
            }

            return bulletHits;
        }
    }
}
