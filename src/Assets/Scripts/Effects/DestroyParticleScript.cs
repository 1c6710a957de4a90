/*
 * Removes a spawned effect after a countdown, handing it back to particlePool when one is set and
 * destroying it otherwise.
 */
using UnityEngine;
using tactical.misc;

public class DestroyParticleScript : MonoBehaviour
{
    public float timer = 0;
    private float maxTime = 0;

    [HideInInspector]
    public GameObjectPool particlePool;

    void Start ()
    {
        // A timer of 0 or less falls back to the particle system's duration.
        if (this.gameObject.GetComponent<ParticleSystem>() && timer <= 0)
        {
            timer = gameObject.GetComponent<ParticleSystem>().main.duration;
        }

        maxTime = timer;
	}
	
	// Update is called once per frame
	void Update ()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            // Reset before pooling, because Start does not run again when the object is reused, so
            // the full countdown must be restored here.
            timer = maxTime;
            if (particlePool != null)
            {
                particlePool.ReturnPooledObj(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
