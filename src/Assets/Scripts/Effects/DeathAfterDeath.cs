/*
 * After timer seconds, spawns the optional debris prefab at this object's position and rotation,
 * then destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeathAfterDeath : MonoBehaviour
{
    public GameObject debri;
    public float timer = 2.0f;

    void Start () {
        StartCoroutine(TimeToDie());
    }

    IEnumerator TimeToDie()
    {
        yield return new WaitForSeconds(timer);
        if (debri)
        {
            Instantiate(debri, transform.position, transform.rotation);
        }
        Destroy(gameObject);
    }
}
