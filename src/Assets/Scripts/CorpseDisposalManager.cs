using System.Collections.Generic;
using UnityEngine;

namespace tactical.characters {
    /// <summary>
    /// Single scene instance set in Start. AddCorpse and ImmediateDisposal go through it, so they
    /// must not be called before this component's Start has run.
    /// </summary>
    public class CorpseDisposalManager : MonoBehaviour {
        private static CorpseDisposalManager instance = null;
        [SerializeField]
        private float timeBetweenEvaluations = 0.5f;
        private float timeLeftToEvaluation;

        public int maxCorpseCount = 8;

        //A list for all corpse
        private List<CharacterDead> activeCorpseList = null;

        void Start() {
            //Set the instance
            instance = this;

            //We have no active corpse yet
            activeCorpseList = new List<CharacterDead>();

            //Reset the timer
            timeLeftToEvaluation = timeBetweenEvaluations;
        }

        //Adds a corpse to the list
        public static void AddCorpse(CharacterDead cd) {
            instance.activeCorpseList.Add(cd);
        }

        //Destroy instantlty
        public static void ImmediateDisposal(CharacterDead cd) {
            instance.activeCorpseList.Remove(cd);
            cd.StartDisposal();
        }

        void Update() {
            //Count down timer
            timeLeftToEvaluation -= Time.deltaTime;

            //Check if its time to evaluate
            if (timeLeftToEvaluation <= 0.0f) {
                // Reset instead of carrying the negative remainder over, so a long frame causes
                // one evaluation, not a burst of catch-up ones.
                timeLeftToEvaluation = timeBetweenEvaluations;
                Evaluate();
            }
        }

        private void Evaluate() {
            //If we are still able to build more corpse do nothing
            if (activeCorpseList.Count <= maxCorpseCount) {
                return;
            }

            // At most one corpse is disposed per evaluation. An off-screen corpse is preferred;
            // the oldest goes only if all are visible.
            for (int i = 0; i < activeCorpseList.Count; i++) {
                CharacterDead cd = activeCorpseList[i];

                //Evaluate if a corpse is visisble
                Renderer[] rs = cd.transform.GetComponentsInChildren<Renderer>();
                bool visible = false;
                for (int j = 0; j < rs.Length; j++) {
                    // One visible child renderer is enough to keep the whole corpse.
                    if (rs[j].isVisible) {
                        visible = true;
                    }
                }

                //If its not visible remove it
                if (visible == false) {
                    activeCorpseList.Remove(cd);
                    cd.StartDisposal();
                    // Returning right after Remove keeps the loop from running on the shifted
                    // list.
                    return;
                }
            }

            //If we are still here we remove the first entry on the list
            if (activeCorpseList.Count > maxCorpseCount) {
                //Get the corpse
                CharacterDead cd = activeCorpseList[0];
                //Remove from list
                activeCorpseList.RemoveAt(0);
                //Start disposal sequence
                cd.StartDisposal();
            }
        }
    }
}
