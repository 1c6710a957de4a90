/*
 * Drives a fullscreen UI Image's alpha up to opaque or down to transparent over a chosen time,
 * through static calls on one registered instance. FadeIn and FadeOut set the duration, clear or
 * store a completion callback, show the image and pick a fading state. Update then steps alpha
 * each frame until it clamps, parks the state in an idle value and fires the callback once; fading
 * out also hides the image at the end. All static members read the instance field, so a fader must
 * have run Awake before any of them is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace tactical.misc
{
    public class FullscreenFader : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake; if more than one fader wakes, the last one wins.
        /// </summary>
        private static FullscreenFader instance = null;

        private enum FadeState
        {
            FADE_IDLE_FADED_IN,
            FADE_IN_IMAGE,
            FADE_OUT_IMAGE,
            FADE_IDLE_FADED_OUT,
        }

        private FadeState currentState;

        private float fadeDuration;

        public delegate void ImageFadeEvent();
        private ImageFadeEvent fadeDoneDelegate;
        
        private Color currentColor;
        
        private Image faderImage;

        public static FullscreenFader Instance
        {
            get { return instance; }
        }

        public static bool IsFadedIn
        {
            get { return instance.currentState == FadeState.FADE_IDLE_FADED_IN; }
        }

        public static bool IsFadedOut
        {
            get { return instance.currentState == FadeState.FADE_IDLE_FADED_OUT; }
        }

        private void Awake()
        {
            instance = this;

            // Needs a direct child named "Image" that carries an Image component, or this throws.
            faderImage = transform.Find("Image").GetComponent<Image>();            
        }

        private void Start()
        {
            // Start faded from black
            currentState = FadeState.FADE_IDLE_FADED_OUT;
            fadeDuration = 0.0f;
            // Alpha starts at 1, so the first FadeOut ramps down from fully opaque black.
            currentColor = Color.black;
        }

        /// <summary>
        /// Marks the state as faded-in without touching the color or the image's active flag.
        /// </summary>
        public void Reset()
        {
            currentState = FadeState.FADE_IDLE_FADED_IN;
        }

        public static void FadeIn(float duration)
        {
            instance.fadeDuration = duration;
            instance.fadeDoneDelegate = null;
            instance.faderImage.gameObject.SetActive(true);
            instance.currentState = FadeState.FADE_IN_IMAGE;
        }

        public static void FadeIn(float duration, ImageFadeEvent callback)
        {
            FullscreenFader.FadeIn(duration);
            // Set after the call because the plain overload clears the callback.
            instance.fadeDoneDelegate = callback;
        }

        public static void FadeOut(float duration)
        {
            instance.fadeDuration = duration;
            instance.fadeDoneDelegate = null;
            instance.faderImage.gameObject.SetActive(true);
            instance.currentState = FadeState.FADE_OUT_IMAGE;
        }

        public static void FadeOut(float duration, ImageFadeEvent callback)
        {
            FullscreenFader.FadeOut(duration);
            instance.fadeDoneDelegate = callback;
        }

        private void Update()
        {
            if (currentState == FadeState.FADE_IN_IMAGE)
            {
                // We are currently fading in
                var dt = Mathf.Min(0.05f, Time.unscaledDeltaTime) / fadeDuration;
                currentColor.a += dt;

                if (currentColor.a >= 1.0f)
                {
                    // We are done fading in
                    currentColor.a = 1.0f;
                    currentState = FadeState.FADE_IDLE_FADED_IN;

                    if (fadeDoneDelegate != null)
                    {
                        fadeDoneDelegate();
                    }
                }

                faderImage.color = currentColor;
            }
            else if (currentState == FadeState.FADE_OUT_IMAGE)
            {
                // We are currently fading out
                var dt = Mathf.Min(0.05f, Time.unscaledDeltaTime) / fadeDuration;
                currentColor.a -= dt;

                if (currentColor.a <= 0.0f)
                {
                    // We are done fading out
                    currentColor.a = 0.0f;
                    faderImage.gameObject.SetActive(false);
                    currentState = FadeState.FADE_IDLE_FADED_OUT;

                    if (fadeDoneDelegate != null)
                    {
                        fadeDoneDelegate();
                    }
                }

                faderImage.color = currentColor;
            }
        }

        /// <summary>
        /// Snaps to transparent at once and fires no stored callback.
        /// </summary>
        public static void CloseFader()
        {
            instance.currentColor.a = 0.0f;
            instance.faderImage.gameObject.SetActive(false);
            instance.currentState = FadeState.FADE_IDLE_FADED_OUT;
            instance.faderImage.color = instance.currentColor;
        }
        
        public void DestroyFader()
        {
            currentColor.a = 0.0f;
            faderImage.gameObject.SetActive(false);
            currentState = FadeState.FADE_IDLE_FADED_OUT;
            faderImage.color = currentColor;
        }
    }
}
