/*
 * Defines an asset for one daily mission, holding its ID, type, title, description, thumbnail and
 * an integer value. It also defines a serializable reward record with XP, Cash, Dimonds, Energy
 * and TechPoints amounts, which the mission links to.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace DailyMission
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "New DailyMission", menuName = "DailyMission/DailyMission")]
	public class DailyMissionScriptableObject : ScriptableObject 
	{ 
		//Which ID does the mission have
		public int missionID;
		/// <summary>
		///  What kind of mission is it
		/// </summary>
		public DailyMissionTypes missionType;
	
		public string missionTitle = string.Empty;

		public string missionDescription = string.Empty;

		public Sprite thumbnail;
		public int value;

		public DailyReward reward;
	}

	[System.Serializable]
	public class DailyReward
	{ 
		public int XP;
		public int Cash;
		public int Dimonds;
		public int Energy;
		public int TechPoints;
	}
}
