/*
 * Drives a UI Text between an inactive label and an active label that blinks between two colours.
 * Activate and Deactivate change state once and ignore repeated calls. The two Force methods
 * instead show the active or inactive label steadily, without blinking. The BlinkText coroutine
 * alternates the colour every blinkInterval seconds, and OnEnable restarts it because Unity stops
 * a component's coroutines when its GameObject is deactivated.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace tactical.hud
{
    public class HudComponentBlinkText : MonoBehaviour
    {
        private Text text;

        /// <summary>
        /// active is the logical state; blinking records whether that state uses the coroutine, so
        /// OnEnable knows whether to restart it.
        /// </summary>
        private bool active = false;

        private bool blinking = false;

        [SerializeField]
        private float blinkInterval = 1.0f;

        [SerializeField]
        private string textToBlink = "-";

        [SerializeField]
        private string inactiveText = "-";

        [SerializeField]
        private Color onColor = Color.white;

        [SerializeField]
        private Color inactiveAndOffColor = Color.white;

        public bool IsActive
        {
            get
            {
                return active;
            }
        }

        public string ActiveText
        {
            set
            {
                textToBlink = value;
            }

            get
            {
                return textToBlink;
            }
        }
        void OnEnable()
        {
            if( active == true && blinking == true )
            {
                // Stopping first keeps a second copy of the coroutine from running.
                StopCoroutine( "BlinkText" );
                StartCoroutine( "BlinkText", blinkInterval );
            }
        }

        // Use this for initialization
        void Start()
        {
            text = GetComponent<Text>();
            text.color = inactiveAndOffColor;
            text.text = inactiveText;
            // Start shows the inactive label directly; this Deactivate call returns at once
            // because active is still false.
            Deactivate();
        }
        
        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Shows the active label steadily. It stops blinking and sets active before the Text
        /// checks, so the state changes even when the Text is missing or inactive, and only the
        /// display is skipped.
        /// </summary>
        public void ForceActiveteStatic()
        {
            StopCoroutine( "BlinkText" );
            active = true;
            blinking = false;
            if( text == null )                  return;
            if( text.isActiveAndEnabled == false )     return;

            if (text != null)
            {
                text.text = textToBlink;
                text.color = onColor;
            }
        }

        /// <summary>
        /// Shows the inactive label steadily. As with the static activate, the state changes even
        /// when the Text cannot be updated.
        /// </summary>
        public void ForceDeactivateStatic()
        {
            StopCoroutine( "BlinkText" );
            active = false;
            if( text == null )                  return;
            if( text.isActiveAndEnabled == false )     return;
            
            if (text != null)
            {
                text.text = inactiveText;
                text.color = inactiveAndOffColor;
            }
        }

        /// <summary>
        /// Does nothing if already active. If the Text is missing or inactive it returns before
        /// setting active, so a later call can still activate it.
        /// </summary>
        public void Activate()
        {
            if( active == true ) return;

            if( text == null )
            {
                return;
            }

            if( text.isActiveAndEnabled == false )
            {
                return;
            }

            if( text != null )
            {
                text.text = textToBlink;
                text.color = onColor;
            }
            active = true;
            blinking = true;
            StartCoroutine( "BlinkText", blinkInterval );
        }

        /// <summary>
        /// Unlike Activate, this clears active before the Text checks, so with an inactive Text the
        /// state becomes inactive while the label and colour are left as they were.
        /// </summary>
        public void Deactivate()
        {
            if( active == false ) return;

            active = false;
            if( text == null )
            {
                return;
            }

            if( text.isActiveAndEnabled == false )
            {
                return;
            }
            
            if( text != null )
            {
                text.text = inactiveText;
            }
            StopCoroutine( "BlinkText" );
            if( text != null )
            {
                text.color = inactiveAndOffColor;
            }
        }

        /// <summary>
        /// Waits first, so the active colour set by Activate shows for one interval before
        /// switching to the off colour; it loops until the Text is gone.
        /// </summary>
        IEnumerator BlinkText( float interval )
        {
            while( text != null )
            {
                yield return  new WaitForSeconds( interval );
                text.color = inactiveAndOffColor;
                yield return  new WaitForSeconds( interval );
                text.color = onColor;
            }
        }

    }
}
