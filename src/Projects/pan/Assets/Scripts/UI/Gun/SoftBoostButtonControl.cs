/*
 * Keeps the boost buttons' look in step with the boosts under the SoftBoostActivation object.
 * Awake caches each assigned button's Image and Button and hides its Activated child. For air
 * strike and wolfpack it also makes the Cancel child image transparent. Each frame, Update tints a
 * button full white when its boost can activate and quarter-alpha white when it cannot.
 * SoftBoostActivation calls the Toggle methods to show a running boost. For air strike and
 * wolfpack the button's normal colour is swapped for the Cancel overlay.
 * DeactivateActiveSoftBoosts ends those two boosts after the store panel opens.
 */
using UnityEngine;
using UnityEngine.UI;
using tactical.gamemode;

namespace tactical.softboost
{
public class SoftBoostButtonControl : MonoBehaviour
    {
        /// <summary>
        /// Boosts are looked up under this object's transform in Awake, so it must be assigned in
        /// the scene.
        /// </summary>
        [SerializeField] SoftBoostActivation activator;
        /// <summary>
        /// Each button is optional. An assigned button needs Image and Button components, and all
        /// but follow target need an Activated child. Air strike and wolfpack also need a Cancel
        /// child with an Image.
        /// </summary>
        [SerializeField] GameObject addMarkersButtonObject;
        [SerializeField] GameObject airStrikeButtonObject;
        [SerializeField] GameObject damageBoostButtonObject;
        [SerializeField] GameObject followTargetBoostButtonObject;
        [SerializeField] GameObject wolfPackBoostButtonObject;
        [SerializeField] GameObject piercingBulletBoostButtonObject;
		[SerializeField] Text addMarkersText;
		[SerializeField] Text airStrikeText;
		[SerializeField] Text damageBoostText;
		[SerializeField] Text followTargetText;
		[SerializeField] Text wolfPackBoostText;
        [SerializeField] Text piercingBulletBoostText;

        public GameObject AddMarkersButtonObject
        {
            get { return addMarkersButtonObject; }
        }

        public GameObject AirStrikeButtonObject
        {
            get { return airStrikeButtonObject; }
        }

        public GameObject DamageBoostButtonObject
        {
            get { return damageBoostButtonObject; }
        }

        public GameObject FollowTargetBoostButtonObject
        {
            get { return followTargetBoostButtonObject; }
        }

        public GameObject WolfPackBoostButtonObject
        {
            get { return wolfPackBoostButtonObject; }
        }

        public GameObject PiercingBulletBoostButtonObject
        {
            get { return piercingBulletBoostButtonObject; }
        }

        /// <summary>
        /// Caches a button's Image and Button so Update does not call GetComponent every frame.
        /// </summary>
        struct BoostButtonDesc
        {
            public Image Image;
            public Button Button;
        }

        BoostButtonDesc addMarkersButtonDesc;
        BoostButtonDesc airStrikeButtonDesc;
        BoostButtonDesc damageBoostButtonDesc;
        BoostButtonDesc followTargetBoostButtonDesc;
        BoostButtonDesc wolfPackBoostButtonDesc;
        BoostButtonDesc piercingBulletBoostButtonDesc;

        /// <summary>
        /// The same child components SoftBoostActivation finds; Update calls CanActivate on each
        /// one whose button is assigned.
        /// </summary>
        AirStrikeBoost airStrikeBoost;
        AddMarkersBoost addMarkersBoost;
        DamageBoost damageBoost;
        FollowTargetBoost followTargetBoost;
        WolfPackBoost wolfPackBoost;
        PenetratingBulletBoost piercingBulletBoost;

        /// <summary>
        /// Cancel overlays exist only for air strike and wolfpack, the two boosts that can be
        /// switched off by a press.
        /// </summary>
        Image airStrikeCancelImage;
        Image wolfpackCancelImage;

        /// <summary>
        /// Activated child objects, hidden in Awake and shown by the Toggle methods; follow target
        /// has none.
        /// </summary>
        GameObject airStrikeActiveImage;
        GameObject wolfpackActiveImage;
        GameObject addMarkersActiveImage;
        GameObject damageBoostActiveImage;
        GameObject piercingActiveImage;

