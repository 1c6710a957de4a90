/*
 * Plays the secret sound when this object is destroyed, but only if more than one second of frame
 * time has passed since Start and a SoundManager exists.
 */
using tactical.sound;
using UnityEngine;

namespace tactical.objects.vehicles.drone
{
    public class GiveKeyOnDestroy : MonoBehaviour
    {
        float timeElapsed;

        void OnDestroy()
        {
            if (SoundManager.instance && timeElapsed > 1)
            {
                SoundManager.instance.PlaySound("secret", 1f);
            }

        }

        // Use this for initialization
        void Start()
        {
            timeElapsed = 0;
        }

        // Update is called once per frame
        void Update()
        {
            timeElapsed += Time.deltaTime;
        }
    }
}
