/*
 * Switches a night-vision look on the camera: motion blur, a full-screen material effect, bloom
 * and material swaps on heat-marked objects are turned on or off together. Start disables the
 * three effects. toggleNightvision flips all parts together and plays a sound on activation.
 * Update forces night vision off while the sniper scope fades out or the bullet camera is active.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class EnableDisableNightvision : MonoBehaviour {
	MotionBlur MB;
	GeneralFullscreenEffect GFE;
	BloomOptimized BO;
	/// <summary>
	/// Gathered once in Start, so objects spawned later are not switched.
	/// </summary>
	SwitchMaterialOnObjectWhenScoped[] warmObjects;
	/// <summary>
	/// True means night vision is currently off, so the next toggle turns it on.
	/// </summary>
	bool nightvisionEnabled = true;

	// Use this for initialization
	void Start () {
		MB = GetComponent<MotionBlur>();
		GFE = GetComponent<GeneralFullscreenEffect>();
		BO = GetComponent<BloomOptimized>();
		warmObjects = FindObjectsOfType<SwitchMaterialOnObjectWhenScoped>();
		MB.enabled = false;
		GFE.enabled = false;
		BO.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (tactical.objects.weapons.ActiveSniperRifle.Instance.CurrentRifleState == tactical.objects.weapons.Rifle.RifleState.RIFLESTATE_FADE_OUT_SCOPE || tactical.objects.weapons.ActiveSniperRifle.Instance.InBulletCamera)
		{
			// Only switches when the effects are currently on, so repeated frames in these states
			// do not flip it back.
			if (nightvisionEnabled == false)
				toggleNightvision();
		}
	}

	public void toggleNightvision()
	{
		if (nightvisionEnabled == true)
		{
			MB.enabled = true;
			GFE.enabled = true;
			BO.enabled = true;
			foreach (SwitchMaterialOnObjectWhenScoped swtch in warmObjects)
			{
				// Passes the flag's value from before the flip (true here) to each object.
				swtch.toggleMaterial(nightvisionEnabled);
			}
			tactical.sound.SoundManager.instance.PlaySound("night_vision_activated", 0.125f, 128);
			nightvisionEnabled = false;
		}
		else
		{
			MB.enabled = false;
			GFE.enabled = false;
			BO.enabled = false;
			foreach (SwitchMaterialOnObjectWhenScoped swtch in warmObjects)
			{
				swtch.toggleMaterial(nightvisionEnabled);
			}
			nightvisionEnabled = true;
		}
	}
}
