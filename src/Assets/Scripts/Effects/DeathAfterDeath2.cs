/*
 * Removes the object in two stages. After debriTimer seconds it spawns the optional debris with
 * the prefab's own rotation, then after a further timer seconds it destroys this object, so with
 * the defaults it lives 2 + 2 = 4 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeathAfterDeath2 : MonoBehaviour
{
    public GameObject debri;
    public float timer = 2.0f;
    public float debriTimer = 2.0f;

    void Start()
    {
        StartCoroutine(TimeToSpawnDebri());
    }

    void StartTimeToDieCoroutine()
    {
        StartCoroutine(TimeToDie());
    }

    IEnumerator TimeToSpawnDebri()
    {
        yield return new WaitForSeconds(debriTimer);
        if (debri)
        {
            Instantiate(debri, transform.position, debri.transform.rotation);
        }
        StartTimeToDieCoroutine();
    }

    IEnumerator TimeToDie()
    {
        yield return new WaitForSeconds(timer);
        Destroy(gameObject);
    }
}
