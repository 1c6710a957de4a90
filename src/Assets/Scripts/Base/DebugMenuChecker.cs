/*
 * Deactivates its own GameObject in Awake, so the object stays hidden from the start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SmartLocalization;
using UnityEngine.Purchasing;
using System.Xml.Serialization;

using tactical.gamemode;
using tactical.gamemode.sniper;

public class DebugMenuChecker : MonoBehaviour
{
	void Awake()
	{
        gameObject.SetActive(false);
	}
}
