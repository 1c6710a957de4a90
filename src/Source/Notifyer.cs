/*
 * Sends events to listed observers: each entry pairs an Observer with an event type. Enabling the
 * object notifies the entries of type NOTIFIER_ENABLED, and disabling notifies those of type
 * NOTIFIER_DEACTIVATED. Used as a trigger, it disables its own object when entered, optionally
 * only by the named layer, and that in turn fires the deactivation notifications.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ObserverInfo

{
    public Observer observer;
    public NotifierEvents eventType;
}

public class Notifier : MonoBehaviour
{
    [SerializeField]
    private List<ObserverInfo> observers;

    [HideInInspector]
    public bool useAsTrigger;

    [HideInInspector]
    public bool listenToLayer;

    [HideInInspector]
    public string layerToListenFor = "Layer to activate with";

    // Use this for initialization
    private void OnEnable()
    {
        for (int i = 0; i < observers.Count; ++i)
        {
            if (observers[i].eventType == NotifierEvents.NOTIFIER_ENABLED)
            {
                observers[i].observer.Notify(observers[i].eventType);
            }
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < observers.Count; ++i)
        {
            if (observers[i].eventType == NotifierEvents.NOTIFIER_DEACTIVATED)
            {
                observers[i].observer.Notify(observers[i].eventType);
            }
        }
    }

    private void OnTriggerEnter(Collider coll)
    {
        if (useAsTrigger)
        {
            if (listenToLayer)
            {
                // The layer name is looked up on every entry; an unknown name gives -1, which
                // matches no object's layer.
                if (coll.gameObject.layer == LayerMask.NameToLayer(layerToListenFor))
                {
                    Debug.Log("Works");
                    gameObject.SetActive(false);
                }

            }
            else
            {
                Debug.Log("Works");
                gameObject.SetActive(false);
            }
        }
    }
}
