/*
 * Inspector-set pair: an object and its wave number.
 */
using System;
using UnityEngine;

namespace tactical.gamemode
{
	[Serializable]
	public class WaveActivation
	{
		public GameObject objectToActivate;
		public int activateAtWaveNum;
	}
}
