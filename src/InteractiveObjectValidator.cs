/*
 * Every quarter second of scaled game time, scans the loaded scene for InteractiveObject
 * components missing an AttackTransform and for Soldier2Controller components missing aim
 * transforms. It logs an error with the scene name and object name for each one found, skipping
 * objects whose name contains "genSWAT_".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteractiveObjectValidator : MonoBehaviour
{
    private float delayTimer;
	
	void Update()
    {
        delayTimer += Time.deltaTime;
        if (delayTimer > 0.25f)
        {
            delayTimer = 0;
            var objs = FindObjectsOfType<tactical.misc.InteractiveObject>();
            foreach (var obj in objs)
            {
                if (obj.AttackTransform == null && !obj.gameObject.name.Contains("genSWAT_"))
                    Debug.LogError("------------------MISSING AttackTransform in " + SceneManager.GetActiveScene().name + " on " + obj.gameObject.name);
            }

            var soldier2s = FindObjectsOfType<tactical.characters.soldier2.Soldier2Controller>();
            foreach (var soldier2 in soldier2s)
            {
                // AimFromTransform is only checked when AimTransform is set, so each soldier logs
                // at most one error per scan.
                if (soldier2.AimTransform == null)
                    Debug.LogError("------------------MISSING AimTransform  in " + SceneManager.GetActiveScene().name + " on " + soldier2.gameObject.name);
                else if (soldier2.AimFromTransform == null)
                    Debug.LogError("------------------MISSING AimFromTransform  in " + SceneManager.GetActiveScene().name + " on " + soldier2.gameObject.name);
            }
        }
    }
}
