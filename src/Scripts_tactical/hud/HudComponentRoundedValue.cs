/*
 * Shows a float on the attached Text every frame, rounded to a whole number, with an optional
 * prefix and postfix.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical.hud
{
    public class HudComponentRoundedValue : MonoBehaviour
    {
        [SerializeField]
        private float value;
        private Text valueText;
        [SerializeField]
        private string prefix = string.Empty;
        [SerializeField]
        private string postfix = string.Empty;

        public float Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }
        
        void Start()
        {
            valueText = GetComponent<Text>();
        }

        void Update()
        {
            // Mathf.Round sends halves to the even number, so 2.5 shows as 2 and 3.5 as 4.
            valueText.text = prefix + Mathf.Round( value ) + postfix;
        }
    }
}
