/*
 * Appends one CSV row per failure component in the loaded scene to objectivetags.csv, with a
 * non-empty description. Each row is keyed the way BaseObjectiveFailure builds its localization
 * id, followed by the description at the time Start runs. The file is opened in append mode, then
 * written and closed within Start.
 */
using tactical.objectivesystem.failure;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class SaveObjectiveTags : MonoBehaviour
{

	StreamWriter file;

	// Use this for initialization
	void Start ()
	{
		
		BaseObjectiveFailure[] objectiveFailureList = FindObjectsOfType<BaseObjectiveFailure>();
		Debug.Log("OnLevelWasLoaded "+SceneManager.GetActiveScene().name);
		// Append mode keeps rows from earlier runs and scenes in the same file.
		file = new StreamWriter("objectivetags.csv", true);

		for(int i=0;i<objectiveFailureList.Length;i++)
		{
			if(objectiveFailureList[i].FailureDescription != null && objectiveFailureList[i].FailureDescription.Length > 0)
			{
				string row = SceneManager.GetActiveScene().name.Substring(0,4);
				row += objectiveFailureList[i].gameObject.name+"_"+objectiveFailureList[i].GetType()+","+objectiveFailureList[i].FailureDescription;
			
				file.WriteLine(row);
			}
		}

		file.Close();
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnApplicationQuit()
	{
		file.Close();
	}
}
