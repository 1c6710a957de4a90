using UnityEngine;
using tactical.gamemode;

public class AchivementPollingStation : MonoBehaviour {

	public static AchivementPollingStation instance = new AchivementPollingStation();
	/// <summary>
	/// Both branches of the tutorial checks below set this true, so the counter increment always
	/// runs.
	/// </summary>
	private static bool IsDoneWithTutorial = false;

	void Awake()
	{
		if(GamePlayerStats.SeenChestTutorial > 0)
		{
			IsDoneWithTutorial = true;
		}
		else
		{
			IsDoneWithTutorial = true;
		}
	}

	// Use this function to increase achivements by one to be used in the assignment array
	public void IncreaseAchivemenCounter(eAchivementType achivementType)
	{
		if(GamePlayerStats.SeenChestTutorial > 0)
		{
			IsDoneWithTutorial = true;
		}
		else
		{
			IsDoneWithTutorial = true;
		}


		if(IsDoneWithTutorial == true)
		{
			// Counters are indexed by the enum's integer value, so AchivementValueList needs one
			// entry per eAchivementType value.
			GamePlayerStats.AchivementValueList[(int)achivementType] = GamePlayerStats.AchivementValueList[(int)achivementType] + 1;

			// Check if we have a achivment
			AchivementManager.instance.UpdateAchivement(GamePlayerStats.AchivementValueList[(int)achivementType], achivementType);
		}
	}

	public void Start()
	{
		// Calls made before this Start reach the instance created by the field initializer.
		instance = this;
	}

	// Use this to activate all stored achivements
	public void ActivateAchivments()
	{
		IsDoneWithTutorial = true;
	}
}
