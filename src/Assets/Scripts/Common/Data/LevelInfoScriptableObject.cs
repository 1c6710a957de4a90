using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using tactical.scene;

/// <summary>
/// Levels are loaded by sceneName. Renaming a scene means updating that string here. Unlocking
/// depends on the level assets listed in lockedUntilTheseAreCleared.
/// </summary>
[ExecuteInEditMode]
[CreateAssetMenu(fileName = "NewLevel", menuName = "LevelInfo/New Level", order = 1)]
public class LevelInfoScriptableObject : ScriptableObject 
{ 
	//How should the level be named ingame?
	public string levelName = "level name";
	//What kind of level is this
	public SceneCommon.SceneType missionType = SceneCommon.SceneType.SCENE_SNIPER;
	//Which number from the level should we start on?
	public int startAt 	= 0;
	//Which number the level should end at ( End level )
	public int endAt = 3;
	/// <summary>
	/// Used as it stands; see the code that generates level names.
	/// </summary>
	public bool skipAutoNaming = false;
	//Reference to asset to load (depreceated)
	public UnityEngine.Object sceneToLoad = null;
	//The actual scene to load by name.
	public string sceneName;
    //The rewards that you recieve once the level is completed.
	public LevelReward levelReward;
    //this links to the texture in the BriefingRoomSelectorPanel
	public Sprite missionThumbnail;
    //The story(text) shown when you enter the briefing room
	public string briefingTag ="brief tag";
    //Override the automatically generated level briefing tag, that's eg used of commom levels you might have in between same levels + some custom ones
	public bool overrideBriefingTag;
    //The story (text) shown when the mission is completed
	public string afterMissionStoryTag;
	//The list of all levels that needs to be cleared before this level is unlocked
	public List<LevelInfoScriptableObject> lockedUntilTheseAreCleared;
	//Is this a nightlevel or no
	public bool nightLevel;
	//Is this a minigun level ( shooting at helicopter )
	public bool minigunLevel;

	/// <summary>
	/// Left empty. Anything added here runs every time the asset loads, in the editor as well.
	/// </summary>
	void OnEnable()
	{
	}
}
