/*
 * Maps scene names to indices using a line-per-scene text asset named SceneData under Resources,
 * loading it lazily on the first lookup or count.
 */
using UnityEngine;

public class SceneId : MonoBehaviour
{
	static bool 	isInitialized;
	static string[] scenes = null;

	static void Initialize ()
	{
		isInitialized = true;

		if (!ReadFromFile ())
		{
			Debug.LogError ("New scene link data must be generated");
		}
	}

	static bool ReadFromFile ()
	{
		TextAsset textFile = Resources.Load ("SceneData") as TextAsset;

		if (textFile == null)
		{
			return false;
		}

		string[] inArray = textFile.text.Split ('\n');

		// Drops the last split element; with a trailing newline, "A\nB\n" splits into A, B and an
		// empty entry, leaving two scenes.
		scenes = new string[inArray.Length - 1];    // because the last entry is a whitespace + "\n"

		for (int i = 0; i < inArray.Length - 1; i ++)
		{
			scenes [i] = inArray [i].Replace ("\r", string.Empty);
		}

		return true;
	}

	static public int GetIdForScene (string name)
	{
		if (!isInitialized)
		{
			Initialize ();
		}

		for (int i = 0; i < scenes.Length; i ++)
		{
			if (scenes [i].Equals (name) == true)
			{
				return i;
			}
		}

		// -1 means the name is not listed; the match is exact and case-sensitive.
		return -1;
	}

	static public int GetSceneCount ()
	{
		if (!isInitialized)
		{
			Initialize ();
		}

		return scenes.Length;
	}
}
