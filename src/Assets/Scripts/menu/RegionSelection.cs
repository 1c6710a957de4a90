/*
 * Chooses the player's region, which is logged under "Leaderboard", and moves to "DownloadScene"
 * once a region is known. Awake keeps the first instance. If the OBB check passes, it takes a
 * region from the inspector or from PlayerPrefs and leaves at once. Otherwise Update turns the
 * first touch or left click into a raycast against colliders tagged "Region", maps the collider
 * name to a Region and starts AskConfirmationCoroutine. Confirming saves the region and loads the
 * scene; declining resets it to REGION_NOT_SET so Update takes clicks again. selectedRegion and
 * confirmationDialogActive are shared by Update and the coroutine, and together they gate all
 * input.
 */
using System.Collections;
using tactical.misc.message;
using UnityEngine;
using SmartLocalization;
using UnityEngine.SceneManagement;

namespace tactical.menu
{
    public class RegionSelection : MonoBehaviour
    {
        /// <summary>
        /// REGION_NOT_SET (-1) marks that no choice is made yet. The other members count up from 0
        /// in declared order, and those ints are what gets stored in PlayerPrefs, so reordering or
        /// inserting members changes what a saved value reads back as.
        /// </summary>
        public enum Region {
            REGION_NOT_SET = -1,
            REGION_EUROPE = 0,
            REGION_NORTH_AMERICA,
            REGION_SOUTH_AMERICA,
            REGION_ASIA,
            REGION_AFRICA,
            REGION_AUSTRALIA
        }

        /// <summary>
        /// Set this in the inspector to skip both the saved value and the map; for example,
        /// REGION_ASIA selects Asia in Awake without asking.
        /// </summary>
        [SerializeField]
        private Region autoSetRegion = Region.REGION_NOT_SET;

        private Region selectedRegion = Region.REGION_NOT_SET;
        /// <summary>
        /// Reads the first instance, so a RegionSelection must have run Awake first; otherwise
        /// instance is null and this throws NullReferenceException.
        /// </summary>
        public static Region SelectedRegion {
            get
            {
                return instance.selectedRegion;
            }
        }

        private static RegionSelection instance = null;
        private bool confirmationDialogActive;

        private void Awake()
        {
            Debug.Log("SceneLoad: RegionSelection Awake()");
            // A later copy destroys its own GameObject and returns before touching any state, so
            // SelectedRegion only ever reads the first instance's fields.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            // When the OBB check fails, neither auto-selection runs and the scene stays. Update
            // still accepts clicks, because selectedRegion stays REGION_NOT_SET.
            if (!OBBFileCheck.ObbFileValid())
            {
                return;
            }
            if(autoSetRegion != Region.REGION_NOT_SET)
            {
                selectedRegion = autoSetRegion;
                RegionSelected();
                return;
            }
            // The stored int is the one written on confirmation, and it is cast back to Region
            // without a range check.
            if(PlayerPrefs.HasKey("SelectedRegion")) {
                int region = PlayerPrefs.GetInt("SelectedRegion");
                selectedRegion = (Region)region;
                RegionSelected();
            }
        }

        private void RegionSelected()
        {
            SceneManager.LoadScene("DownloadScene");
        }

