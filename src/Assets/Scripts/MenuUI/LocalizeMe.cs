/*
 * At Awake, treats the attached Text's content as a key and replaces it with LanguageManager's
 * localized value.
 */
using SmartLocalization;

using UnityEngine;
using UnityEngine.UI;

namespace tactical.menu
{
    public class LocalizeMe : MonoBehaviour
    {
        private void Awake()
        {
            Text text = GetComponent<Text>();

            if(text != null)
                text.text = LanguageManager.Instance.GetTextValue(text.text);
        }
    }
}
