using UnityEngine;
using UnityEngine.UI;

namespace tactical.menu
{
    /// <summary>
    /// No behaviour of its own: Start and Update are empty.
    /// </summary>
    public class SkipSummary : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            
        }
        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