        void Update()
        {
            // Once a region is chosen, whether from Awake or from a pending or confirmed click,
            // input is ignored. This also stops a second click from starting another coroutine.
            if(selectedRegion != Region.REGION_NOT_SET)
            {
                return;
            }
            if(confirmationDialogActive)
            {
                return;
            }

            bool click = false;

            Vector2 clickPosition = Vector2.zero;
            if (Application.isMobilePlatform)
            {
                if (Input.touchCount > 0)
                {
                    Touch t = Input.GetTouch(0);
                    // Only touch 0 in its Began phase counts, so a held finger does not fire on
                    // every frame.
                    if (t.phase == TouchPhase.Began)
                    {
                        clickPosition = Input.GetTouch(0).position;
                        click = true;
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    clickPosition = Input.mousePosition;
                    click = true;
                }
            }

            if(click)
            {
                // Check if we have clicked a tag
                Ray ray = Camera.main.ScreenPointToRay(clickPosition);
                // Only the nearest collider within 100000 units is considered, and a hit on
                // anything not tagged "Region" ends this frame's handling.
                if (Physics.Raycast(ray, out RaycastHit hit, 100000f))
                {
                    GameObject clickObject = hit.collider.gameObject;

                    if (!clickObject.CompareTag("Region")) return;

                    switch(hit.collider.name)
                    {
                        case "AfricaRegion":
                            selectedRegion = Region.REGION_AFRICA;
                            break;
                        case "AsiaRegion":
                            selectedRegion = Region.REGION_ASIA;
                            break;
                        case "AustraliaRegion":
                            selectedRegion = Region.REGION_AUSTRALIA;
                            break;
                        case "EuropeRegion":
                            selectedRegion = Region.REGION_EUROPE;
                            break;
                        case "NorthAmericaRegion":
                            selectedRegion = Region.REGION_NORTH_AMERICA;
                            break;
                        case "SouthAmericaRegion":
                            selectedRegion = Region.REGION_SOUTH_AMERICA;
                            break;
                    }
                    // Update only gets here while selectedRegion is REGION_NOT_SET, so a tagged
                    // collider whose name matches no case leaves it unset and no dialog opens.
                    if(selectedRegion == Region.REGION_NOT_SET)
                    {
                        return;
                    }
                    // The coroutine is started by its name as a string, so renaming
                    // AskConfirmationCoroutine makes this call find nothing.
                    StartCoroutine("AskConfirmationCoroutine");
                }

            }

        }

        /// <summary>
        /// Gives English names for log output only; REGION_NOT_SET falls through to "Unsupported
        /// Region".
        /// </summary>
        private string RegionAsString(Region region)
        {
            string regionString = "Unsupported Region";
            switch(region)
            {
                case Region.REGION_AFRICA:
                    regionString = "Africa";
                    break;
                case Region.REGION_ASIA:
                    regionString = "Asia";
                    break;
                case Region.REGION_AUSTRALIA:
                    regionString = "Australia";
                    break;
                case Region.REGION_EUROPE:
                    regionString = "Europe";
                    break;
                case Region.REGION_NORTH_AMERICA:
                    regionString = "North America";
                    break;
                case Region.REGION_SOUTH_AMERICA:
                    regionString = "South America";
                    break;
            }
            return regionString;
        }

        /// <summary>
        /// Picks a localization key for the dialog body. An unmatched region passes the literal
        /// "Not translated" to GetTextValue as the key.
        /// </summary>
        private string RegionAsLocalizedString(Region region)
        {
            string regionString = "Not translated";
            switch(region)
            {
                case Region.REGION_AFRICA:
                    regionString = "regionSelectionAfrica";
                    break;
                case Region.REGION_ASIA:
                    regionString = "regionSelectionAsia";
                    break;
                case Region.REGION_AUSTRALIA:
                    regionString = "regionSelectionAustralia";
                    break;
                case Region.REGION_EUROPE:
                    regionString = "regionSelectionEurope";
                    break;
                case Region.REGION_NORTH_AMERICA:
                    regionString = "regionSelectionNorthAmerica";
                    break;
                case Region.REGION_SOUTH_AMERICA:
                    regionString = "regionSelectionSouthAmerica";
                    break;
            }
            return LanguageManager.Instance.GetTextValue(regionString);
        }

        private IEnumerator AskConfirmationCoroutine()
        {
            // Set first, so Update ignores clicks for as long as the dialog is open.
            confirmationDialogActive = true;

            string headerText = LanguageManager.Instance.GetTextValue("region");
            string messageText = RegionAsLocalizedString(selectedRegion);
            string button1Text = LanguageManager.Instance.GetTextValue("M315");
            string button2Text = LanguageManager.Instance.GetTextValue("no");

            // The header uses the key "region", the body uses the region's key, button 1 uses
            // "M315" and button 2 uses "no". Only button 1 confirms.
            CustomDialog confirmationDialog = MessageManager.CreateCustomDialog(headerText, messageText, button1Text, button2Text, false);
            // Polls once per frame until either button is pressed.
            while(!confirmationDialog.ButtonPressed)
            {
                yield return null;
            }

            if(confirmationDialog.Button1Pressed)
            {
                Debug.Log($"Leaderboard: Selected region {RegionAsString(selectedRegion)}");
                // Saved before the scene load, so that on the next run Awake picks it up and skips
                // the map.
                PlayerPrefs.SetInt("SelectedRegion", (int)selectedRegion);
                RegionSelected();
            }
            else 
            {
                Debug.Log($"Leaderboard: Ignoring selection...");
                // Resetting to REGION_NOT_SET turns input back on in Update once the flag below is
                // cleared.
                selectedRegion = Region.REGION_NOT_SET;
            }

            // Runs after both branches, because LoadScene does not stop this coroutine; the dialog
            // is released and the flag cleared either way.
            MessageManager.ReleaseDialog(confirmationDialog);
            confirmationDialogActive = false;
        }
    }
}
