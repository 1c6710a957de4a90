/*
 * Builds the level list at start by instantiating one button per level known to Rewards. Each
 * button is parented under this object at unit scale and zero local position and receives that
 * level's name, cash reward and index. The scroll-snap list is reset once all the buttons are in
 * place.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode;
using UnityEngine.SceneManagement;
using tactical.gamemode.sniper;
using tactical.scene;
using System.Xml.Serialization;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;
using ch.sycoforge.Decal;
using UnityEngine.Purchasing.Security;

public class LevelSelectManager : MonoBehaviour {

    [SerializeField]
    private GameObject levelSelectButton;

    [SerializeField]
    private ScrollSnapStation scrollSnapList;
    // Use this for initialization

    void Start()
    {
        // A level count of zero creates no buttons, and the scroll list is still reset.
        for(int i = 0; i < Rewards.GetNumberOfLevels(); i++) 
        {
            GameObject newLevelButton = (GameObject)Instantiate(levelSelectButton, Vector3.zero, Quaternion.identity);
            newLevelButton.transform.SetParent(this.transform);
            newLevelButton.transform.localScale = new Vector3(1, 1, 1);
            newLevelButton.transform.localPosition = Vector3.zero;
            LevelSelectButton levelSelectButtonScript = newLevelButton.GetComponent<LevelSelectButton>();

            LevelInfo levelInfo = Rewards.GetLevelInfo(i);
            levelSelectButtonScript.SetButtonInfo(levelInfo.name, levelInfo.levelReward.cashReward, levelInfo.index);
        }
        // Called once after the loop, when every new button is already a child of this object.
        scrollSnapList.Reset();
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}
