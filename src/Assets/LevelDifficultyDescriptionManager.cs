/*
 * Shows a difficulty verdict for a chosen level by comparing the enemy health from its select
 * button with the selected sniper rifle's damage per shot. Start finds or creates the rifle
 * selection object and loads per-level weapon stats from an XML file in streaming assets.
 * UpdateWeaponLevelDamage then reads the damage row for the selected weapon's current level.
 * SetLevelInfoScriptableObject is the entry point: it refreshes that damage, and UpdateInfo writes
 * a localized, colour-coded verdict and chooses whether the start button or the weapon store
 * button is shown.
 */
using UnityEngine;
using LanguageManager = SmartLocalization.LanguageManager;
using SniperRifleSelection = tactical.objects.weapons.SniperRifleSelection;
using GamePlayerStats = tactical.gamemode.GamePlayerStats;

namespace tactical.menu
{
    public class LevelDifficultyDescriptionManager : MonoBehaviour
    {
        #region Instance

        /// <summary>
        /// Set by the most recently awakened instance, so other menu code reaches the active
        /// manager through Instance.
        /// </summary>
        private static LevelDifficultyDescriptionManager instance = null;

        public static LevelDifficultyDescriptionManager Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        #endregion
        [SerializeField]
        private UnityEngine.UI.Text descriptionText;
        private LevelInfoScriptableObject myCurrentLevelInfoSO;
        private SniperRifleSelection rifleSelection;
        private WeaponScriptableObject weaponDesc;
        private float currentWeaponLevelDamage;
        [SerializeField]
        private GameObject startButton, goToWeaponStoreButton;
        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

        private void Start ()
        {
            // Reuses an existing selection object if one is in the scene; otherwise it is loaded
            // from Resources and renamed so later Find calls reuse it.
            GameObject selectionObj = GameObject.Find("RifleSelection");

            if (!selectionObj)
            {
                selectionObj = (GameObject)Instantiate(Resources.Load("SniperRifleSelection"));
                selectionObj.name = "RifleSelection";
            }
            rifleSelection = selectionObj.GetComponent<SniperRifleSelection>();
            // Later lookups use "data/<weaponName>" nodes whose "Stats" children carry Level and
            // Damage attributes.
            string configUrl = Application.streamingAssetsPath + "/WeaponStats/TacticalSupportWeaponStats.xml";
            string xmldata;

            // A streaming assets path in URL form is fetched with WWW; a plain file path is read
            // directly from disk.
            if (configUrl.Contains("://") || configUrl.Contains(":///"))
            {
                WWW www = new WWW(configUrl);
                // Blocks the frame until the download completes, so xmldata is filled before
                // parsing.
                while (!www.isDone)
                {

                }
                xmldata = www.text;
            }
            else
            {
                xmldata = System.IO.File.ReadAllText(configUrl);
            }
            doc = new System.Xml.XmlDocument();
            doc.LoadXml(xmldata);
            // Needs both rifleSelection and the parsed doc from the steps above.
            UpdateWeaponLevelDamage();
        }    

        private void Update ()
        {
        }

        /// <summary>
        /// The damage is looked up again here so the verdict reflects the weapon selected at the
        /// time of the call; a null level info clears the description instead.
        /// </summary>
        public void SetLevelInfoScriptableObject(LevelInfoScriptableObject liso, LevelSelectButton button)
        {
            myCurrentLevelInfoSO = liso;
            if (myCurrentLevelInfoSO != null)
            {
                UpdateWeaponLevelDamage();
                UpdateInfo(button);
            }
            else
            {
                descriptionText.text = string.Empty;
            }
        }

        private void UpdateInfo(LevelSelectButton button)
        {
            startButton.SetActive(true);
            goToWeaponStoreButton.SetActive(false);
            float enemyHealth = button.EnemyHealth;
            float playerBaseDamage = currentWeaponLevelDamage;
            // Any positive tech level is written back to GamePlayerStats as 1, so the bonus table
            // is indexed with 1 in that case.
            if (GamePlayerStats.TechBaseDamage  > 0)
            {
                GamePlayerStats.TechBaseDamage = 1;
            }
            // The bonus scales the level damage, and the total per shot is base plus bonus.
            float weaponLevelBonus = currentWeaponLevelDamage * TechModifiers.baseDamageIncrease[(GamePlayerStats.TechBaseDamage)];
            float totalDamagePerShot = playerBaseDamage + weaponLevelBonus;
            descriptionText.text = LanguageManager.Instance.GetTextValue("difficulty01");
            if (weaponLevelBonus > 0)
            {
                // Verdict thresholds, with a total of 100 damage: health 100 or less is green
                // (difficulty02), 105 is yellow (difficulty03) because it is below 110, and 110 or
                // more is red (difficulty04), which hides start and shows the weapon store.
                if (enemyHealth <= totalDamagePerShot)
                {
                    descriptionText.text += "<color=#5AFFA0FF>" + LanguageManager.Instance.GetTextValue("difficulty02") + "</Color>";
                }
                else if (enemyHealth > totalDamagePerShot && enemyHealth < totalDamagePerShot * 1.1f)
                {
                    descriptionText.text += "<color=#f4e842>" + LanguageManager.Instance.GetTextValue("difficulty03") + "</Color>";
                }
                else
                {
                    startButton.SetActive(false);
                    goToWeaponStoreButton.SetActive(true);
                    descriptionText.text += "<color=#f44441>" + LanguageManager.Instance.GetTextValue("difficulty04") + "</Color>";
                }
            }
            else
            {
                // The same thresholds apply when there is no positive bonus.
                if (enemyHealth <= totalDamagePerShot)
                {
                    descriptionText.text += "<color=#5AFFA0FF>" + LanguageManager.Instance.GetTextValue("difficulty02") + "</Color>";
                }
                else if (enemyHealth > totalDamagePerShot && enemyHealth < totalDamagePerShot * 1.1f)
                {
                    descriptionText.text += "<color=#f4e842>" + LanguageManager.Instance.GetTextValue("difficulty03") + "</Color>";
                }
                else
                {
                    startButton.SetActive(false);
                    goToWeaponStoreButton.SetActive(true);
                    descriptionText.text += "<color=#f44441>" + LanguageManager.Instance.GetTextValue("difficulty04") + "</Color>";
                }
            }
        }

        /// <summary>
        /// Leaves currentWeaponLevelDamage unchanged if no Stats row matches; if several rows
        /// match, the last one wins.
        /// </summary>
        void UpdateWeaponLevelDamage()
        {
            weaponDesc = rifleSelection.GetWeaponWithId(GamePlayerStats.WeaponSelectedID);
            // Weapon levels are indexed by weapon ID, not by the selected ID directly.
            int weaponLevel = GamePlayerStats.weaponLevels[weaponDesc.weaponID];
            System.Xml.XmlNode weaponLevelData = doc.SelectSingleNode("data/" + weaponDesc.weaponName);
            foreach (System.Xml.XmlNode node in weaponLevelData.ChildNodes)
            {
                if (node.Name == "Stats")
                {
                    var levelValue = int.Parse(node.Attributes.GetNamedItem("Level").Value);
                    // XML levels are one lower than the stored level, so a stored level 3 matches
                    // Level="2".
                    if (levelValue == weaponLevel - 1)
                    {
                        // The invariant culture makes "1.5" parse the same way on any device
                        // locale.
                        currentWeaponLevelDamage = float.Parse(node.Attributes.GetNamedItem("Damage").Value, System.Globalization.CultureInfo.InvariantCulture);
                    }                    
                }
            }
        }
    }
}
