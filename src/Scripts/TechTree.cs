/*
 * Drives a tiered tech-tree menu in which a tier counts as unlocked once
 * GamePlayerStats.TotalStarsSpent reaches that tier's threshold. Start counts the leading run of
 * already-unlocked tiers and hides their lock panels. UnlockTier turns a back-to-front tier number
 * into an array index, and MoveScrollRect stores a pan target and raises isUnlockingTier. Update
 * then pans the scroll view for unlockTierTimer seconds, starts FadeLockPanel and bumps an
 * achievement counter. Node selection, upgrade cost lookup and star spending also pass through
 * here, and Update does nothing while another menu is current.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using tactical.gamemode;
using ch.sycoforge.Decal;
using tactical.gamemode.sniper;

public class TechTree : MonoBehaviour {


	/// <summary>
	/// Star cost per upgrade level; LevelUp indexes it with level while CostOfUpgrade uses level -
	/// 1, so the two expect level numbers one apart.
	/// </summary>
	[SerializeField]
	private int[] pointsToLevelUp;
	/// <summary>
	/// Total stars spent needed per tier, indexed by tier - 1; Start reads entries 0 to 4, so at
	/// least five are needed.
	/// </summary>
	[SerializeField]
	private int[] pointsNeededToUnlockTiers;
	/// <summary>
	/// One entry per tier whose length sets numberOfTiers; each must have a child named "LockPanel"
	/// with an Image, and MoveScrollRect sums entry heights in array order.
	/// </summary>
	[SerializeField]
	private RectTransform[] tiersTransforms;
	[SerializeField]
	GameObject[] tierUnlockParticleEffect;
	[SerializeField]
	Button upgradeButton;


	[SerializeField]
	float[] unlockTierScale;
	[SerializeField]
	private float unlockTierTimer = 1f;
	[SerializeField]
	private float fadeOutTimer = 1f;


	[SerializeField]
	Text[] NumberToUnlock;
	[SerializeField]
	Text[] HowMuchDoIHave;

	[SerializeField]
	private GameObject nodeUnlockEffect;
	[SerializeField]
	private GameObject tierUnlockEffect;
	[SerializeField]
	private GameObject techSelectMarker;
	public static string UpgradedTech = "";

	public MenuManager menuManager;
	private Text techPointText;
	private TechNode selectedTech;
	private ScrollRect myScrollRect;

	private int numberOfTiers;
	public int NumberOfTiers{
		get { return numberOfTiers; }
	}
	public float currentUnlockTimer{ get; set;}

	private bool isUnlockingTier = false;
	private float panY;

	/// <summary>
	/// Number of unlocked tiers, used as a 1-based tier number; arrays are indexed with
	/// currentUnlockedTier - 1, so zero means no tier.
	/// </summary>
	private int currentUnlockedTier = 0;
	public int CurrentUnlockedTier{
		get{ return currentUnlockedTier;}
	}


	[HideInInspector]
	public bool IsTechTreeActive;

	/// <summary>
	/// The unlock loop breaks at the first locked tier, so a later tier whose threshold is met
	/// still stays locked. Example: thresholds 0, 10, 20 with 15 stars spent unlock tiers 1 and 2
	/// and leave currentUnlockedTier at 2.
	/// </summary>
	void Start () {
		myScrollRect = GetComponentInChildren<ScrollRect>();
		allNodes = GetComponentsInChildren<TechNode>(true);

		numberOfTiers = tiersTransforms.Length;
		bool unlocked = true;
		for (int i = 0; i < numberOfTiers; i++){
			unlocked = Unlocked(i+1);
			if (unlocked){
				currentUnlockedTier ++;
				SetLockPanelAlphaToZero(currentUnlockedTier);
			}
			else {
			    break;
			}
		}

		techPointText = GameHelpers.FindChildRecursive(gameObject, "Points").GetComponent<Text>();
		if (techPointText){
			techPointText.text = GamePlayerStats.StarsCurrency.ToString();
		}

		for (int i = 0; i < 5; i++)
		{
			if (NumberToUnlock[i] != null)
			{
				NumberToUnlock[i].text = pointsNeededToUnlockTiers[i].ToString();
			}

			if (HowMuchDoIHave[i] != null)
			{
				HowMuchDoIHave[i].text = GamePlayerStats.TotalStarsSpent.ToString();
			}
		}
	}

	void Update () 
	{
		if(menuManager.CurrentMenu != menuManager.TechTreeMenu)
		{
			IsTechTreeActive = false;
			return;
		}
		else 
		{
			IsTechTreeActive = true;
		}

		if (isUnlockingTier)
		{
			currentUnlockTimer += Time.deltaTime;
			// t is elapsed / unlockTierTimer and each lerp starts from the current position, so
			// the view eases toward panY and lands on it once t reaches 1.
			myScrollRect.verticalNormalizedPosition =  Mathf.Lerp(myScrollRect.verticalNormalizedPosition, panY, currentUnlockTimer / unlockTierTimer);
			if (currentUnlockTimer >= unlockTierTimer)
			{
				isUnlockingTier = false;
				currentUnlockTimer = 0;
				StartCoroutine(FadeLockPanel());
				AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.TechTreeTireUnlocked);
			}
		}
		else 
		{
			techPointText.text = GamePlayerStats.StarsCurrency.ToString();
		}
	}


	/// <summary>
	/// Converts a front-to-back tier index into a verticalNormalizedPosition target. Example:
	/// viewport 400 high, content 1400, tiers 300 each, index 2: offset 600 - 150 = 450, 650 is
	/// within [200, 1200], panY = (650 - 200) / 1000 = 0.45. Index 0 gives 0.
	/// </summary>
	private void MoveScrollRect(int tierIndex)
	{
		float rectHeight = myScrollRect.GetComponent<RectTransform>().rect.height;
		float totalHeight = tiersTransforms[tierIndex].parent.GetComponent<RectTransform>().rect.height;
		float totalOffset = 0f;

		for (int i = 0; i < tierIndex; ++i)
		{
			totalOffset += tiersTransforms[i].rect.height;
		}
		float offset = 0;
		if (tierIndex != 0)
		{
			offset  =  totalOffset - tiersTransforms[tierIndex].rect.height / 2.0f;
		}
		else
		{
			offset = totalOffset;
		}
		panY = (Mathf.Clamp(offset + rectHeight / 2, rectHeight / 2, totalHeight - rectHeight / 2) - rectHeight/2 ) / (totalHeight - rectHeight);
		isUnlockingTier = true;
	}

	/// <summary>
	/// Takes a 1-based tier and also refreshes the HowMuchDoIHave texts as a side effect.
	/// </summary>
	public bool Unlocked(int tier)
	{

		for (int i = 0; i < 5; i++)
		{
			if (HowMuchDoIHave[i] != null)
			{
				HowMuchDoIHave[i].text = GamePlayerStats.TotalStarsSpent.ToString();
			}
		}

		return GamePlayerStats.TotalStarsSpent >= pointsNeededToUnlockTiers[tier-1];
	}
	//tier is back to front;
	public void UnlockTier(int tierToUnlock)
	{
		// A new unlock during a pan replaces the pending fade, so the interrupted tier's lock
		// panel is hidden directly here.
		if (isUnlockingTier == true)
		{
			tiersTransforms[currentUnlockedTier - 1].Find("LockPanel").gameObject.SetActive(false);
		}

		currentUnlockedTier = tierToUnlock;

		int frontToBackTier = 0;
		int numTiers = numberOfTiers;
		frontToBackTier = numTiers - currentUnlockedTier;
		MoveScrollRect(frontToBackTier);
	}

	/// <summary>
	/// Compares caller-supplied points with pointsToLevelUp[level]; on success spends that many
	/// stars and refreshes the text, otherwise changes nothing and returns false.
	/// </summary>
	public bool LevelUp(int level, int points)
	{
		if (points >= pointsToLevelUp[level ])
		{
			GamePlayerStats.UseStars(pointsToLevelUp[level ]);
			if (techPointText)
			{
				techPointText.text = GamePlayerStats.StarsCurrency.ToString();
			}
			return true;
		}
		return false;
	}

	public int CostOfUpgrade(int level){ return pointsToLevelUp[level - 1]; }

	public void SetSelectedNode(TechNode node)
	{
		selectedTech = node;
		techSelectMarker.transform.SetParent(selectedTech.transform);
		techSelectMarker.GetComponent<RectTransform>().localPosition = Vector3.zero + new Vector3(selectedTech.transform.GetComponent<RectTransform>().rect.width / 2, -selectedTech.transform.GetComponent<RectTransform>().rect.height / 2, 0);
	}

	public void UpdateUpgradeButton()
	{
		if (selectedTech == null)
		{
			return;
		}

		if (selectedTech.MaxedOut || selectedTech.IsThisLocked())
		{
			upgradeButton.interactable = false;
		}
		else
		{
			upgradeButton.interactable = true;
		}
	}

	public TechNode GetSelectedNode(){ return selectedTech; }

	public void UpgradePressed(){ 
		if (selectedTech)
		{
			selectedTech.AddStarsToNode(menuManager);	
			UpgradedTech = selectedTech.name;
		}
	}

	/// <summary>
	/// Finds the first node gated on the selected tech and, unless its tier is above
	/// currentUnlockedTier, parents a fresh nodeUnlockEffect at the marker's offset; later gated
	/// nodes get no effect.
	/// </summary>
	public void PlayUnlockEffects()
	{
		bool foundNode = false;
		TechNode selectedNode = null;
		for (int i = 0; i < allNodes.Length; ++i)
		{
			if (allNodes[i].LockedUntilThisIsUnlocked == selectedTech)
			{
				selectedNode = allNodes[i];
				foundNode = true;
				break;
			}
		}

		if (foundNode == true)
		{
			// only play nodeUnlock effect if it's not the newly unlocked tier
			if (TierNewlyUnlocked(selectedNode.Tier) == false && nodeUnlockEffect && selectedNode != null)
			{
				selectedNode.UnlockEffect = Instantiate(nodeUnlockEffect, new Vector3(0, 0, 0), Quaternion.identity);
				selectedNode.UnlockEffect.transform.SetParent(selectedNode.transform);
				selectedNode.UnlockEffect.transform.localPosition = new Vector3(selectedNode.transform.GetComponent<RectTransform>().rect.width / 2, 
				                                                                -selectedNode.transform.GetComponent<RectTransform>().rect.height / 2, 0);
			}
		}
	}

	/// <summary>
	/// Hides the tier's lock panel at once, enables that tier's particle effect if set, then keeps
	/// the coroutine alive for about fadeOutTimer seconds with very short waits.
	/// </summary>
	IEnumerator FadeLockPanel()
	{
		bool fadeOut = true;
		float timer = 0;
		Image lockPanelImage = tiersTransforms[currentUnlockedTier - 1].Find("LockPanel").GetComponent<Image>();

		// Play Effect
		if (tierUnlockParticleEffect[currentUnlockedTier - 1] != null)
		{
			tierUnlockParticleEffect[currentUnlockedTier - 1].gameObject.SetActive(true);
		}

		if (myTierUnlockEffect)
		{
			fadeOutTimer = myTierUnlockEffect.GetComponent<ParticleSystem>().duration;
		}

		lockPanelImage.gameObject.SetActive(false);

		while (fadeOut)
		{
			timer += Time.deltaTime;
			if (timer >= fadeOutTimer)
			{
				fadeOut = false;
			}
			yield return new WaitForSeconds(0.000001f);
		} 
	}

	void SetLockPanelAlphaToZero(int tier)
	{
		Image lockPanelImage = tiersTransforms[tier - 1].Find("LockPanel").GetComponent<Image>();
		lockPanelImage.color = new Color(lockPanelImage.color.r,lockPanelImage.color.g,lockPanelImage.color.b, 0);
		lockPanelImage.gameObject.SetActive(false);
	}

	private TechNode[] allNodes;
	private GameObject myTierUnlockEffect;

	bool TierNewlyUnlocked(int tier)
	{
		if (tier > currentUnlockedTier)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Uses unlockTierScale when it covers the tier; otherwise counts Buttons in the tier, inactive
	/// ones included, in steps of five: 12 buttons give 3.5, more than 30 give -1.
	/// </summary>
	float GetZScaleToTierUnlockEffect(int tier)
	{
		if (unlockTierScale != null && unlockTierScale.Length >= tier)
		{
			return unlockTierScale[tier - 1];
		}

		Button[] buttons = tiersTransforms[tier - 1].GetComponentsInChildren<Button>(true);
		int numButtons = buttons.Length;
		if (numButtons <= 5)
		{
			return 1.5f;
		}
		else if (numButtons <= 10)
		{
			return 2.5f;
		}
		else if (numButtons <= 15)
		{
			return 3.5f;
		}
		else if (numButtons <= 20)
		{
			return 4.5f;
		}
		else if (numButtons <= 25)
		{
			return 5.5f;
		}
		else if (numButtons <= 30)
		{
			return 6.5f;
		}

		return -1;
	}

	public void HideMarker()
	{
		techSelectMarker.transform.SetParent(null);
		techSelectMarker.transform.position = new Vector3(-1000, -10000, 0);
	}

}
