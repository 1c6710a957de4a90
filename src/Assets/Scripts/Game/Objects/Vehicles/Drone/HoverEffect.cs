/*
 * Makes a drone body bob up and down on a sine wave, and while the parent DroneController is
 * exploding, destroys the drone when it collides with something or has ground within half a unit
 * below. Start caches the controller from the direct parent, and the collision, physics and team
 * methods rely on it.
 */
using UnityEngine;
using tactical.gamemode.sniper;
using tactical.misc;

namespace tactical
{
	namespace objects
    {
        namespace vehicles
        {
            namespace drone
            {
                public class HoverEffect : MonoBehaviour
                {
					[SerializeField]
					float myHoverDistance = 0.1f;
					
					[SerializeField]
					float mySpeed = 1.0f;
					
					[SerializeField]
					float myAmplitude = 0.5f;

					bool myIsGoingUp = true;

					float myTargetY = -0.1f;
					float myRandomWobbleMultiplier;

					DroneController myParent;

					void Start()
					{
						// Only the direct parent is checked, so this object must be an immediate
						// child of the DroneController.
						myParent = transform.parent.GetComponent< DroneController >();
					}

					void Update()
					{
						UpdateHover();
					}


					void OnCollisionEnter()
					{
						if(myParent.isExploding == true)
						{
							// float.MaxValue as damage is meant to finish the drone whatever its
							// health.
							myParent.TakeDamage(float.MaxValue, new Vector3());
						}
					}

					void FixedUpdate()
					{
						if(myParent.isExploding == true)
						{
							Ray ray = new Ray();
							ray.direction = -Vector3.up;
							ray.origin = transform.position;

							// Ignores the drone's own Drone and DroneWeakspot layers so the ray
							// cannot hit the drone itself.
							LayerMask layerMask = ~((1 << LayerMask.NameToLayer("DroneWeakspot")) | (1 << LayerMask.NameToLayer("Drone")));

							foreach( RaycastHit hit in Physics.RaycastAll( ray, 100.0f, layerMask ) )
							{
								// Any hit closer than 0.5 below the body counts as touching down
								// while exploding.
								if(hit.distance < 0.5f)
								{
						
									myParent.TakeDamage(float.MaxValue, new Vector3());
								}
							}
						}
						
						
					}

					void UpdateHover()
					{
						// myTargetY only decides when the up/down flag alternates; the height
						// itself comes from the sine below.
						if (Mathf.Abs(transform.localPosition.y - myTargetY) <= 0.1f)
						{
							NewRandomTargetY();
						}

						// Calculate the new height and assign it to the object.
						Vector3 pos = transform.localPosition;
						// Real time is not affected by Time.timeScale; with mySpeed 1 and
						// myAmplitude 0.5, y swings between -0.5 and 0.5 over about 6.28 seconds.
						pos.y = Mathf.Sin(Time.realtimeSinceStartup * mySpeed) * myAmplitude;
						transform.localPosition = pos;
					}

					void NewRandomTargetY()
					{
						// Sets the next target myHoverDistance above or below the current height,
						// switching direction on each call.
						if (myIsGoingUp)
						{
							float temp = myHoverDistance;
							myRandomWobbleMultiplier = temp;
							myTargetY = transform.localPosition.y;
							myTargetY += myRandomWobbleMultiplier;

							myIsGoingUp = false;
						}
						else
						{
							float temp = -myHoverDistance;
							myRandomWobbleMultiplier = temp;
							myTargetY = transform.localPosition.y;
							myTargetY += myRandomWobbleMultiplier;

							myIsGoingUp = true;
						}
					}

					void OnDrawGizmos()
					{
						//Parent target
						Gizmos.color = Color.blue;
						if (myParent)
						{
							// currentHeadingPos is drawn as an offset from this object's position.
							Gizmos.DrawLine(this.transform.position, this.transform.position + myParent.currentHeadingPos);
						}
					}

					public TeamIdentifier GetTeamIdentifier()
					{
						return myParent.GetComponent<TeamIdentifier>(); 
					}
				}
			}
        }
    }
}
