/*
 * Alerts nearby friendly or enemy targets, or both, from this object's position through
 * GameHelpers. It fires either once after activationDelay seconds or repeatedly. With
 * oneShotAlert, Update counts the delay down, alerts once and disables the component. Otherwise it
 * alerts when the delay ends and then roughly every 0.35 seconds. handleBlockers switches to the
 * blocked variant of the range check.
 */
using UnityEngine;
using tactical.gamemode.sniper;

namespace tactical.misc{
	public class AlertObject : MonoBehaviour {

		[Tooltip ("True to alert friendlies")]
		
		[SerializeField]
		private bool alertFriendlies;

		[Tooltip ("True to alert enemies")]
		
		[SerializeField]
		private bool alertEnemies = true;	
		
		[Tooltip ("Assign if alerted by a specific object, null means alerted by player")]

		[SerializeField]
		private InteractiveObject alertedByObject;
		
		[Tooltip ("Time after this object is activated and targets are alerted")]

		[SerializeField]
		private float activationDelay;
		
		[Tooltip ("Alert targets once only")]
		
		[SerializeField]
		private bool oneShotAlert = true;
		
		[Tooltip ("Handle blockers in scene")]
		
		[SerializeField]
		private bool handleBlockers;
		
		[Tooltip ("Range within which objects will be alerted")]
		
		[SerializeField]
		private float alertRange = 5.0f;

		private float timeUntilActivation;

		// Use this for initialization
		void Start () {
				// The countdown starts from the delay, so a delay of 0 alerts on the first Update.
				timeUntilActivation = activationDelay;
		}
		
		// Update is called once per frame
		void Update () {
			if (oneShotAlert)
			{
				timeUntilActivation -= Time.deltaTime;
				
				if (timeUntilActivation <= 0)
				{
					Alert();
					enabled = false;
				}
			}
			else
			{
				timeUntilActivation -= Time.deltaTime;
				
				if (timeUntilActivation <= 0)
				{
					Alert();
					// This is the repeat interval after the first alert. With activationDelay 1,
					// alerts land at about 1.0, 1.35 and 1.7 s, each rounded up to the next frame.
					timeUntilActivation = 0.35f;
				}
			}
		}
		
		private void Alert()
		{
			// When both team flags are set, both teams are alerted in one call. When neither is
			// set, nothing happens.
			if (alertFriendlies)
			{
				// Choose the right function for finding the targets
				if (handleBlockers)
					GameHelpers.AlertTargetsInRangeBlocked(alertedByObject, transform.position, Vector3.up, alertRange, TeamIdentifier.Team.TEAM_FRIENDLY);
				else
					GameHelpers.AlertTargetsInRange(alertedByObject, transform.position, alertRange, TeamIdentifier.Team.TEAM_FRIENDLY);
			}
			
			if (alertEnemies)
			{
				// Choose the right function for finding the targets
				if (handleBlockers)
					GameHelpers.AlertTargetsInRangeBlocked(alertedByObject, transform.position, Vector3.up, alertRange, TeamIdentifier.Team.TEAM_ENEMY);
				else
					GameHelpers.AlertTargetsInRange(alertedByObject, transform.position, alertRange, TeamIdentifier.Team.TEAM_ENEMY);
			}
			
		}
		
		private void OnDrawGizmosSelected()
		{
			Color tColor = Color.yellow;
			tColor.a = 0.25f;
			Gizmos.color = tColor;
			// Draws the alert range as a yellow sphere at 25% opacity in the scene view while the
			// object is selected.
			Gizmos.DrawSphere(transform.position, alertRange);
		}
	}
}
