/*
 * Types a string into a UI Text one character at a time and can then fade it out. ShowText clears
 * the text and sets alpha to 1. Update appends characters on unscaled time, so typing runs even
 * while Time.timeScale is 0. A fade requested by HideText only runs once typing is done.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical.menu
{
    public class ScrollText : MonoBehaviour
    {
        /// <summary>
        /// Seconds between characters.
        /// </summary>
        [SerializeField]
        private float timeToNewChar = 0.05f;
        private string targetText;
        private string currentText;
        private Text textComponent;
        private int currentIndex;
        private float textTimer;
        /// <summary>
        /// Starts true, so nothing types until ShowText is called.
        /// </summary>
        public bool done = true;
        private bool fadeOut;

        /// <summary>
        /// Reaches 0 once a fade finishes.
        /// </summary>
        public float currentAlpha
        {
            get
            {
                return textComponent.color.a;
            }
        }

        private void Awake()
        {
            textComponent = GetComponent<Text>();
        }

        // Update is called once per frame
        void Update()
        {
            if(!done)
            {
                textTimer += Time.unscaledDeltaTime;
                // Only one interval is subtracted per frame, so at most one character appears per
                // frame. With 0.05 and 0.12-second frames the timer goes 0.12, then 0.07 after a
                // character, then 0.19, then 0.14, and typing falls behind.
                if(textTimer >= timeToNewChar)
                {
                    textTimer -= timeToNewChar;
                    // done is set one interval after the last character. For "Hi" at 0.05, "H"
                    // shows at 0.05 s, "Hi" at 0.10 s, and done is set at 0.15 s.
                    if (currentIndex < targetText.Length)
                    {
                        currentText += targetText[currentIndex++];
                        textComponent.text = currentText;
                    }
                    else
                    {
                        done = true;
                    }
                }
            }
            else if(fadeOut)
            {
                float alpha = textComponent.color.a;
                // Moves a fraction of the remaining alpha each frame. At 60 fps t is 0.05, so
                // alpha is multiplied by 0.95 and drops below 0.05 after 59 frames, about one
                // second; it then snaps to 0 and the fade ends.
                alpha = Mathf.Lerp(alpha, 0f, Time.unscaledDeltaTime * 3f);
                if(alpha < 0.05f) {
                    alpha = 0f;
                    fadeOut = false;
                }
                textComponent.color = new Color(textComponent.color.r,
                                                textComponent.color.g,
                                                textComponent.color.b,
                                                alpha);
            }
        }

        public void ShowText(string newText)
        {
            targetText = newText;
            currentText = string.Empty;
            currentIndex = 0;
            textTimer = 0.0f;
            done = false;
            // An empty string finishes at once; a null string throws here.
            if(targetText.Length == 0)
            {
                done = true;
            }
            textComponent.text = currentText;
            textComponent.color = new Color(
                textComponent.color.r,
                textComponent.color.g,
                textComponent.color.b,
                1f
            );
        }

        /// <summary>
        /// Only sets the flag; the fade waits in Update until done is true.
        /// </summary>
        public void HideText()
        {
            fadeOut = true;
        }
    }
}
