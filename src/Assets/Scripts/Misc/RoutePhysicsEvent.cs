/*
 * Forwards this object's trigger entries to the assigned receiver, if there is one.
 */
using UnityEngine;

namespace tactical.misc
{
	public class RoutePhysicsEvent : MonoBehaviour
	{
		public PhysicsEventReceiver Receiver { get; set; }

		void OnTriggerEnter(Collider col)
		{
			if (Receiver != null)
			{
				Receiver.OnRoutedTriggerEnter(col);
			}
		}
	}
}
