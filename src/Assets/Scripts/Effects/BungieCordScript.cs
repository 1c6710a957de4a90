/*
 * Draws a two-point rope between cordStart and cordEnd every frame, and hides it while the active
 * sniper rifle is scoped.
 */
using UnityEngine;
using tactical.objects.weapons;

public class BungieCordScript : MonoBehaviour
{
    public LineRenderer ropeRenderer;
    public GameObject cordStart;
    public GameObject cordEnd;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void LateUpdate ()
    {
        // LateUpdate runs after movement, so the rope follows the anchors' final positions for the
        // frame.
        ropeRenderer.SetPosition(0, cordStart.transform.position);
        ropeRenderer.SetPosition(1, cordEnd.transform.position);

        if(ActiveSniperRifle.Instance.IsInScope)
        {
            ropeRenderer.gameObject.SetActive(false);
        }
        else
        {
            ropeRenderer.gameObject.SetActive(true);
        }
	}
}
