/*
 * Component that only stores an inspector-set array of scene names.
 */
using UnityEngine;

namespace tactical.camera
{
	public class ReadSceneNames : MonoBehaviour
	{
		public string[] scenes;
	}
}
