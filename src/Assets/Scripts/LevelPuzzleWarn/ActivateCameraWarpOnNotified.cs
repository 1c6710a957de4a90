/*
 * Moves a player camera to a warp point when the same object's Observer reports enough triggers,
 * hiding the jump behind a fade. Update polls until triggered latches, then starts the Fader
 * coroutine. Fader locks the sniper scope on non-gunship levels, waits two seconds and fades in
 * with WarpCamera as its callback. WarpCamera snaps the camera, restores scope access and fades
 * out. Start warps at once, without the delay or fade-in, if the count already matches.
 */
using UnityEngine;
using System.Collections;
using tactical.objects.weapons;
using tactical.misc;

public class ActivateCameraWarpOnNotified : MonoBehaviour {

    private Observer observer;
    public bool waitForCount;
    public int ExpectedTriggerCount;
    public GameObject warpLocation;
    public GameObject playerCam;
    public bool isThisAGunshipLevel;
    private bool triggered;


    // Use this for initialization
    void Start()
    {
        if (this.gameObject.GetComponent<Observer>() != null)
        {
            observer = this.gameObject.GetComponent<Observer>();
        }

        // This startup path skips Fader, so the scope is never locked here. WarpCamera still sets
        // CanEnterScope true on non-gunship levels.
        if (waitForCount && observer.triggerCount == ExpectedTriggerCount)
        {
            WarpCamera();
            triggered = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!triggered)
        {
            if (!isThisAGunshipLevel)
            {
                if (waitForCount)
                {
                    // On non-gunship levels the warp also waits until the bullet camera is no
                    // longer active.
                    if (observer.triggerCount == ExpectedTriggerCount && !ActiveSniperRifle.Instance.InBulletCamera)
                    {

                        StartCoroutine("Fader");
                        triggered = true;
                    }
                }
                else if (!waitForCount && observer.triggerCount > 0 && !ActiveSniperRifle.Instance.InBulletCamera)
                {

                    StartCoroutine("Fader");
                    triggered = true;
                }
            }
            else
            {
                if (waitForCount)
                {
                    if (observer.triggerCount == ExpectedTriggerCount)
                    {

                        StartCoroutine("Fader");
                        triggered = true;
                    }
                }
                else if (!waitForCount && observer.triggerCount > 0)
                {

                    StartCoroutine("Fader");
                    triggered = true; ;
                }
            }
        }
    }

    IEnumerator Fader()
    {
        if (!isThisAGunshipLevel)
        {
            ActiveSniperRifle.Instance.CanEnterScope = false;
            ActiveSniperRifle.Instance.StopAim();
        }
        // WarpCamera is handed to FadeIn rather than called here, so the camera moves from inside
        // the fader's event.
        yield return new WaitForSeconds(2.0f);

        FullscreenFader.FadeIn(1f, new FullscreenFader.ImageFadeEvent(WarpCamera));
    }

	public void WarpCamera()
    {
        playerCam.transform.position = warpLocation.transform.position;
        // Gunship levels copy only the position and keep the camera's own rotation. They never
        // change CanEnterScope, because Fader did not lock it for them.
        if (!isThisAGunshipLevel)
        {
            playerCam.transform.rotation = warpLocation.transform.rotation;
            ActiveSniperRifle.Instance.CanEnterScope = true;
        }
        FullscreenFader.FadeOut(1f);
    }
}
