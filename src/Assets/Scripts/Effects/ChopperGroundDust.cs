/*
 * Keeps one dust effect on the terrain under the object, casting a new downward ray against the
 * Terrain layer every UpdateFrequency seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChopperGroundDust : MonoBehaviour
{
    int terrainMask;
        
    public GameObject DustEffect;
    private GameObject TempEffect;

    public float UpdateFrequency = 0.5f;

    void Start ()
    {
        terrainMask = 1 << LayerMask.NameToLayer("Terrain");

        // The effect is spawned 100 units below the object and stays there until a ray first hits
        // terrain. After any miss it keeps its last position.
        TempEffect = Instantiate(DustEffect, transform.position + new Vector3(0, -100, 0), DustEffect.transform.rotation);
        StartCoroutine("TrackGround");
	}
	
    IEnumerator TrackGround()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity, terrainMask))
        {
            TempEffect.transform.position = hit.point;
        }
        yield return new WaitForSeconds(UpdateFrequency);

        // Starts a fresh run of this coroutine, which makes an endless loop with one pass per
        // interval.
        StartCoroutine("TrackGround");
    }
}
