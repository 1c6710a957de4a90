/*
 * Keeps its GameObject alive across scene loads. With forceSingleInstance set, the first such
 * instance stays and any later one destroys its own object in Start.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{

    [SerializeField]
    bool forceSingleInstance;

    static DontDestroyOnLoad instance = null;

    void Start()
    {
        if(forceSingleInstance)
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                instance = this;
            }
        }

        DontDestroyOnLoad(gameObject);
    }
}
