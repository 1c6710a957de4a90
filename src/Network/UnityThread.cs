/*
 * Runs actions queued from any thread during Update on the main thread. executeInUpdate adds them
 * to a locked static list, and the hidden, persistent object made by initUnityThread moves them to
 * its own list and runs them outside the lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityThread : MonoBehaviour
{
	private static UnityThread instance;
	private static readonly List<Action> actionQueue = new List<Action>();
	private readonly List<Action> actionsToRun = new List<Action>();

	public static void initUnityThread(bool visible = false)
	{
		if (instance != null)
		{
			return;
		}
		GameObject obj = new GameObject("MainThreadExecuter");
		obj.hideFlags = visible ? HideFlags.None : HideFlags.HideAndDontSave;
		instance = obj.AddComponent<UnityThread>();
		DontDestroyOnLoad(obj);
	}

	public static void executeInUpdate(Action action)
	{
		if (action == null)
		{
			return;
		}
		lock (actionQueue)
		{
			actionQueue.Add(action);
		}
	}

	void Update()
	{
		lock (actionQueue)
		{
			if (actionQueue.Count == 0)
			{
				return;
			}
			actionsToRun.AddRange(actionQueue);
			actionQueue.Clear();
		}
		// A throwing action is logged and the rest still run, while actions queued meanwhile wait
		// for the next frame.
		for (int i = 0; i < actionsToRun.Count; i++)
		{
			try
			{
				actionsToRun[i].Invoke();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
		}
		actionsToRun.Clear();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
