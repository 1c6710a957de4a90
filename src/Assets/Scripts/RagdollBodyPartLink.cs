/*
 * Points a ragdoll body part lacking a Rigidbody to the transform that receives its hits.
 */
using UnityEngine;

namespace tactical.characters
{
	public class RagdollBodyPartLink : MonoBehaviour 
	{
		#region Configuration
		[SerializeField]
		private Transform routeTarget;
		#endregion Configuration

		#region Properties

		public Transform RouteTarget
		{
			get { return routeTarget; }
		}

		#endregion Properties
	}
}
