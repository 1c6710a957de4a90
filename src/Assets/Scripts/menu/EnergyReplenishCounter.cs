/*
 * Shows a countdown to the next energy refill under a label's original text, reading the remaining
 * seconds from an AccountTimer found in the scene. Start caches the Text component, its authored
 * text and a localized prefix. Update then rebuilds the label each frame, but only while the
 * assigned energy menu is the current pop-up. Minutes wrap at 60 and seconds are zero-padded to
 * two digits.
 */
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;

using tactical.storeandaccount;

namespace tactical
{
    namespace menu
    {
        public class EnergyReplenishCounter : MonoBehaviour
        {
            private Text text;
            /// <summary>
            /// Text authored on the label at Start, kept so each rebuild starts from it instead of
            /// growing the previous output.
            /// </summary>
            private string mainText;
            private string timeToEnergyText;
            private AccountTimer timer;

            [SerializeField]
            private MenuManager menuManager = null;
            [SerializeField]
            private Menu energyMenu = null;

            private StringBuilder stringBuilder = new StringBuilder();

            private void Start()
            {
                // Null when the scene has no AccountTimer; Update then leaves the label unchanged.
                timer = FindObjectOfType<AccountTimer>();
                text = GetComponent<Text>();

                if (text != null)
                {
                    mainText = text.text;
                }

                // Localized prefix written before the minutes; the trailing space separates it
                // from the number.
                timeToEnergyText = LanguageManager.Instance.GetTextValue("M202") + " ";

                if (menuManager == null || energyMenu == null)
                {
                    Debug.LogWarning("There is no assigned reffrence in EnergyReplensihCounter. please assign this");
                }
            }

            private void Update()
            {
                // if not the correct menu, stop timer
                if (menuManager != null && menuManager.CurrentPopUpMenu != energyMenu)
                {
                    return;
                }

                // With menuManager unassigned the menu check above is skipped and the label
                // refreshes on every frame.
                if (timer != null)
                {
                    // Clears the reused builder rather than allocating a new one each frame.
                    stringBuilder.Length = 0;

                    // Example: 125.7 seconds left gives 2 minutes and 5 seconds, shown as 2:05;
                    // whole hours are dropped by the modulo.
                    int minutes = (int)((timer.GetTimeUntilEnergy() / 60) % 60);
                    int seconds = (int)((timer.GetTimeUntilEnergy() % 60));
                    stringBuilder.Append(mainText + "\n");
                    stringBuilder.Append(timeToEnergyText);
                    stringBuilder.Append(minutes);
                    stringBuilder.Append(":");
                    if (seconds < 10)
                    {
                        stringBuilder.Append("0");
                        stringBuilder.Append(seconds);
                    }
                    else
                    {
                        stringBuilder.Append(seconds);
                    }
                    text.text = stringBuilder.ToString();

                }
            }
        }
    }
}
