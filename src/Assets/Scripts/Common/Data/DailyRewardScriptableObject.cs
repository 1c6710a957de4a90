using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Scriptable object which holds information about one daily reward
/// This is a container for a DailyRewardContent and is used for rewarding the player for logging in on ur game 
/// </summary>

[CreateAssetMenu(fileName = "newDailyReward", menuName="DailyReward/New DailyReward" ,order = 1)]
public class DailyRewardScriptableObject : ScriptableObject 
{
	//The container for what you should get
	[Header("The daily reward")]
	public DailyRewardContent dailyRewardContent;

	//A way to show the daily reward in the panel of it all
	[Header("Sprite for the panel")]
	public Sprite thumbnail;

	//Which rank is this reward on
	[Header("Which rank is this reward between 1 and 7")]
	public int rank = 1;
}
