/*
 * Drives a missile HUD panel. Callers push state through the public setters, and each setter
 * forwards to one or two serialized display components (blink texts or value readouts) or switches
 * whole group objects on or off. The component keeps no state of its own, and Start and Update are
 * empty, so the display changes only when a setter is called. Every setter except ToggleVisibility
 * returns quietly when its component is unassigned, so a prefab can leave any readout out.
 */
using UnityEngine;

namespace tactical.hud.missile
{
	public class MissileHud :  MonoBehaviour  {

		//--------------------------------------------------------------------------------
		// Enums
		//--------------------------------------------------------------------------------

		public enum HudGroup {
			/// <summary>
			/// All is the default for ToggleVisibility and switches both group objects together.
			/// </summary>
			All,
			Minimal,
			Extra
		};

		//--------------------------------------------------------------------------------
		// Exposed Attributes
		//--------------------------------------------------------------------------------

		[SerializeField]
		private GameObject minimalHudGroup;

		/// <summary>
		/// Switched by the Extra and All groups of ToggleVisibility.
		/// </summary>
		[SerializeField]
		private GameObject extraHudGroup;
		
		[SerializeField]
		private HudComponentBlinkText weaponStatus;

		[SerializeField]
		private HudComponentRoundedValue distanceTargetText;

		[SerializeField]
		private HudComponentRoundedValue altitudeText;

		/// <summary>
		/// warningText and warningMessage are switched together by SetWarning; only warningMessage
		/// receives the message string.
		/// </summary>
		[SerializeField]
		private HudComponentBlinkText warningText;
		
		[SerializeField]
		private HudComponentBlinkText warningMessage;

		/// <summary>
		/// Driven by SetTargetLocked, which chooses between its normal and static activation calls.
		/// </summary>
		[SerializeField]
		private HudComponentBlinkText targetLockText;

		//--------------------------------------------------------------------------------
		// MonoBehaviour Methods
		//--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		// Called on a valid frame before the first frame update
		//--------------------------------------------------------------------------------
		void Start () {
		}

		//--------------------------------------------------------------------------------
		// Called once per frame
		//--------------------------------------------------------------------------------
		void Update () {
		}
		    
        //--------------------------------------------------------------------------------
        // Public Methods
        //--------------------------------------------------------------------------------

		//--------------------------------------------------------------------------------
		// Description : Wrapper for what to show or hide in the GUI
		//--------------------------------------------------------------------------------
		public void ToggleVisibility(bool visible, HudGroup group = HudGroup.All) {
			// The group decides which objects change, and both group objects must be assigned
			// because nothing checks them for null here. For example, ToggleVisibility(false) with
			// the default All hides the minimal and extra groups together.
			if (group == HudGroup.Minimal) {
				minimalHudGroup.SetActive(visible);
			}
			else if (group == HudGroup.Extra) {
				extraHudGroup.SetActive(visible);
			}
			else if (group == HudGroup.All) {
				minimalHudGroup.SetActive(visible);
				extraHudGroup.SetActive(visible);
			}
		}

		//--------------------------------------------------------------------------------
		// Description : Makes the targetLock indicator blink 
		//--------------------------------------------------------------------------------
		public void SetTargetLocked(bool status, bool forced = false) {
			if (targetLockText == null) {
				return;
			}

			// The two flags select exactly one of four calls. Unforced calls use Activate or
			// Deactivate, and forced calls use the static variants; for example, (true, true)
			// reaches only ForceActiveteStatic.
			if (status == true && forced == false) {
				targetLockText.Activate();
			}
			else if (status == false && forced == false) {
				targetLockText.Deactivate();
			}

			if (status == true && forced == true) {
				targetLockText.ForceActiveteStatic();
			}
			else if (status == false && forced == true) {
				targetLockText.ForceDeactivateStatic();
			}
		}

		//--------------------------------------------------------------------------------
		// Description : Indicates if the missile is armed or not
		//--------------------------------------------------------------------------------
		public void SetWeaponArmed(bool status) {
			if (weaponStatus == null) {
				return;
			}

			if (status == true) {
				weaponStatus.Activate();
			}
			else {
				weaponStatus.Deactivate();
			}
		}

		//--------------------------------------------------------------------------------
		// Description : Make the warning show or not
		//--------------------------------------------------------------------------------
		public void SetWarning(bool status, string warningMsg="") {
			// Both warning components must be assigned; if either is missing, neither one changes.
			if (warningMessage == null || warningText == null) {
				return;
			}

			if (status == true) {
				// The text is replaced only while IsActive reports false. So if the message
				// reports active after Activate, a later call with a different string leaves the
				// earlier text in place until SetWarning(false) has run.
				if (warningMessage.IsActive == false ) {
					warningMessage.ActiveText = warningMsg;
				}
				warningMessage.Activate();
				warningText.Activate();
			}
			else {
				warningText.Deactivate();
				warningMessage.Deactivate();
			}
		}

		//--------------------------------------------------------------------------------
		// Description : Set the distance from the selected target's position
		//--------------------------------------------------------------------------------
		public void SetTargetDistance(float distance) {
			if (distanceTargetText == null) {
				return;
			}

			// No conversion or clamping happens here; the float goes straight to the readout.
			distanceTargetText.Value = distance;
		}

		//--------------------------------------------------------------------------------
		// Description : Set the altitude in relation to global floor
		//--------------------------------------------------------------------------------
		public void SetAltitude(float altitude) {
			if (altitudeText == null) {
				return;
			}

			// As with distance, the value is passed through unchanged.
			altitudeText.Value = altitude;
		}
	};

}
