/*
 * Reacts to a weapon hit by pushing the object along the shot direction, if it has a Rigidbody,
 * and sending nearby enemy soldiers to investigate its position. With notifyAllInRange every enemy
 * within perceptionRange is told, otherwise only the nearest one. When the object is selected, the
 * editor draws that range as a translucent red sphere.
 */
namespace tactical.objects
{
    using System;
    using System.Net.Sockets;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Serialization;
    using UnityEngine.EventSystems;
    
    using Random = UnityEngine.Random;
    using tactical.characters;

    using misc;
    using gamemode.sniper;

    /// <summary>
    /// Object can be disturbed/hit by weapon to make noise. Within percept range
    /// it instruct soilder to investigate.
    /// </summary>
    public class InvestigateObject : MonoBehaviour
    {
        [SerializeField]
        private float perceptionRange = 50.0f;
        public float PerceptionRange
        {
            get
            {
                return perceptionRange;
            }

            set
            {
                perceptionRange = value;
            }
        }

        [SerializeField]
        private bool notifyAllInRange = true;

        public void IsHitBy(SoldierBaseController soldierController, Ray trajectoryRay, float hitDamage)
        {

            // Soldiers are sent to where the object was at the moment of the hit, before the push
            // moves it.
            Vector3 targetPos = this.transform.position;

            Rigidbody rigidB = this.GetComponent<Rigidbody>();

            if (rigidB != null)
            {
                // The ray direction is normalised, so the push is always 500 in the default Force
                // mode whatever the ray's length. Heavier bodies move less.
                float forceValue = 500.0f;

                Vector3 explosionForce = trajectoryRay.direction.normalized * forceValue;

                rigidB.AddForce(explosionForce);
            }

            if (notifyAllInRange)
            {
                ArrayList enemySoldiers = new ArrayList();
                GameHelpers.FindSoldiersInRange(targetPos, perceptionRange, TeamIdentifier.Team.TEAM_ENEMY, enemySoldiers);

                foreach (SoldierBaseController enemy in enemySoldiers)
                {
                    enemy.Investigate(targetPos);
                }
            }
            else
            {
                SoldierBaseController soldier = GameHelpers.FindNearestSoldierInRange(targetPos, perceptionRange, TeamIdentifier.Team.TEAM_ENEMY);
                if (soldier)
                {
                    soldier.Investigate(targetPos);
                }
            }
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(1, 0, 0, 0.25f);
            Gizmos.DrawSphere(transform.position, perceptionRange);
        }
    }
}
