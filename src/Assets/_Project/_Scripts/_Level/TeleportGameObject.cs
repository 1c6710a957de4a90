/*
 * Moves any collider entering this trigger to destination's position, and also to its rotation
 * when setRotation is set.
 */
using UnityEngine;

public class TeleportGameObject : MonoBehaviour
{
    public GameObject destination;
    public bool setRotation;

    void OnTriggerEnter(Collider collider)
    {
        collider.transform.position = destination.transform.position;
        if (setRotation) {
            collider.transform.rotation = destination.transform.rotation;
        }
    }
}
