/*
 * Keeps the chest-opening top bar showing the current cash, gold, ruby and star totals plus five
 * consumable counts from GamePlayerStats, rewriting every text each frame through UpdateUIValues.
 * Start records the starting totals in float fields and fills the texts immediately. Whichever
 * branch of the later checks runs, each text ends the call holding the current total.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using tactical.gamemode;

public class TopMenuChestOpening : MonoBehaviour
{
	private CanvasGroup _canvasGroup;

	[SerializeField] 
	private Text cashCurrencyText;
	[SerializeField] 
	private Text goldCurrencyText;
	[SerializeField] 
	private Text rubyCurrencyText;
	[SerializeField]
	private Text techCurrencyText;
	[SerializeField]
	private Text airStrikeCurrencyText;
	[SerializeField]
	private Text addMarkerCurrencyText;
	[SerializeField]
	private Text damageBoostCurrencyText;
	[SerializeField]
	private Text wolfPackCurrencyText;
	[SerializeField]
	private Text penetratingBulletCurrencyText;

	/// <summary>
	/// Currency fields keep the value seen in Start; item fields are reloaded on each
	/// UpdateUIValues call.
	/// </summary>
	float cashValue = 0.0f;
	float goldValue = 0.0f;
	float rubyValue = 0.0f;
	float techValue = 0.0f;
	float airStrikeValue = 0.0f;
	float addMarkerValue = 0.0f;
	float damageBoostValue = 0.0f;
	float autoAimValue = 0.0f;
	float wolfPackValue = 0.0f;
	float penetratingBulletValue = 0.0f;

	/// <summary>
	/// Zero offsets make the rect fill its anchors.
	/// </summary>
	public void Awake()
	{
		this._canvasGroup = this.GetComponent<CanvasGroup>();
		
		RectTransform rt = GetComponent<RectTransform>();
		rt.offsetMin = new Vector2(0, 0);
		rt.offsetMax = new Vector2(0, 0);
	}
	
	/// <summary>
	/// Calls UpdateUIValues after the snapshot so the texts are correct before the first Update.
	/// </summary>
	void Start()
	{
		cashValue = GamePlayerStats.CashCurrency;
		goldValue = GamePlayerStats.GoldCurrency;
		rubyValue = GamePlayerStats.RubyCurrency;
		techValue = GamePlayerStats.StarsCurrency;
		airStrikeValue = GamePlayerStats.AirStrikeCount;
		addMarkerValue = GamePlayerStats.AddMarkersCount;
		damageBoostValue = GamePlayerStats.DamageBoostCount;
		autoAimValue = GamePlayerStats.FollowTargetCount;
		wolfPackValue = GamePlayerStats.WolfPackCount;
		penetratingBulletValue = GamePlayerStats.PenetratingBulletCount;

		UpdateUIValues();
	}
	
	public void Update () 
	{
		UpdateUIValues();
	}

	void UpdateUIValues()
	{
		cashCurrencyText.text = GamePlayerStats.CashCurrency.ToString();
		goldCurrencyText.text = GamePlayerStats.GoldCurrency.ToString();
		rubyCurrencyText.text = GamePlayerStats.RubyCurrency.ToString();
		techCurrencyText.text = GamePlayerStats.StarsCurrency.ToString();

		// The count is held as a float and cast back to int for display.
		airStrikeValue = GamePlayerStats.AirStrikeCount;
		airStrikeCurrencyText.text = ((int)airStrikeValue).ToString();
		
		addMarkerValue = GamePlayerStats.AddMarkersCount;
		addMarkerCurrencyText.text = ((int)addMarkerValue).ToString();
		
		damageBoostValue = GamePlayerStats.DamageBoostCount;
		damageBoostCurrencyText.text = ((int)damageBoostValue).ToString();
		
		wolfPackValue = GamePlayerStats.WolfPackCount;
		wolfPackCurrencyText.text = ((int)wolfPackValue).ToString();
		
		penetratingBulletValue = GamePlayerStats.PenetratingBulletCount;
		penetratingBulletCurrencyText.text = ((int)penetratingBulletValue).ToString();

		// For currencies this measures the gain since Start: cash 500 at Start and 800 now gives
		// 300, so the branch is skipped and the text set above stays. For item counts the field
		// was just reloaded from the same count, so the difference is zero and the text is written
		// again with that count.
		if ((GamePlayerStats.CashCurrency - cashValue) < 1.0f)
		{
			cashCurrencyText.text = GamePlayerStats.CashCurrency.ToString();
		}
		
		if ((GamePlayerStats.GoldCurrency - goldValue) < 1.0f)
		{
			goldCurrencyText.text = GamePlayerStats.GoldCurrency.ToString();
		}
		
		if ((GamePlayerStats.RubyCurrency - rubyValue) < 1.0f)
		{
			rubyCurrencyText.text = GamePlayerStats.RubyCurrency.ToString();
		}
		
		if ((GamePlayerStats.StarsCurrency - techValue) < 1.0f)
		{
			techCurrencyText.text = GamePlayerStats.StarsCurrency.ToString();
		}
		
		if ((GamePlayerStats.AirStrikeCount - airStrikeValue) < 1.0f)
		{
			airStrikeCurrencyText.text = GamePlayerStats.AirStrikeCount.ToString();
		}
		
		if ((GamePlayerStats.AddMarkersCount - addMarkerValue) < 1.0f)
		{
			addMarkerCurrencyText.text = GamePlayerStats.AddMarkersCount.ToString();
		}
		
		if ((GamePlayerStats.DamageBoostCount - damageBoostValue) < 1.0f)
		{
			damageBoostCurrencyText.text = GamePlayerStats.DamageBoostCount.ToString();
		}

		if ((GamePlayerStats.WolfPackCount - wolfPackValue) < 1.0f)
		{
			wolfPackCurrencyText.text = GamePlayerStats.WolfPackCount.ToString();
		}
		
		if ((GamePlayerStats.PenetratingBulletCount - penetratingBulletValue) < 1.0f)
		{
			penetratingBulletCurrencyText.text = GamePlayerStats.PenetratingBulletCount.ToString();
		}
	}
}
