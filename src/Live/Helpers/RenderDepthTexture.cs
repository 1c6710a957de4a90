/*
 * On Awake, copies the depth texture mode chosen in the Inspector onto this object's Camera, if it
 * has one.
 */
using UnityEngine;

namespace tactical.utility{
	public class RenderDepthTexture : MonoBehaviour {
		
		[SerializeField]
		private DepthTextureMode mode;
		
		// Use this for initialization
		void Awake () {
			Camera cam = GetComponent<Camera>();
			if(cam != null) cam.depthTextureMode = mode;
		}
	}
}
