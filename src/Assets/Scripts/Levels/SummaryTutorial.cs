/*
 * Shows a narrator and a list of subtitle objects once CheckOutTutorial is called, then hides the
 * narrator when the SubtitleManager has nothing queued. Start finds and disables the manager, so
 * CheckOutTutorial must run after Start.
 */
using UnityEngine;
using tactical.hud;

public class SummaryTutorial : MonoBehaviour
{
    [SerializeField]
    private GameObject narrator;
    [SerializeField]
    private GameObject[] subtitles;

    private int subtitleIndex = 0;
    private float delayTimer;
    SubtitleManager subtitleManager;
    bool go = false;

    public void CheckOutTutorial()
    {
        narrator.SetActive(true);
        subtitleManager.enabled = true;
        go = true;
    }

    void Start()
    {
        subtitleManager = FindObjectOfType<SubtitleManager>();
        subtitleManager.enabled = false;
    }

    void LateUpdate()
    {
        // After the go flag is set, one subtitle is activated per frame until all are shown; every
        // other frame checks whether the narrator can be hidden.
        if (subtitleIndex != subtitles.Length && go)
        {
            subtitles[subtitleIndex].SetActive(true); // Activera tutorial subtitle på skärmen.
            subtitleIndex++;                                            // Kolla upp nästa subtitle felt.
        } else if (!subtitleManager.HaveSubtitlesWaiting())
        {
            narrator.SetActive(false);
        }
    }
}
