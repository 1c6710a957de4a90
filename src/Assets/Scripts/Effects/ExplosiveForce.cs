/*
 * When spawned, applies one explosion impulse to every rigidbody whose collider lies within
 * radius, and shows that radius as a translucent red sphere when selected in the editor.
 */
using UnityEngine;

//OPTIONALLY: This efect can be used for an explosion barrel
public class ExplosiveForce : MonoBehaviour
{
    public float radius = 5.0F;
    public float power = 10.0F;
    public float upwardsModifier = 3.0f;

    void Start()
    {
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        foreach (Collider hit in colliders)
        {
            Rigidbody rb = hit.GetComponent<Rigidbody>();

            // Colliders without a Rigidbody on the same object are skipped.
            if (rb != null)
                rb.AddExplosionForce(power, explosionPos, radius, upwardsModifier);
        }
    }

    //Debugging
    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, 0.25f);
        Gizmos.DrawSphere(transform.position, radius);
    }
}
