/*
 * Spawns supply drops, but only in wave levels: Start turns the component off elsewhere and caches
 * the gunship's start position, its audio and the wave controller. Each ActivateSupplyDrop call
 * picks a random drop point other than the last one and puts a flare effect there and a parachute
 * 80 units above it. It links the parachute's SupplyDrop to the flare's SupplyPoint and its
 * ResourceGiver to the wave controller, then resets the gunship, shows it and replays its sound.
 */
using System;
using tactical.gamemode.sniper;
using tactical.menu;
using tactical.misc;
using UnityEngine;

namespace tactical.gamemode
{
	public class SupplyDropManager : MonoBehaviour
	{
		private void Start()
		{
            if (!GameHelpers.IsWaveLevel) {
                enabled = false;
                return;
            }

            if (gunship != null)
			{
				gunshipStartPosition = gunship.transform.position;
				gunshipSound = gunship.GetComponent<AudioSource>();
				// The gunship stays hidden until the first drop, and each drop restarts it from
				// the cached position.
				gunship.SetActive(false);
			}
			waveController = FindObjectOfType<EnemyWaveController>();
			tutorial = GetComponent<WarEffortTutorial>();
		}

		private void Update()
		{
		}

		public void ActivateSupplyDrop()
		{
			// With no drop points set, nothing spawns and the gunship stays hidden.
			if (dropPoints == null || dropPoints.Length == 0)
			{
				return;
			}
			Transform transform = dropPoints[UnityEngine.Random.Range(0, dropPoints.Length)];
			// Rolls again until the point differs from the previous drop; the length check stops
			// an endless loop when only one point exists.
			while (previousDropPoint == transform && dropPoints.Length > 1)
			{
				transform = dropPoints[UnityEngine.Random.Range(0, dropPoints.Length)];
			}
			previousDropPoint = transform;
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Effects/SupplyDropFlareParticle"), transform.position, Quaternion.identity) as GameObject;
			if (tutorial != null && tutorial.enabled)
			{
				tutorial.SupplyDrop = gameObject;
			}
			GameObject gameObject2 = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Parachute"), transform.position + Vector3.up * 80f, Quaternion.identity) as GameObject;
			gameObject2.GetComponent<SupplyDrop>().dropPoint = gameObject.GetComponent<SupplyPoint>();
			gameObject2.GetComponentInChildren<ResourceGiver>().waveController = waveController;
			if (gunship != null)
			{
				gunship.transform.position = gunshipStartPosition;
				gunship.SetActive(true);
				gunshipSound.Play();
			}
		}

		[SerializeField]
		private Transform[] dropPoints;

		[SerializeField]
		private GameObject gunship;

		private Transform previousDropPoint;

		private Vector3 gunshipStartPosition = default(Vector3);

		private AudioSource gunshipSound;

		private EnemyWaveController waveController;

		private WarEffortTutorial tutorial;
	}
}
