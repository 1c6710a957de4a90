/*
 * Searches all descendants depth-first by name; the root itself is not checked, the first match in
 * child order wins, and null means no match.
 */
using UnityEngine;

namespace tactical.misc
{
	public static class SceneHelpers
	{
		public static Transform FindChildRecursive(GameObject root, string name)
		{
			foreach (Transform child in root.transform)
			{
				if (child.name == name)
					return child;
				Transform found = FindChildRecursive(child.gameObject, name);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
