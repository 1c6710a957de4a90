/*
 * Fades a panel's graphics in and out with a four-state machine stepped by Update. Initialize
 * records each graphic's starting alpha and must run before ShowPanelInternal or Update, since
 * both read those values, and every fade writes alpha as a fraction of that start.
 * ShowPanelInternal starts a fade from the first graphic's current alpha, so reversing mid-fade
 * carries on smoothly instead of jumping. Initialize and ShowPanelInternal are protected, for use
 * by subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical
{
    namespace menu
    {
        public class FullscreenPanelFader : MonoBehaviour
        {
            public enum PanelState
            {
                PANEL_HIDDEN,
                PANEL_FADE_IN,
                PANEL_ACTIVE,
                PANEL_FADE_OUT
            }

            [SerializeField]
            private GameObject panelObject = null;

            [SerializeField]
            private MaskableGraphic[] graphicElementArray = null;

            [SerializeField]
            private float fadeTime = 0.5f;

            [SerializeField]
            private bool debugFadeIn = false;
            [SerializeField]
            private bool debugFadeOut = false;

            /// <summary>
            /// Alpha of each graphic at Initialize, indexed like graphicElementArray; fades scale
            /// it by a factor from 0 to 1.
            /// </summary>
            private float[] initialAlphaArray;

            protected PanelState currentState;

            /// <summary>
            /// Seconds into the current fade, kept between 0 and fadeTime.
            /// </summary>
            private float currentFadeTime;

            protected void Initialize()
            {
                initialAlphaArray = new float[graphicElementArray.Length];
                for (int i = 0; i < graphicElementArray.Length; ++i)
                {
                    initialAlphaArray[i] = graphicElementArray[i].color.a;
                }

                currentState = PanelState.PANEL_HIDDEN;
            }

            protected void ShowPanelInternal(bool show)
            {
                // Asking for a fade that is already running is ignored, so it is not restarted.
                if (show && currentState != PanelState.PANEL_FADE_IN)
                {
                    panelObject.SetActive(true);

                    // Example: with fadeTime 0.5 and the first graphic at half its starting alpha,
                    // the fade-in starts 0.25 seconds in. Only the first graphic is sampled, so
                    // the array needs at least one element.
                    float currentAlpha = graphicElementArray[0].color.a / initialAlphaArray[0];
                    currentFadeTime = currentAlpha * fadeTime;
                    currentState = PanelState.PANEL_FADE_IN;
                }
                else if (!show && currentState != PanelState.PANEL_FADE_OUT)
                {
                    // Fade-out uses the inverse, so a fully visible panel starts the fade-out at 0
                    // seconds.
                    float currentAlpha = 1f - (graphicElementArray[0].color.a / initialAlphaArray[0]);
                    currentFadeTime = currentAlpha * fadeTime;
                    currentState = PanelState.PANEL_FADE_OUT;
                }
            }

            protected void Update()
            {
                switch (currentState)
                {
                    case PanelState.PANEL_HIDDEN:
                        UpdatePanelHiddenState();
                        break;
                    case PanelState.PANEL_FADE_IN:
                        UpdatePanelFadeInState();
                        break;
                    case PanelState.PANEL_ACTIVE:
                        UpdatePanelActiveState();
                        break;
                    case PanelState.PANEL_FADE_OUT:
                        UpdatePanelFadeOutState();
                        break;
                }
            }

            private void SetAlphaForElements(float alphaValue)
            {
                for (int i = 0; i < graphicElementArray.Length; ++i)
                {
                    Color currentColor = graphicElementArray[i].color;
                    currentColor.a = alphaValue * initialAlphaArray[i];
                    graphicElementArray[i].color = currentColor;
                }
            }

            private void UpdatePanelHiddenState()
            {
                // Holds alpha at 0 every frame while hidden, overriding other color changes.
                SetAlphaForElements(0f);
                currentFadeTime = 0f;
            }

            private void UpdatePanelFadeInState()
            {
                currentFadeTime += Time.deltaTime;
                currentFadeTime = Mathf.Clamp(currentFadeTime, 0f, fadeTime);

                float alpha = currentFadeTime / fadeTime;

                SetAlphaForElements(alpha);

                // On reaching fadeTime the state switches to active, where alpha is left at full.
                if (currentFadeTime >= fadeTime)
                {
                    currentFadeTime = 0f;
                    currentState = PanelState.PANEL_ACTIVE;
                }
            }

            private void UpdatePanelActiveState()
            {

            }

            private void UpdatePanelFadeOutState()
            {
                currentFadeTime += Time.deltaTime;
                currentFadeTime = Mathf.Clamp(currentFadeTime, 0f, fadeTime);

                float alpha = 1f - (currentFadeTime / fadeTime);

                SetAlphaForElements(alpha);

                if (currentFadeTime >= fadeTime)
                {
                    // The panel object is turned off only once fully faded, so it stays visible
                    // for the whole fade.
                    currentState = PanelState.PANEL_HIDDEN;
                    panelObject.SetActive(false);
                }
            }
        }
    }
}
