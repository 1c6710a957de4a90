/*
 * Measures wall-clock durations of named events. StartTracking stores the real time since startup
 * under the name, and StopTracking subtracts it, optionally logs the elapsed seconds, and removes
 * the entry so the name can be tracked again. Starting a tracked name or stopping an untracked one
 * logs a message and returns false.
 */
using UnityEngine;
using System.Collections;

namespace tactical.profiling
{
	public class DurationTracker 
	{
		private static Hashtable eventStartTimeTable = new Hashtable();

		public static bool StartTracking( string eventName )
		{
			if(eventStartTimeTable.ContainsKey(eventName)){
				Debug.Log("DurationTracker: Event [" + eventName + "] is already being tracked");
				return false;
			}

			eventStartTimeTable.Add(eventName, Time.realtimeSinceStartup);


			return true;
		}

		public static bool StopTracking( string eventName, bool print )
		{
			if(!eventStartTimeTable.ContainsKey(eventName)){
				Debug.Log("DurationTracker: Event [" + eventName + "] is not being tracked");
				return false;
			}
			
			float trackTime = Time.realtimeSinceStartup - (float)eventStartTimeTable[eventName];
			eventStartTimeTable.Remove(eventName);

			if(print){
				Debug.Log("DurationTracker: Event [" + eventName + "] finished at time: " + trackTime);
			}
			return true;
		}

		public static bool IsTracking( string eventName ){
			return (eventStartTimeTable.ContainsKey(eventName));
		}
	}
}
