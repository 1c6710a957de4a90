/*
 * Locks the soft boost bar for this tutorial: Start makes all six boost buttons referenced by
 * SoftBoostButtonControl non-interactable and adds no listeners, so no boost can be triggered
 * here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using tactical.camera;
using tactical.objects.weapons;
using tactical.softboost;
using tactical.gamemode.sniper;
using UnityEngine.UI;

public class TutorialSlideManagerRank : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector; Start dereferences it and its button objects with no null
    /// check.
    /// </summary>
    [SerializeField] SoftBoostButtonControl softBoostButtonControl;
    // Use this for initialization
    void Start()
    {
        softBoostButtonControl.AddMarkersButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.AirStrikeButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.DamageBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.FollowTargetBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.WolfPackBoostButtonObject.GetComponent<Button>().interactable = false;
        softBoostButtonControl.PiercingBulletBoostButtonObject.GetComponent<Button>().interactable = false;
    }
}
