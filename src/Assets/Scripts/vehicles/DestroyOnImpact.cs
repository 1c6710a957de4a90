/*
 * Turns the first qualifying collision into area damage. Each collider within areaToEffect is
 * checked: characters reached through body parts are hit once each, while other soldiers,
 * interactive objects and bare vehicle healths are damaged directly. The listed objects are then
 * switched on. After that, Update spawns the debris prefabs one by one at this object's position,
 * each after its own delay.
 */
using System.Collections.Generic;
using UnityEngine;
using MLSpace;
using tactical.misc;
using tactical.characters.soldier2;
using tactical.characters.sniper;
using tactical.characters;
using tactical.characters.civilian;

namespace tactical.objects.vehicles
{
    public class DestroyOnImpact : MonoBehaviour
    {
        [SerializeField] private GameObject[] objectsToActivateOnImpact;
        [SerializeField] private GameObject[] debrisToSpawnOnImpact;
        /// <summary>
        /// Delay for each debris entry, counted from the previous spawn or from the impact; it
        /// needs at least as many entries as debrisToSpawnOnImpact.
        /// </summary>
        [SerializeField] private float[] timeToSpawnDebris;
        [SerializeField] private float damageOnImpact = 100;
        [SerializeField] private float areaToEffect = 10.0f;
        /// <summary>
        /// Set by the first handled collision; later collisions are ignored.
        /// </summary>
        private bool impacted;
        private float impactTimer;
        /// <summary>
        /// Index of the next debris piece to spawn.
        /// </summary>
        private int currentIndex;

        private void Start()
        {
        
        }
    
        // Update is called once per frame
        private void Update()
        {
            // Delays of {0, 1.5} spawn the first piece on the first frame after impact and the
            // second 1.5 s later, because the timer resets after each spawn.
            if (impacted && (debrisToSpawnOnImpact.Length > 0) && (currentIndex < debrisToSpawnOnImpact.Length))
            {
                impactTimer += Time.deltaTime;
                if (impactTimer >= timeToSpawnDebris[currentIndex])
                {
                    Instantiate(debrisToSpawnOnImpact[currentIndex], transform.position, Quaternion.identity);
                    impactTimer = 0.0f;
                    ++currentIndex;
                }
            }
        }
    
        private void OnCollisionEnter(Collision coll)
        {
            // Skips everything after the impact, and any collider that shares this object's
            // parent; a collider with no parent passes the check.
            if (impacted || coll.collider.transform.parent != null)
            {
                if ((coll.collider.transform.parent == transform.parent) || impacted)
                {
                    return;
                }
            }
        
            impacted = true;
            // Every overlapping collider is visited, so one character can appear many times
            // through its body-part colliders.
            Collider[] inRangeForImpact = Physics.OverlapSphere(transform.position, areaToEffect);
            // These sets let each soldier, sniper or civilian take damage once, however many of
            // its body parts are in range.
            HashSet<Soldier2Controller> soldiersAffected = new HashSet<Soldier2Controller>();
            HashSet<SniperSoldierController> snipersAffected = new HashSet<SniperSoldierController>();
            HashSet<CivilianController> civiliansAffected = new HashSet<CivilianController>();
            for (int i = 0; i < inRangeForImpact.Length; ++i)
            {
                // Each collider is handled by its first match: body part, then soldier controller,
                // then interactive object (character or vehicle), then bare VehicleHealth;
                // anything else takes no damage.
                InteractiveObject myInteractive = inRangeForImpact[i].GetComponent<InteractiveObject>();
                SoldierBaseController mySoldierController = inRangeForImpact[i].GetComponent<SoldierBaseController>();
                BodyPart bodyPart = inRangeForImpact[i].GetComponent<BodyPart> ();
                if (bodyPart)
                {
                    if (!soldiersAffected.Contains (bodyPart.SoldierController) && !snipersAffected.Contains (bodyPart.SniperController) && !civiliansAffected.Contains (bodyPart.CivilianController)) 
                    {
                        if (bodyPart.SoldierController) 
                        {
                            // The hit ray runs from this object toward the body part.
                            bodyPart.SoldierController.IsHitBy (null, new Ray (transform.position, bodyPart.transform.position - transform.position), damageOnImpact,
                                BodyPart.BodyPartId.BODYPART_NOT_SET);              
                            soldiersAffected.Add (bodyPart.SoldierController);
                        } 
                        else if (bodyPart.SniperController) 
                        {
                            bodyPart.SniperController.IsHitBy (null, new Ray (transform.position, bodyPart.transform.position - transform.position), damageOnImpact,
                                BodyPart.BodyPartId.BODYPART_NOT_SET);              
                            snipersAffected.Add (bodyPart.SniperController);
                        }
                        else if (bodyPart.CivilianController != null)
                        {
                            // Civilians are hit only through parts that have a BodyColliderScript,
                            // and are then ragdolled away from the impact point.
                            BodyColliderScript bodyCollider = bodyPart.BodyColliderScript;
                            if (bodyCollider != null) 
                            {
                                bodyPart.CivilianController.IsHitBy(null, new Ray(transform.position, bodyPart.transform.position - transform.position), transform.position, damageOnImpact);
                                civiliansAffected.Add (bodyPart.CivilianController);
                                bodyPart.CivilianController.HandleReactionToRagdoll(bodyCollider, (bodyPart.transform.position - transform.position).normalized, true);
                            }
                        }
                    }
		}
		else if (mySoldierController) 
		{
			mySoldierController.IsHitBy (null, new Ray (transform.position, mySoldierController.transform.position - transform.position), damageOnImpact, BodyPart.BodyPartId.BODYPART_NOT_SET);
		} 
		else if (myInteractive) 
		{
			if (myInteractive.IsCharacter) 
			{
				Ray hitray = new Ray(transform.position, myInteractive.transform.position - transform.position);
				myInteractive.IsHitBy(null, hitray, hitray.direction, damageOnImpact);
			}
			else if (myInteractive.IsVehicle) 
			{
				myInteractive.TakeDamage(damageOnImpact, default(Vector3));
			}
		} 
		else
		{
                    VehicleHealth myVehicleHealth = inRangeForImpact [i].GetComponent<VehicleHealth> ();
                    if (myVehicleHealth) {
                        myVehicleHealth.TakeDamage (damageOnImpact, default(Vector3));
                    }
		}
	    }

            // Activation happens after all the damage has been dealt, once per impact.
            for (int i = 0; i < objectsToActivateOnImpact.Length; ++i)
            {
                objectsToActivateOnImpact [i].SetActive (true);
            }
	}
    }
}
