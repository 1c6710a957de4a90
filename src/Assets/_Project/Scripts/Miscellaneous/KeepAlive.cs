/*
 * Keeps this object alive across scene loads from its Awake onward.
 */
using UnityEngine;

namespace tactical.misc
{
    public class KeepAlive : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(transform.gameObject);
        }
    }
}
