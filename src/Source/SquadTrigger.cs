/*
 * Redirects a squad when one of its soldiers enters the trigger: every member's target position is
 * set to targetPosition, optionally only for one configured squad. It destroys itself once it has
 * fired numTimesCanTrigger times.
 */
using tactical.characters;
using tactical.characters.soldier;
using UnityEngine;

namespace tactical.objects.maptriggers
{
    public class SquadTrigger : MonoBehaviour
    {
        [Header("Optional Squad that can trigger this")]
        [SerializeField]
        private Squad squad;

        [SerializeField]
        private Transform targetPosition;

        [SerializeField]
        private int numTimesCanTrigger = 1;

        // Use this for initialization
        private void Start()
        {
        }

        // Update is called once per frame
        private void Update()
        {
        }

        private void OnTriggerEnter(Collider coll)
        {
            SoldierController sc = coll.gameObject.GetComponent<SoldierController>();
            if (sc == null)
            {
                return;
            }

            Squad mySquad = sc.mySquad;
            if (mySquad)
            {
                if (squad == null || squad == mySquad)
                {
                    print("Triggered");
                    --numTimesCanTrigger;
                    if (targetPosition)
                    {
                        for (int i = 0; i < mySquad.squadMembers.Count; ++i)
                        {
                            mySquad.squadMembers[i].targetPosition = targetPosition.position;
                        }
                    }
                }
            }

            // Checked for every entering soldier, not only matching ones, so a count at 0 or below
            // destroys the trigger on the first soldier to enter, even one from another squad.
            if (numTimesCanTrigger <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
