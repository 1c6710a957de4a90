/*
 * Caps the observer's trigger count at three and, during the summary of a won sniper or gunship
 * game, writes that count as the keys collected. The write repeats on every frame the summary
 * lasts, so the stored value follows the observer's count for as long as this component updates.
 */
using tactical.gamemode.sniper;
using UnityEngine;

public class GainKeyOnNotified : MonoBehaviour
{
    private Observer observer;

    // Use this for initialization
    private void Start()
    {
        observer = GetComponent<Observer>();
        if (observer == null)
            Debug.LogError("missing observer");
    }

    private void OnDestroy()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (observer.triggerCount > 3)
        {
            Debug.Log("You have to many Notifiers that want to give you keys, remove " + (observer.triggerCount - 3) +" Notifiers for it to be correct");
            // Keeps the reported keys at no more than three; e.g. five notifications report three.
            observer.triggerCount =  3;
        }
        
        if (SniperGameMode.IsInSummary)
        {
            
            SniperGameMode.SniperGameState state = SniperGameMode.GameState;
            bool wonLevel = false;
            if (SniperGameMode.Instance)
            {
                wonLevel = (state == SniperGameMode.SniperGameState.SNIPERGAME_SUCCESS);
            }
            if (wonLevel)
                SniperGamePlayer.KeysCollected = observer.triggerCount;
        }
        else if(GunshipGameMode.IsInSummary)
        {
            if (GunshipGameMode.Instance != null)
                if (GunshipGameMode.GameState == tactical.gamemode.sniper.GunshipGameMode.GunshipGameState.GUNSHIPGAME_SUCCESS)
                    SniperGamePlayer.KeysCollected = observer.triggerCount;
        }
    }
}
