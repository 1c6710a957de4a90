/*
 * Rescales three particle systems once at Start to suit the main camera's aspect ratio, in three
 * bands: at least 1.7, at least 1.6 and at least 1.3. Narrower screens keep the scales set in the
 * scene. The isTier5 variant also shrinks one axis of each system to between 0.36 and 0.42. The
 * band is chosen once and is not checked again.
 */
using UnityEngine;
using UnityEngine.UI;


public class GetRatio : MonoBehaviour {

    [SerializeField] public bool isTier5;
    [SerializeField] public ParticleSystem particleMain;
    [SerializeField] public ParticleSystem particleSparks;
    [SerializeField] public ParticleSystem particleSquare;

    void Start()
    {
        // Example: a 1920 by 1080 screen has an aspect of about 1.78 and takes this widest band,
        // where non-tier-5 scales stay at 1.
        if (Camera.main.aspect >= 1.7f)
        {
            if (!isTier5)
            {
                particleMain.transform.localScale = new Vector3(1f, 1f, 1f);

                particleSparks.transform.localScale = new Vector3(1f, 1f, 1f);

                particleSquare.transform.localScale = new Vector3(1f, 1f, 1f);
            }

            else if (isTier5)
            {
                particleMain.transform.localScale = new Vector3(1f, 1f, 0.42f);

                particleSparks.transform.localScale = new Vector3(1f, 0.42f, 1f);

                particleSquare.transform.localScale = new Vector3(1f, 1f, 0.42f);
            }
        }



        else if (Camera.main.aspect >= 1.6f)
        {

            // Example: a 16:10 screen (1.6) lands here; the main and square systems narrow on x
            // while the sparks widen.
            if (!isTier5)
            {
                particleMain.transform.localScale = new Vector3(0.911f, 1f, 0.950f);

                particleSparks.transform.localScale = new Vector3(1.055f, 1f, 1f);

                particleSquare.transform.localScale = new Vector3(0.911f, 1f, 0.950f);
            }

            else if (isTier5)
            {
                particleMain.transform.localScale = new Vector3(0.911f, 1f, 0.395f);

                particleSparks.transform.localScale = new Vector3(1.055f, 0.416f, 1f);

                particleSquare.transform.localScale = new Vector3(0.911f, 1f, 0.395f);
            }
        }

        

        else if (Camera.main.aspect >= 1.3f)
        {

            // Example: a 4:3 screen (about 1.33) lands here, with the strongest narrowing and
            // widening.
            if (!isTier5)
            {
                particleMain.transform.localScale = new Vector3(0.776f, 1f, 0.866f);

                particleSparks.transform.localScale = new Vector3(1.160f, 1f, 1f);

                particleSquare.transform.localScale = new Vector3(0.776f, 1f, 0.866f);
            }

            else if (isTier5)
            {
                particleMain.transform.localScale = new Vector3(0.776f, 1f, 0.36f);

                particleSparks.transform.localScale = new Vector3(1.160f, 0.42f, 1f);

                particleSquare.transform.localScale = new Vector3(0.776f, 1f, 0.36f);
            }

        }

    }

    void Update()
    {

    }

}
