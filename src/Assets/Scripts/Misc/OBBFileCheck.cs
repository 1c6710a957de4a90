/*
 * Checks once at startup whether a known resource can be loaded. If it can't, the coroutine waits
 * over frames until MessageManager is initialized, then shows an error toast. Running it as a
 * coroutine from Awake lets the wait span frames without blocking.
 */
using System.Collections;
using tactical.misc.message;
using UnityEngine;


public class OBBFileCheck : MonoBehaviour
{
	public  static bool ObbFileValid ()
	{
		Object hasPart = Resources.Load ("Effects/DailyUnlockParticle");
		bool fileOk = hasPart != null;
		return fileOk;
	}

	void Awake ()
	{
		StartCoroutine (OBBCheckCoroutine ());
	}


	private IEnumerator OBBCheckCoroutine ()
	{
		if (OBBFileCheck.ObbFileValid ()) {
			yield return 0;
			yield break;
		}

		while (MessageManager.IsInitialized == false) {
			yield return 0;
		}

		string localizedHeaderText = "FILE ERROR";
		string localizedMessageText = "MISSING GAME RESOURCES, MAKE SURE THE GAME WAS DOWNLOADED FROM GOOGLE PLAY STORE";
		string localizedExitText = "APPLICATION WILL EXIT";

		MessageManager.CreateErrorToast (localizedHeaderText, localizedMessageText, localizedExitText, 8.0f, true);
	}
}
