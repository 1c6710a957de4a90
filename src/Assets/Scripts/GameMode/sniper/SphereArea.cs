/*
 * Sphere of center and radius; Contains compares squared distances, counting points on the surface
 * as inside.
 */
using UnityEngine;

namespace tactical.gamemode.sniper
{
	public struct SphereArea
	{
		public Vector3 Center;

		public float Radius;

		public SphereArea(Vector3 center, float radius)
		{
			Center = center;
			Radius = radius;
		}

		public bool Contains(Vector3 point)
		{
			return (point - Center).sqrMagnitude <= Radius * Radius;
		}
	}
}
