/*
 * Repeats a shake burst after a random wait between intervallMin and intervallMax seconds. Each
 * burst pulses the animator's fire flag and spawns the effect, camera-shake and sound prefabs. Two
 * seconds later it spawns an impact at a random spawn point, if any spawn points are set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShakeIntervall : MonoBehaviour
{
    public GameObject cameraShakeObject;
    public GameObject effect;
    public GameObject effectAnchor;
    public GameObject soundEffect;
    public GameObject impactEffect;
    public float intervallMin = 1;
    public float intervallMax = 2;
    private float activationTimer;
    public Animator effectAnimation;
    private AudioSource source;
    public Transform[] spawnPoints;

    void Start ()
    {
        StartCoroutine("CameraShake");
        source = GetComponent<AudioSource>();
    }

    IEnumerator CameraShake()
    {
        float rnd = Random.Range(intervallMin, intervallMax);

        yield return new WaitForSeconds(rnd);
        if (effectAnimation != null)
        {
            effectAnimation.SetBool("fire", true);
            // Holds fire true for exactly one frame before clearing it.
            yield return null;
            effectAnimation.SetBool("fire", false);
        }
        Instantiate(effect, effectAnchor.transform.position, effectAnchor.transform.rotation);
        Instantiate(cameraShakeObject, transform.position, transform.rotation);
        Instantiate(soundEffect, effectAnchor.transform.position, effectAnchor.transform.rotation);
        // The next cycle starts now, so its random wait overlaps this run's two-second impact
        // delay.
        StartCoroutine("CameraShake");

        yield return new WaitForSeconds(2);

        if (spawnPoints.Length != 0)
        {
            int n = Random.Range(0, spawnPoints.Length);
            Instantiate(impactEffect, spawnPoints[n].position, spawnPoints[n].rotation);
        }
    }
}
