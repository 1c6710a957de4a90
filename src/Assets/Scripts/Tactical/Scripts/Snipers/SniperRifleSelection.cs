/*
 * Holds the inspector-assigned weapon data and looks weapons up by weaponID. SniperRifleActivator
 * instantiates it from Resources only to call GetCurrentRifle with the player's selected ID, and
 * then destroys it.
 */
using UnityEngine;

using tactical.gamemode;

namespace tactical.objects.weapons
{
    // This class handles which rifle to selct based on the upgrade progress of the player
	public class SniperRifleSelection : MonoBehaviour
	{
		
        [SerializeField]        
        private WeaponScriptableObject[] weaponSelection;

        public WeaponScriptableObject[] WeaponSelectionArray
        {
            get { return weaponSelection; }
            
        }


        /// <summary>
        /// A linear search that returns the first entry with a matching weaponID; when nothing
        /// matches it logs an error and returns null.
        /// </summary>
        public WeaponScriptableObject GetCurrentRifle(int activationValue)
        {
            for (int i = 0; i < weaponSelection.Length; i++)
            {
                if (weaponSelection[i].weaponID == activationValue)
                {                  
                    return weaponSelection[i];
                }
            }
            
            Debug.LogError("Something wrong when reading Player equipped weapon index");
            return null;
        }

        /// <summary>
        /// The same search without the error log, returning null when no ID matches.
        /// </summary>
        public WeaponScriptableObject GetWeaponWithId(int id)
        {
            for (int i = 0; i < WeaponSelectionArray.Length; i++)
            {
                if(WeaponSelectionArray[i].weaponID == id)
                {
                    return WeaponSelectionArray[i];
                }
            }
            return null;
        }

		public string GetCurrentRifle(float activationValue) {
			string resultString = "Rifle_Hunter_Tier_1";
			
			return resultString;
			
		}
        [System.Serializable]
        public class RifleActivationInfo
        {
	        public float activationValue;
	        public string activationRifle = string.Empty;
        }
	}
}
