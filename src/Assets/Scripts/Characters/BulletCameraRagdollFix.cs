using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.characters
{
	public class BulletCameraRagdollFix : MonoBehaviour 
	{
		Vector3 lastValidPosition;
		Quaternion lastValidRotation;
		Vector3 lastValidVelocity;
		float timeScaleLastFrame = 1.0f;
		GameObject parentCharacterDeadObject;

		// Use this for initialization
		void Start ()
		{
			Rigidbody rigidbody = GetComponent<Rigidbody>();
			if ( rigidbody != null ) {
				lastValidVelocity = rigidbody.velocity;
				lastValidRotation = transform.rotation;
				lastValidPosition = transform.position;
				timeScaleLastFrame = Time.timeScale;
			}
			// Requires a CharacterDead on this object or a parent.
			parentCharacterDeadObject = transform.GetComponentInParent<CharacterDead>().gameObject;
		}
		
		// Update is called once per frame
		void Update ()
		{
			Rigidbody rigidbody = GetComponent<Rigidbody>();
			// The most recently killed enemy is left alone and keeps its own motion.
			if ( rigidbody != null && GameHelpers.LastKilledEnemy != parentCharacterDeadObject ) {
				// Handle when the slow motion suddenly goes to a stop		
				if ( Time.timeScale == 0.0f ) {
					transform.position = lastValidPosition;
					transform.rotation = lastValidRotation;
				}
				// Handle the slow motion ramping down on rigidbody velocity until it craps out
				else if ( Time.timeScale < 0.1f ) {
					// Velocity is scaled by timeScale squared every frame. At 0.05 each frame
					// keeps 0.25%, so motion dies out quickly.
					rigidbody.velocity = rigidbody.velocity * Time.timeScale * Time.timeScale;
				}
				else {
					// The pose is recorded only while timeScale is 0.1 or above.
					lastValidVelocity = rigidbody.velocity;
					lastValidRotation = transform.rotation;
					lastValidPosition = transform.position;
				}
				timeScaleLastFrame = Time.timeScale;
			}
		}
	}
}
