/*
 * Base class for camera states that hold their controller and camera. Subclasses must name their
 * next state via TransferToState and may override any of the empty hooks.
 */
using UnityEngine;

namespace tactical.camera {
	public abstract class CameraBaseState {
		public CameraController CameraController { get; set; }
		public GameObject CameraObject{ get; set; }
		public Camera CameraComponent {get;set;}

		public abstract CameraStateType TransferToState ();

		public virtual void Initialize()
		{

		}

		public virtual void Start()
		{

		}

		public virtual void Stop(){
		}

		public virtual void Update () {
		}

		public virtual void FixedUpdate () {
		}

		public virtual void LateUpdate () {
		}
	}
}
