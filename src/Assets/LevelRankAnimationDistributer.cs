/*
 * Plays the end-of-level rank sequence. Init unpacks three packed counts; after a delay, rank
 * icons are spawned one by one into a container and followed by a full-rank effect, or a defeat
 * object appears when no ranks were earned. The rank text objects are revealed separately by
 * activateRankText calls. In wave levels the texts are hidden on Awake and activateRankText does
 * nothing. Waits use unscaled real time, so the sequence runs even while the time scale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SniperGamePlayer = tactical.gamemode.sniper.SniperGamePlayer;

public class LevelRankAnimationDistributer : MonoBehaviour {

    public Transform rankSpawnAnhor;
    public GameObject rankObject;
    public GameObject defeatObject;
    public GameObject fullRankEffect;
    public GameObject rankContainer;
    public float rankOffset;
    public float untilFirst;
    public float timePadding;
    /// <summary>
    /// Counts icons spawned so far and is compared with NumOfRanks.
    /// </summary>
    private int currentSpawn;
    private float currentOffset;
    private float calculatedOffset;

    public GameObject rank1;
    public GameObject rank2;
    public GameObject rank3;


    public void Init(int totalRank, int thisRank)
    {
        // Bits 16–23, 8–15 and 0–7 hold three counts; for example 0x010101 gives 1, 1 and 1, for 3
        // ranks.
        int totLevelComplete = (totalRank >> 16) & 0xFF;
        int totHidden = (totalRank >> 8) & 0xFF;
        int totSecret = totalRank & 0xFF;

        NumOfRanks = totLevelComplete + totHidden + totSecret;

        levelComplete = totLevelComplete;
        hiddenObjectiveComplete = totHidden;
        allSecretsFound = totSecret;

        //RESET RANK TEXTS
        rank1.SetActive(false);
        rank2.SetActive(false);
        rank3.SetActive(false);

        calculatedOffset = rankOffset;
        // Icons are stacked upward from one offset below the container origin; with rankOffset 50
        // they land at -50, 0 and 50.
        currentOffset = calculatedOffset * -1;
        StartCoroutine("FirstStart");
    }

    private void Awake()
    {
        if (SniperGamePlayer.IsInWaveLevel)
        {
            rank1.SetActive(false);
            rank2.SetActive(false);
            rank3.SetActive(false);
        }
    }

    IEnumerator FirstStart()
    {
        yield return new WaitForSecondsRealtime(untilFirst);
        StartCoroutine("RankMachine");
    }

    IEnumerator RankMachine()
    {
        // Each pass spawns one icon and, after timePadding, restarts itself until currentSpawn
        // reaches NumOfRanks.
        if(NumOfRanks != 0)
        {
            GameObject go = Instantiate(rankObject);
            go.transform.SetParent(rankContainer.transform, false);
            go.transform.localPosition = new Vector3(0, currentOffset, 0);
            currentOffset += calculatedOffset;
            currentSpawn++;
            yield return new WaitForSecondsRealtime(timePadding);
            if(currentSpawn < NumOfRanks)
            {
                StartCoroutine("RankMachine");
            }
            else
            {
                yield return new WaitForSecondsRealtime(0.25f);
                GameObject derp = Instantiate(fullRankEffect);
                derp.transform.position = rankSpawnAnhor.position;
            }
        }
        else
        {
            // Placed at the anchor's world position rather than at a stacked local offset.
            GameObject go = Instantiate(defeatObject);
            go.transform.SetParent(rankContainer.transform);
            go.transform.position = rankSpawnAnhor.transform.position;
        }

    }

    public void activateRankText()
    {
        if (!SniperGamePlayer.IsInWaveLevel)
        {
            // Each call advances one step; rank2 shows on the second call only when the hidden
            // objective count is 1.
            rankCounter++;
            if (rankCounter == 1)
            {
                rank1.SetActive(true);
            }
            else if (rankCounter == 2 && hiddenObjectiveComplete == 1)
            {
                rank2.SetActive(true);
            }
            else if (rankCounter == 3 || (!rank2.activeSelf && allSecretsFound == 1))
            {
                // Also reached when rank2 stayed hidden and secrets equal 1; with hidden 0 and
                // secrets 1, the second call shows rank3.
                rank3.SetActive(true);
            }
        }
    }

    public int rankCounter;
    public int levelComplete;
    public int hiddenObjectiveComplete;
    public int allSecretsFound;
    /// <summary>
    /// Replaced by the unpacked sum in Init.
    /// </summary>
    private int NumOfRanks = 3;


}
