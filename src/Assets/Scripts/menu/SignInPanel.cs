/*
 * Gives static access to one full-screen sign-in panel. Awake records the newest instance and
 * initializes it, and ShowPanel and State forward to that instance, so an Awake must have run
 * before either is used.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace tactical.menu
{
    public class SignInPanel : FullscreenPanelFader
    {
        [SerializeField]
        private Text signInText;

        private static SignInPanel instance = null;
        public static PanelState State {
            get {
                return instance.currentState;
            }
        }

        private void Awake()
        {
            instance = this;
            Initialize();
        }

        public static void ShowPanel(bool show, bool isRetry)
        {
            instance.ShowPanelInternal(show);
        }
    }
}
