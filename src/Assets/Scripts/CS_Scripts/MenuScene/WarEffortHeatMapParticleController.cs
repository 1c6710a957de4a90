/*
 * Builds six copies of a template particle system, each emitting from one continent mesh, and
 * plays them only while the map's canvas group is fully opaque. The continent whose index matches
 * currentUnderdog gets the high emission rate and particle cap, and the rest get the low ones. The
 * static Instance, set in Start, is how WarEffortButton reads currentUnderdog.
 */
using UnityEngine;
using System.Collections.Generic;

namespace tactical.menu{
	public class WarEffortHeatMapParticleController : MonoBehaviour {

		private static WarEffortHeatMapParticleController instance;
		public static WarEffortHeatMapParticleController Instance { get { return instance; } }

		public ParticleSystem particleSystem;
		public CurrentUnderdog currentUnderdog;
		
		public List<ParticleSystem> listOfContinents;
		public List<MeshRenderer> continentMeshes;

		public float lowEncounterEmissionRate;
		public float highEncounterEmissionRate = 2.0f;

		public int maxPartsCountHigh = 15;
		public int maxPartsCountLow = 5;

		public CanvasGroup canvasGroup;

		private bool triggeredStart = false;

		private bool triggerdStop = false;


		// Use this for initialization
		void Start () {
			instance = this;
			Setup ();
		}
		
		// Update is called once per frame
		void Update () {

			// The two flags make each transition fire once. Emission starts on the frame alpha
			// becomes exactly 1 and stops on the first frame it is anything else, instead of
			// restarting every frame.
			if (canvasGroup.alpha == 1.0f && !triggeredStart) {
				StartEmission ();
				triggerdStop = false;

				triggeredStart = true;
			} else if (canvasGroup.alpha != 1.0f && !triggerdStop) {
				StopEmission ();

				triggeredStart = false;

				triggerdStop = true;
			}
		
		}

		public void StartEmission()
		{

			for (int i = 0; i < listOfContinents.Count; i++) {

				listOfContinents [i].gameObject.SetActive (true);

				listOfContinents [i].Play ();
				ParticleSystem.EmissionModule em = listOfContinents [i].emission;
				ParticleSystem.MainModule main = listOfContinents [i].main;

				// Casting currentUnderdog to int ties the enum's order to the list order, which
				// Setup pairs index by index with continentMeshes.
				if (i == (int)currentUnderdog) {
					em.rateOverTime = highEncounterEmissionRate;
					main.maxParticles = maxPartsCountHigh;
				} else {
					em.rateOverTime = lowEncounterEmissionRate;
					main.maxParticles = maxPartsCountLow;
				}
			}
		}

		public void StopEmission()
		{
		
			for (int i = 0; i < listOfContinents.Count; i++) {
				listOfContinents [i].Stop ();
				listOfContinents [i].gameObject.SetActive (false);
			}
		}

		public void Setup()
		{
			//6 particle systems, one for each continent
			for (int i = 0; i < 6; i++) {
				listOfContinents.Add ((ParticleSystem)Instantiate (particleSystem));
			}

			//Set all particle systems to be a child of this object, also take mesh reference for each continent
			for (int i = 0; i < listOfContinents.Count; i++) {
				listOfContinents [i].transform.SetParent (this.transform);
				ParticleSystem.ShapeModule shape = listOfContinents [i].shape;
				shape.meshRenderer = continentMeshes [i];
			}
		}
	}
}
