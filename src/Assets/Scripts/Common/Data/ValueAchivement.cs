/*
 * Defines achievement data assets. One part is display data with an image, a name, a description
 * and their language IDs. A base asset carries a numeric ID and a string ID, and a value
 * achievement adds a kind and an integer value.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
public class AchivemenDispayData
{

	public Sprite AchivementImage;
	public string AchivementName = string.Empty;
	
	public string AchivementNameLanguageID = string.Empty;
	
	public string AchivementDescription = string.Empty;
	
	public string AchivementDescriptionLanguageID = string.Empty;
	
}

[Serializable]
public class BaseAchivement : ScriptableObject
{

	public AchivemenDispayData DispayData;

	/// <summary>
	/// The initializer calls GetUniqueID, so the ID is built from the clock when the object is
	/// constructed.
	/// </summary>
	public int ID = GetUniqueID();

	public string realID = string.Empty;

	public static int GetUniqueID()
	{
		
		string[] name = DateTime.Now.TimeOfDay.ToString().Split(':');
		
		string fullName = string.Empty;
		
		for(int i = 0; i < name.Length; i++)
		{
			
			fullName += name[i];
			
		}
		
		// Example: a time of 14:03:27.5 joins to "140327.5", and this keeps "140327".
		fullName = fullName.Remove(6, fullName.Length - 6);
		
		fullName += DateTime.Now.Date.ToString(System.Globalization.CultureInfo.InvariantCulture);
		
		fullName = fullName.Replace("/",string.Empty);
		
		// Keeps the six time digits plus the month's two digits and the first day digit from the
		// invariant month/day/year text with its slashes removed.
		fullName = fullName.Remove(9, fullName.Length - 9);
		
		return int.Parse(fullName);
		
	}
}

[Serializable]
[CreateAssetMenu(fileName = "New ValueAchivement", menuName = "Achivement/ValueAchivement")]
public class ValueAchivement : BaseAchivement
{ 
	public eAchivementType Type;

	public int value;
}
