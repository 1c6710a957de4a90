/*
 * Gives static access to one full-screen sign-out panel. Awake records the newest instance,
 * initializes it and sets its text from the "signingOut" key, and ShowPanel and State forward to
 * that instance.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace tactical.menu
{
    public class SignOutPanel : FullscreenPanelFader
    {
        [SerializeField]
        private Text signOutText;

        private static SignOutPanel instance = null;
        public static PanelState State {
            get {
                return instance.currentState;
            }
        }

        /// <summary>
        /// Lets callers check for an instance before calling ShowPanel or State, both of which
        /// dereference it.
        /// </summary>
        public static bool HasInstance {
            get {
                return instance != null;
            }
        }

        private void Awake()
        {
            instance = this;
            Initialize();
            signOutText.text = LanguageManager.Instance.GetTextValue("signingOut");
        }

        public static void ShowPanel(bool show)
        {
            instance.ShowPanelInternal(show);
        }
    }
}
