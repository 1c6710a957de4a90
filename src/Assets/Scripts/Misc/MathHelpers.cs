/*
 * Projects a point onto a line or segment, and tests a point against a rotated box collider.
 */
using UnityEngine;

namespace tactical.misc
{
	public static class MathHelpers
	{
		public static Vector3 GetClosestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point, bool clampToSegment)
		{
			Vector3 line = lineEnd - lineStart;
			float lengthSqr = line.sqrMagnitude;
			// A line of near-zero length has no direction, so its start is returned.
			if (lengthSqr < 0.000001f)
				return lineStart;
			// t is 0 at lineStart and 1 at lineEnd; clamping keeps the result on the segment.
			float t = Vector3.Dot(point - lineStart, line) / lengthSqr;
			if (clampToSegment)
				t = Mathf.Clamp01(t);
			return lineStart + line * t;
		}

		public static bool PointInOrientedBounds(Vector3 point, BoxCollider box)
		{
			if (box == null)
				return false;
			Vector3 local = box.transform.InverseTransformPoint(point) - box.center;
			Vector3 half = box.size * 0.5f;
			return Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.y) <= half.y && Mathf.Abs(local.z) <= half.z;
		}
	}
}
