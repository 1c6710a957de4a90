/*
 * After a set delay, eases the propellers' rotation speeds toward zero each frame and turns the
 * blur objects off once the first propeller drops below 200.
 */
using tactical.misc;
using UnityEngine;


public class SlowDownRotorsByTime : MonoBehaviour
{
    [SerializeField]
    GameObject[] Blurs;

    [SerializeField]
    RotateObject[] myPropellers;

    [SerializeField]
    float timeUntilSlowingDown;
    float timer;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > timeUntilSlowingDown) {
            for (int i = 0; i < myPropellers.Length; ++i)
            {
                // Lerp by deltaTime removes about that fraction each frame, e.g. at 60 fps a speed
                // of 600 becomes 590, and a speed below 1 is snapped to 0.
                myPropellers[i].RotationSpeed = Mathf.Lerp(myPropellers[i].RotationSpeed, 0, Time.deltaTime);
                if (myPropellers[i].RotationSpeed < 1)
                {
                    myPropellers[i].RotationSpeed = 0;
                }
            }

                for (int i = 0; i < Blurs.Length; ++i)
                {
                    if (myPropellers[0].RotationSpeed < 200)
                    {
                        Blurs[i].SetActive(false);
                    }
                    else
                    {
                        Blurs[i].SetActive(true);
                    }
                }

        }

    }
}