        /// <summary>
        /// Puts every assigned button into its idle look: Activated hidden, Cancel at alpha 0.
        /// transform.Find returns null for a missing child, so reading gameObject or GetComponent
        /// from it then throws.
        /// </summary>
        void Awake()
        {
            airStrikeBoost = activator.transform.GetComponentInChildren<AirStrikeBoost>();
            addMarkersBoost = activator.transform.GetComponentInChildren<AddMarkersBoost>();
            damageBoost = activator.transform.GetComponentInChildren<DamageBoost>();
            followTargetBoost = activator.transform.GetComponentInChildren<FollowTargetBoost>();
            wolfPackBoost = activator.transform.GetComponentInChildren<WolfPackBoost>();
            piercingBulletBoost = activator.transform.GetComponentInChildren<PenetratingBulletBoost>();

            if (addMarkersButtonObject != null)
            {
                addMarkersButtonDesc.Image = addMarkersButtonObject.GetComponent<Image>();
                addMarkersButtonDesc.Button = addMarkersButtonObject.GetComponent<Button>();
                addMarkersActiveImage = addMarkersButtonObject.transform.Find("Activated").gameObject;
                addMarkersActiveImage.SetActive(false);
            }

            if (airStrikeButtonObject != null)
            {
                airStrikeButtonDesc.Image = airStrikeButtonObject.GetComponent<Image>();
                airStrikeButtonDesc.Button = airStrikeButtonObject.GetComponent<Button>();
                airStrikeActiveImage = airStrikeButtonObject.transform.Find("Activated").gameObject;
                airStrikeActiveImage.SetActive(false);
            }

            if (damageBoostButtonObject != null)
            {
                damageBoostButtonDesc.Image = damageBoostButtonObject.GetComponent<Image>();
                damageBoostButtonDesc.Button = damageBoostButtonObject.GetComponent<Button>();
                damageBoostActiveImage = damageBoostButtonObject.transform.Find("Activated").gameObject;
                damageBoostActiveImage.SetActive(false);
            }

            if (followTargetBoostButtonObject != null)
            {
                followTargetBoostButtonDesc.Image = followTargetBoostButtonObject.GetComponent<Image>();
                followTargetBoostButtonDesc.Button = followTargetBoostButtonObject.GetComponent<Button>();
            }

            if (wolfPackBoostButtonObject != null)
            {
                wolfPackBoostButtonDesc.Image = wolfPackBoostButtonObject.GetComponent<Image>();
                wolfPackBoostButtonDesc.Button = wolfPackBoostButtonObject.GetComponent<Button>();
                wolfpackActiveImage = wolfPackBoostButtonObject.transform.Find("Activated").gameObject;
                wolfpackActiveImage.SetActive(false);
            }

            if (piercingBulletBoostButtonObject != null)
            {
                piercingBulletBoostButtonDesc.Image = piercingBulletBoostButtonObject.GetComponent<Image>();
                piercingBulletBoostButtonDesc.Button = piercingBulletBoostButtonObject.GetComponent<Button>();
                piercingActiveImage = piercingBulletBoostButtonObject.transform.Find("Activated").gameObject;
                piercingActiveImage.SetActive(false);
            }
            
            if (airStrikeButtonObject != null)
            {
                airStrikeCancelImage = airStrikeButtonObject.transform.Find("Cancel").GetComponent<Image>();
                SetImageAlpha(airStrikeCancelImage, 0.0f);
            }

            if (wolfPackBoostButtonObject != null)
            {
                wolfpackCancelImage = wolfPackBoostButtonObject.transform.Find("Cancel").GetComponent<Image>();
                SetImageAlpha(wolfpackCancelImage, 0.0f);
            }
        }

        /// <summary>
        /// Overwrites the whole tint with white: alpha 1 when the boost can activate, 0.25
        /// otherwise. The struct arrives as a copy but holds component references, so the real
        /// Image changes.
        /// </summary>
        private void SetButtonState(BoostButtonDesc buttonDesc, bool Enabled)
        {
            if (Enabled)
            {
                Color newColor = Color.white;
                buttonDesc.Image.color = newColor;
            }
            else
            {
                Color newColor = Color.white;
                newColor.a = 0.25f;
                buttonDesc.Image.color = newColor;
            }
        }

        /// <summary>
        /// The Unity bool check skips buttons that are unassigned or destroyed. A button that is
        /// assigned while its boost child was not found in Awake fails here on CanActivate.
        /// </summary>
        void Update()
        {
            if (addMarkersButtonObject)
            {
                SetButtonState(addMarkersButtonDesc, addMarkersBoost.CanActivate());
            }

            if (airStrikeButtonObject)
            {
                SetButtonState(airStrikeButtonDesc, airStrikeBoost.CanActivate());
            }

            if (damageBoostButtonObject)
            {
                SetButtonState(damageBoostButtonDesc, damageBoost.CanActivate());
            }

            if (followTargetBoostButtonObject)
            {
                SetButtonState(followTargetBoostButtonDesc, followTargetBoost.CanActivate());
            }

            if (wolfPackBoostButtonObject)
            {
                SetButtonState(wolfPackBoostButtonDesc, wolfPackBoost.CanActivate());
            }

            if (piercingBulletBoostButtonObject)
            {
                SetButtonState(piercingBulletBoostButtonDesc, piercingBulletBoost.CanActivate());
            }
        }

        /// <summary>
        /// Keeps the current RGB and replaces only alpha.
        /// </summary>
        void SetImageAlpha(Image image, float alpha)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        }

