using UnityEngine;


namespace tactical.misc {
	/// <summary>
	/// The method name is not a Unity message, so Unity never calls it on its own.
	/// </summary>
	public interface PhysicsEventReceiver {
		/**
		 * Called when a desired collider has entered the trigger.
		 * @param col The collider that has entered the trigger.
		 */
		void OnRoutedTriggerEnter(Collider col);
	}
	
}
