/*
 * Plays a clip once through the shared SoundManager when a collider enters this trigger, either
 * placed in 3D with a max distance or as a flat sound. It then disables itself and its GameObject
 * so it cannot fire again. An empty activatingObjects list lets any collider set it off; otherwise
 * only the listed objects do.
 */
using tactical.sound;
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class AudioTrigger : MonoBehaviour
{
    [SerializeField]
    private AudioClip audio;

    [SerializeField]
    private bool soundIs3d = false;

    [SerializeField]
    List<GameObject> activatingObjects;

    [SerializeField]
    private float volume = 1f;

    [SerializeField]
    private float maxDistance = 100f;
 
    void Start ()
    {
    }

    void Update ()
    {
    }

    private void OnTriggerEnter(Collider col)
    {
        // Matching compares the entering collider's own GameObject, so a child collider of a
        // listed object does not count.
        if (activatingObjects.Count > 0)
        {
            for (int i = 0; i < activatingObjects.Count; i++)
            {
                if (activatingObjects[i] == col.gameObject)
                {
                    if (soundIs3d)
                    {
                        SoundManager.instance.PlaySound(audio, volume, this.transform.position, 
                            maxDistance, 128);
                        this.enabled = false;
                        this.gameObject.SetActive(false);
                    }
                    else
                    {
                        SoundManager.instance.PlaySound(audio, volume, 128);
                        this.enabled = false;
                        this.gameObject.SetActive(false);
                    }
                }
            }

        }
        else
        {
            if (soundIs3d)
            {
                SoundManager.instance.PlaySound(audio, volume, this.transform.position ,maxDistance, 128);
                this.enabled = false;
                this.gameObject.SetActive(false);
            }
            else
            {
                SoundManager.instance.PlaySound(audio, volume, 128);
                this.enabled = false;
                this.gameObject.SetActive(false);
            }
        }
    }
}
