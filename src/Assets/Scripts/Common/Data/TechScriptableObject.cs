using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// This is the scriptable object that has all information about a tech,
/// You can create these assets via create/techInfo/new tech.
/// Update via this panel : DataCreator/Techs
/// </summary>
[ExecuteInEditMode]
[CreateAssetMenu(fileName = "NewTech", menuName = "TechInfo/New Tech", order = 1)]
public class TechScriptableObject : ScriptableObject { 
	//What should this tech be named
	public string techName = "Name";

	//What tag should be shown on the summary for this tech
	public string summaryTag = "TestTag";

	//What thumbnail is this attached to
	public Sprite techThumbnail;

	//What kind of techtype is this
	public TechType techType;

	//What level will this unlock at
    
	public int tier = 1;

	//Max level for tech ugprade
	public int maxLevel = 5;

	//Which tech is this locked until
	public TechScriptableObject lockedUntilThisIsUnlocked;

	//The before string to show in the ui, eg + for +5 % but - for -15 % 
	public string preBonusText = "Increase";

	//The after text to show, eg seconds for only upgrades with bonustimers and % for others
	public string postBonusText = "%";

	//is this percentagebased
	public bool percentageBasedBonus = true;
}
