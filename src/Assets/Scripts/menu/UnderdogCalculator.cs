/*
 * Picks the continent with the smallest weighted value as the underdog and passes it to
 * WarEffortHeatMapParticleController. Start builds six ZoneValue entries starting at 1, multiplies
 * each by its inspector weight in [0, 1], and scans for the minimum. Because the comparison is
 * strict, ties keep the earliest zone in the order Africa through South America. Update writes
 * underdogToSet to the controller singleton only on a frame where hasCalculated is true, then
 * clears the flag, so each write happens once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace tactical.menu
{
    public class UnderdogCalculator : MonoBehaviour
    {
        List<ZoneValue> allZones = new List<ZoneValue>();
        bool hasCalculated = false;//activates the setter
        CurrentUnderdog underdogToSet;
        [Range(0, 1)]
        [SerializeField]
        private float africaWeight = 1;
        [Range(0, 1)]
        [SerializeField]
        private float asiaWeight = 1;
        [Range(0, 1)]
        [SerializeField]
        private float australiaWeight = 1;
        [Range(0, 1)]
        [SerializeField]
        private float europeWeight = 1;
        [Range(0, 1)]
        [SerializeField]
        private float northAmericaWeight = 1;
        [Range(0, 1)]
        [SerializeField]
        private float southAmericaWeight = 1;
        private void Start()
        {
            for (int i = 0; i < 6; i++)
            {
                ZoneValue zoneValue = new ZoneValue();
                allZones.Add(zoneValue);
            }
            allZones[0].zone = CurrentUnderdog.Africa;
            allZones[0].value *= africaWeight;
            allZones[1].zone = CurrentUnderdog.Asia;
            allZones[1].value *= asiaWeight;
            allZones[2].zone = CurrentUnderdog.Australia;
            allZones[2].value *= australiaWeight;
            allZones[3].zone = CurrentUnderdog.Europe;
            allZones[3].value *= europeWeight;
            allZones[4].zone = CurrentUnderdog.NorthAmerica;
            allZones[4].value *= northAmericaWeight;
            allZones[5].zone = CurrentUnderdog.SouthAmerica;
            allZones[5].value *= southAmericaWeight;

            // With all weights at 1, every value is 1 and Africa stays; with Asia at 0.3 and the
            // rest at 1, Asia is chosen.
            underdogToSet = CurrentUnderdog.Africa;
            float smallestValue = float.MaxValue;

            for (int i = 0; i < allZones.Count; ++i)
            {
                if (smallestValue > allZones[i].value)
                {
                    underdogToSet = allZones[i].zone;
                    smallestValue = allZones[i].value;
                }
            }
        }
        /// <summary>
        /// Public entry point that starts the UnderdogCalculation coroutine.
        /// </summary>
        public void SetUnderdog()
        {
            StartCoroutine(UnderdogCalculation());
        }
        private void Update()
        {
            if (hasCalculated == true)
            {
                WarEffortHeatMapParticleController.Instance.currentUnderdog = underdogToSet;
                hasCalculated = false;
            }
        }
        private IEnumerator UnderdogCalculation()
        {
            yield break;
        }
        /// <summary>
        /// Pairs a continent with its score; the value starts at 1, so after Start it equals that
        /// continent's weight.
        /// </summary>
        public class ZoneValue
        {
            public CurrentUnderdog zone;
            public float value = 1;
        }
    }
}