        /// <summary>
        /// ColorBlock is a struct, so it is copied, edited and assigned back; changing
        /// btn.colors.normalColor in place would not reach the Button. Only normalColor changes, so
        /// the highlighted and pressed colours keep their alpha.
        /// </summary>
        void SetButtonAlpha(Button btn, float alpha)
        {
            ColorBlock block = btn.colors;
            block.normalColor = new Color(btn.colors.normalColor.r, btn.colors.normalColor.g, btn.colors.normalColor.b, alpha);
            btn.colors = block;
        }

        /// <summary>
        /// Does nothing unless Awake found both the Cancel image and the Button. Active shows
        /// Cancel fully, makes the button's normal colour transparent and shows Activated; inactive
        /// reverses all three.
        /// </summary>
        public void ToggleAirStrikeButton(bool isActive)
        {
            if (!airStrikeCancelImage || !airStrikeButtonDesc.Button)
            {
                return;
            }

            if (isActive)
            {
                SetImageAlpha(airStrikeCancelImage, 1.0f);
                SetButtonAlpha(airStrikeButtonDesc.Button, 0.0f);
                airStrikeActiveImage.SetActive(true);
            }
            else
            {
                SetButtonAlpha(airStrikeButtonDesc.Button, 1.0f);
                SetImageAlpha(airStrikeCancelImage, 0.0f);
                airStrikeActiveImage.SetActive(false);
            }
        }

        /// <summary>
        /// Same swap as ToggleAirStrikeButton, for the wolfpack button and its Cancel overlay.
        /// </summary>
        public void ToggleWolfpackBoostButton(bool isActive)
        {
            if (!wolfpackCancelImage || !wolfPackBoostButtonDesc.Button)
            {
                return;
            }

            if (isActive)
            {
                SetImageAlpha(wolfpackCancelImage, 1.0f);
                SetButtonAlpha(wolfPackBoostButtonDesc.Button, 0.0f);
                wolfpackActiveImage.SetActive(true);
            }
            else
            {
                SetButtonAlpha(wolfPackBoostButtonDesc.Button, 1.0f);
                SetImageAlpha(wolfpackCancelImage, 0.0f);
                wolfpackActiveImage.SetActive(false);
            }
        }

        /// <summary>
        /// Requires the add markers button to be assigned, since Awake only finds its Activated
        /// object in that case.
        /// </summary>
        public void ToggleAddMarker(bool isActive)
        {
            if (isActive)
            {
                addMarkersActiveImage.SetActive(true);
            }
            else
            {
                addMarkersActiveImage.SetActive(false);
            }
        }

        /// <summary>
        /// Requires the damage boost button to be assigned, since Awake only finds its Activated
        /// object in that case.
        /// </summary>
        public void ToggleDamageBoost(bool isActive)
        {
            if (isActive)
            {
                damageBoostActiveImage.SetActive(true);
            }
            else
            {
                damageBoostActiveImage.SetActive(false);
            }
        }

        /// <summary>
        /// Requires the piercing button to be assigned, since Awake only finds its Activated object
        /// in that case.
        /// </summary>
        public void TogglePiercing(bool isActive)
        {
            if (isActive)
            {
                piercingActiveImage.SetActive(true);
            }
            else
            {
                piercingActiveImage.SetActive(false);
            }
        }

		/// <summary>
		/// Same counts as SoftBoostActivation.UpdateText, written to this component's own label
		/// fields; unassigned labels are skipped.
		/// </summary>
		public void UpdateText()
		{
			if((bool)airStrikeText)
			{
				airStrikeText.text = GamePlayerStats.AirStrikeCount.ToString();
			}
			if((bool)addMarkersText)
			{
				addMarkersText.text = GamePlayerStats.AddMarkersCount.ToString();
			}
			if((bool)damageBoostText)
			{
				damageBoostText.text = GamePlayerStats.DamageBoostCount.ToString();
			}
			if((bool)followTargetText)
			{
				followTargetText.text = GamePlayerStats.FollowTargetCount.ToString();
			}
			if((bool)wolfPackBoostText)
			{
				wolfPackBoostText.text = GamePlayerStats.WolfPackCount.ToString();
			}
            if((bool)piercingBulletBoostText)
            {
                piercingBulletBoostText.text = GamePlayerStats.PenetratingBulletCount.ToString();
            }
        }

        /// <summary>
        /// Ends only the wolfpack and air strike boosts and leaves the others as they are. The null
        /// checks use Unity's overloaded ==, so destroyed components are skipped too.
        /// </summary>
        public void DeactivateActiveSoftBoosts()
        {
            if (wolfPackBoost != null)
            {
                wolfPackBoost.Deactivate();
            }
            if (airStrikeBoost != null)
            {
                airStrikeBoost.Deactivate();
            }
        }
    }
}
