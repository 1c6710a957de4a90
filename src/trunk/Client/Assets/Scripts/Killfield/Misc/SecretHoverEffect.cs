/*
 * Bobs an object under a SecretDroneController. UpdateHover sets its local height, and that of the
 * first HiddenIdentifier found under the drone, to the same sine of real time, so both stay in
 * phase. A separate target height flips up or down by myHoverDistance whenever it is reached.
 * Start caches the parent drone for the gizmo and GetTeamIdentifier, so the parent must carry that
 * component.
 */
using UnityEngine;

using tactical.objects.secrets;
using tactical.misc;

namespace tactical.objects.vehicles.drone
{
	public class SecretHoverEffect : MonoBehaviour
	{
		private float myRandomWobbleMultiplier;

		private SecretDroneController myParent;

		[SerializeField]
		private float	myHoverDistance	= 0.1f;
		
		[SerializeField]
		private float	mySpeed		= 1.0f;

		[SerializeField]
		private float	myAmplitude	= 0.5f;

		private bool 	myIsGoingUp	= true;
		/// <summary>
		/// Starts 0.1 below the origin with the next flip going up.
		/// </summary>
		private float	myTargetY = -0.1f;


		private void Start()
		{		
			myParent = transform.parent.GetComponent<SecretDroneController>();
		}
		
		private void Update()
		{
		}
		
		private void UpdateHover()
		{
			if( Mathf.Abs( transform.localPosition.y - myTargetY ) <= 0.1f )
			{
				NewRandomTargetY();
			}
			
			Vector3	pos	= transform.localPosition;
			
			// With amplitude 0.5 and speed 1, the height swings between −0.5 and 0.5 over about
			// 6.28 s. Real time ignores the time scale.
			pos.y = Mathf.Sin( Time.realtimeSinceStartup * mySpeed ) * myAmplitude;
			
			transform.localPosition = pos;
			
			
			HiddenIdentifier secrets = myParent.GetComponentInChildren<HiddenIdentifier>();
			if( secrets != null )
			{
				pos = secrets.transform.localPosition;
				
				pos.y = Mathf.Sin( Time.realtimeSinceStartup * mySpeed ) * myAmplitude;
				
				secrets.transform.localPosition = pos;
			}
		}
		
		/// <summary>
		/// Each call sets the target myHoverDistance above or below the current height, alternating
		/// direction.
		/// </summary>
		private void NewRandomTargetY()
		{
			if( myIsGoingUp )
			{
				myRandomWobbleMultiplier = myHoverDistance;
				
				myTargetY = transform.localPosition.y;
				myTargetY += myRandomWobbleMultiplier;
				myIsGoingUp = false;
			}
			else
			{
				myRandomWobbleMultiplier = -myHoverDistance;
				
				myTargetY = transform.localPosition.y;
				myTargetY += myRandomWobbleMultiplier;
				myIsGoingUp = true;
			}
		}

		void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			if( myParent )
			{
				// Draws the drone's heading offset, which is zero while the drone is parked at a
				// waypoint.
				Gizmos.DrawLine( transform.position, transform.position + myParent.currentHeadingPos );
			}
		}

		public TeamIdentifier GetTeamIdentifier()
		{
			return myParent.GetComponent<TeamIdentifier>();
		}
	}
}
