/*
 * Plays a one-off unlock or upgrade flash on a weapon model. It clones weaponContainer and gives
 * every renderer in the clone the effect material. Over effectDuration seconds it then scales the
 * clone between its own size and scaleMultiplier times that size while fading the material's
 * _TintColor alpha from 1 to 0. PlayUnlockEffect and PlayUpgradeEffect rebuild the clone and start
 * the matching coroutine, and IsOccupied reads true while one runs. The material assets are edited
 * directly, and their alpha is set back to 1 when the effect ends.
 */
using UnityEngine;
using System.Collections;

namespace tactical.menu{
	public class WeaponEffectHandler : MonoBehaviour {

		[SerializeField] private Material levelingMaterial;

		[SerializeField] private Material unlockMaterial;

		[SerializeField] private GameObject weaponContainer;

		[SerializeField] private float effectDuration = 2;

		[SerializeField] private float scaleMultiplier = 2;

		[SerializeField] private bool scaleUp = true;

		private MeshRenderer[] weaponRenderers;

		private GameObject weaponCopy;

		private float currentTimer;

		private bool isOccupied;

		public bool IsOccupied{get{return isOccupied;}}

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		public void ReInitiateWeaponEffectHandler (bool isUnlockEffect)
		{
			// Destroys any clone left from an earlier call, so each handler keeps only one clone.
			if (weaponCopy != null)
				Destroy (weaponCopy);

			weaponCopy = (GameObject)Instantiate (weaponContainer);
			// Both coroutines count this field up, so it must be zeroed before each effect starts.
			currentTimer = 0;

			if (!weaponCopy)
				Debug.Log ("Failed to initiate weaponCopy");

			//Copy trasform values to new initialized weaponContainer
			weaponCopy.transform.position = weaponContainer.transform.position;
			weaponCopy.transform.rotation = weaponContainer.transform.rotation;
			// The world position and rotation are copied first, then the parent, then the local
			// scale, so the clone lines up with the original under the same parent.
			weaponCopy.transform.parent = weaponContainer.transform.parent;
			weaponCopy.transform.localScale = weaponContainer.transform.localScale;



			weaponRenderers = weaponCopy.GetComponentsInChildren<MeshRenderer> ();

			for (int i = 0; i < weaponRenderers.Length; i++) {
				// Renderer.materials hands back an array. Every slot in it is replaced with the
				// single effect material, and the array is assigned back, because editing the
				// returned array alone does not change the renderer.
				Material[] mats = weaponRenderers [i].materials;

				for (int j = 0; j < mats.Length; ++j) {
					if (isUnlockEffect) {
						mats [j] = unlockMaterial;
					} else {
						mats [j] = levelingMaterial;
					}
				}

				weaponRenderers [i].materials = mats;
			}

			// Stays hidden until one of the coroutines shows it.
			weaponCopy.SetActive (false);

		}

		public void PlayUnlockEffect()
		{
			ReInitiateWeaponEffectHandler (true);
			StartCoroutine (Unlock ());
		}

		public void PlayUpgradeEffect()
		{
			ReInitiateWeaponEffectHandler (false);
			StartCoroutine (Upgrade ());
		}

		IEnumerator Unlock()
		{			
			const string kTintColor = "_TintColor";

			isOccupied = true;

			weaponCopy.SetActive (true);

			Vector3 startScale = weaponCopy.transform.localScale;
			// With a clone scale of 1 and a multiplier of 2, endScale is 2.
			Vector3 endScale = startScale * scaleMultiplier;

			Color color = unlockMaterial.GetColor("_TintColor");
			// Forces full opacity, whatever alpha the material asset currently stores.
			color.a = 1f;
			float startAlpha = color.a;

			// If the weapon doesn't scale up, the material won't appear
			// So we make the weapon copy at the desired scale from the start
			if (!scaleUp) {
				weaponCopy.transform.localScale = endScale;
			}

			while(currentTimer < effectDuration)
			{
				currentTimer += Time.deltaTime;

				if (scaleUp) {
					// With effectDuration 2, after 1 s the scale is halfway (1.5 for a start of 1
					// and a multiplier of 2), and alpha is 0.5 at the same point.
					weaponCopy.transform.localScale = Vector3.Lerp (startScale,endScale,currentTimer/effectDuration);
				} else {
					weaponCopy.transform.localScale = Vector3.Lerp (endScale,startScale,currentTimer/effectDuration);
				}


				float alpha = Mathf.Lerp (startAlpha, 0f, currentTimer / effectDuration);

				unlockMaterial.SetColor (kTintColor, new Color (color.r, color.g, color.b, alpha));
				yield return null;
			}


			// Writes the clone's starting scale onto the original container before the clone is
			// destroyed.
			weaponContainer.transform.localScale = startScale;
			isOccupied = false;
			Destroy (weaponCopy);

			// Puts alpha back to 1 on the shared material asset, so the next effect starts
			// visible.
			unlockMaterial.SetColor (kTintColor, new Color (color.r, color.g, color.b, startAlpha));

		}

		IEnumerator Upgrade()
		{			
			const string kTintColor = "_TintColor";

			// Runs the same sequence as Unlock, but on levelingMaterial.
			isOccupied = true;

			weaponCopy.SetActive (true);

			Vector3 startScale = weaponCopy.transform.localScale;
			Vector3 endScale = startScale * scaleMultiplier;

			Color color = levelingMaterial.GetColor (kTintColor);
			color.a = 1f;
			float startAlpha = color.a;

			// If the weapon doesn't scale up, the material won't appear
			// So we make the weapon copy at the desired scale from the start
			if (!scaleUp) {
				weaponCopy.transform.localScale = endScale;
			}

			while(currentTimer < effectDuration)
			{
				currentTimer += Time.deltaTime;

				if (scaleUp) {
					weaponCopy.transform.localScale = Vector3.Lerp (startScale,endScale,currentTimer/effectDuration);
				} else {
					weaponCopy.transform.localScale = Vector3.Lerp (endScale,startScale,currentTimer/effectDuration);
				}


				float alpha = Mathf.Lerp (startAlpha, 0f, currentTimer / effectDuration);

				levelingMaterial.SetColor (kTintColor, new Color (color.r, color.g, color.b, alpha));
				yield return null;
			}

			weaponContainer.transform.localScale = startScale;
			isOccupied = false;
			Destroy (weaponCopy);

			levelingMaterial.SetColor (kTintColor, new Color (color.r, color.g, color.b, startAlpha));

		}
	}
}
