using UnityEngine;

namespace tactical.triggers{
	/// <summary>
	/// What this trigger does is checking if the player hit ita collider attached to this object
	/// The object needs to be an InteractiveObject
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	public class DetectPlayerTrigger : MonoBehaviour 
	{
		private BoxCollider trigger;
		
		
		// Use this for initialization
		void Start () 
		{
			trigger = GetComponent<BoxCollider>();
			// Forcing isTrigger makes Unity send OnTriggerEnter instead of a collision, whatever
			// the collider was set to in the editor.
			trigger.isTrigger = true;
		}
		
		void OnTriggerEnter(Collider col)
		{
			misc.InteractiveObject interactiveObj = col.GetComponent<misc.InteractiveObject>();
			if(interactiveObj != null)
			{
				// Entering counts as being shot at from this object's position, with no shooter
				// passed.
				interactiveObj.IsShotAt(null, transform.position);
			}
		}
		
		// Update is called once per frame
		void Update () {
		
		}
	}
}
