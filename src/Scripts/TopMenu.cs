/*
 * Shows the top bar with cash, gold, ruby, stars, energy and player level read from
 * GamePlayerStats. Its open state lives in the Animator bool "IsOpen", and Update lets the
 * CanvasGroup take input only while layer 0 of the Animator is in the "Open" state, then writes
 * the current totals every frame. Start seeds displayed counters from the Previous* values and
 * derives count-up speeds from the gaps before saving the current totals as Previous*.
 * UpdateUIValues moves those counters toward the totals, fading and stopping a looped reward sound
 * and re-saving Previous* once all three match.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using tactical.gamemode;

public class TopMenu : MonoBehaviour {
	
	private Animator _animator;
	private CanvasGroup _canvasGroup;
	
	[SerializeField] 
	private Text cashCurrencyText;
	[SerializeField] 
	private Text goldCurrencyText;
	[SerializeField] 
	private Text rubyCurrencyText;
	[SerializeField] 
	private Text starsCurrencyText;
	[SerializeField] 
	private Text starsCurrencyText2;
	[SerializeField] 
	private Text supplyText;
	[SerializeField] 
	private Slider supplySlider;
	[SerializeField] 
	private Text playerLevelText;
	[SerializeField] 
	private Slider playerExpSlider;
	[SerializeField] 
	private GameObject starsImageBlob;
	[SerializeField]
	private Button backButton;
	
	/// <summary>
	/// Displayed intermediate amounts that UpdateUIValues moves toward the GamePlayerStats totals.
	/// </summary>
	private int cashValue = 0;
	private int goldValue = 0;
	private int rubyValue = 0;
	private int starsValue = 0;

	private AudioSource rewardSound;

	private MenuManager menuManager;
	
	public bool IsOpen
	{
		get { return this._animator.GetBool("IsOpen");}
		set { this._animator.SetBool("IsOpen", value); }
	}
	
	public bool BackButtonEnabled { 
		set {
			if (backButton) backButton.interactable = value;
		}
	}
	
	/// <summary>
	/// Zero offsets make the rect fill its anchors; the MenuManager and SplashScreen found here are
	/// read later by UpdateUIValues.
	/// </summary>
	public void Awake()
	{
		this._animator = this.GetComponent<Animator>();
		this._canvasGroup = this.GetComponent<CanvasGroup>();
		
		RectTransform rt = GetComponent<RectTransform>();
		rt.offsetMin = new Vector2(0, 0);
		rt.offsetMax = new Vector2(0, 0);
		
		menuManager = GameObject.FindObjectOfType<MenuManager>();
		splash = GameObject.FindObjectOfType<SplashScreen>();

		cashLerpTimer = 0;
		goldLerpTimer = 0;
	}

	/// <summary>
	/// Previous* must be read into the counters and speeds before it is overwritten with the
	/// current totals. Example: cash going from 1000 to 1600 gives a speed of 600 / 30 = 20.
	/// </summary>
	void Start()
	{

		cashValue = GamePlayerStats.PreviousCashCurrency;
		goldValue = GamePlayerStats.PreviousGoldCurrency;
		rubyValue = GamePlayerStats.PreviousRubyCurrency;
		starsValue = GamePlayerStats.PreviousStarsCurrency;

		cashLerpSpeed = Mathf.Abs(GamePlayerStats.CashCurrency - GamePlayerStats.PreviousCashCurrency) / 30.0f;
		goldLerpSpeed = Mathf.Abs(GamePlayerStats.GoldCurrency - GamePlayerStats.PreviousGoldCurrency) / 30.0f;
		rubyLerpSpeed = Mathf.Abs(GamePlayerStats.RubyCurrency - GamePlayerStats.PreviousRubyCurrency) / 30.0f;

		GamePlayerStats.PreviousCashCurrency = GamePlayerStats.CashCurrency;
		GamePlayerStats.PreviousGoldCurrency = GamePlayerStats.GoldCurrency;
		GamePlayerStats.PreviousRubyCurrency = GamePlayerStats.RubyCurrency;
		GamePlayerStats.PreviousStarsCurrency = GamePlayerStats.StarsCurrency;

		supplyText.text = LanguageManager.Instance.GetTextValue("M012") + " "  + GamePlayerStats.EnergyCurrency.ToString();
		supplySlider.value = (float) GamePlayerStats.EnergyCurrency;

		playerLevelText.text = LanguageManager.Instance.GetTextValue("M011") + " "  + GamePlayerStats.PlayerLevel.ToString();
		playerExpSlider.value = ((float)GamePlayerStats.PlayerExperience / (float)GamePlayerStats.ExperienceForNextLevel);
	}
	
	public void Update () {
		// Any layer-0 state other than "Open" disables raycasts and interaction.
		if (!this._animator.GetCurrentAnimatorStateInfo(0).IsName("Open"))
		{
			this._canvasGroup.blocksRaycasts = false;
			this._canvasGroup.interactable = false;
		}
		else
		{
			this._canvasGroup.blocksRaycasts = true;
			this._canvasGroup.interactable = true;
		}
		
		UpdateEnergyAndLevel();

		// At zero stars the blob is hidden and its text is left as it was.
		if (GamePlayerStats.StarsCurrency == 0)
		{
			starsImageBlob.SetActive(false);
		}
		else
		{
			starsImageBlob.SetActive(true);
			starsCurrencyText.text = GamePlayerStats.StarsCurrency.ToString();
		}

		if (starsCurrencyText2){
			starsCurrencyText2.text = GamePlayerStats.StarsCurrency.ToString();
		}
		cashCurrencyText.text = GamePlayerStats.CashCurrency.ToString();
		goldCurrencyText.text = GamePlayerStats.GoldCurrency.ToString();
		rubyCurrencyText.text = GamePlayerStats.RubyCurrency.ToString();
	}

	/// <summary>
	/// Progress from 0 to 1 of each count-up, paired with its speed; done marks that all counters
	/// have caught up, and start becomes true once LevelSelect is the current menu and the splash
	/// screen is disabled.
	/// </summary>
	float cashLerpTimer;
	float cashLerpSpeed;
	float goldLerpTimer;
	float goldLerpSpeed;
	float rubyLerpTimer;
	float rubyLerpSpeed;
	bool done = false;
	bool start = false;
	SplashScreen splash;
	void UpdateUIValues()
	{
		// If the menu has opened then set start to show the values. 
		if (start == false && menuManager.CurrentMenu == menuManager.LevelSelect && splash.enabled == false)
		{
			start = true;
		}

		// Once settled, any new gap restarts all three count-ups; cash divides its gap by 30 while
		// gold and ruby divide by 5, and a zero speed becomes 1. A stars change only clears done.
		if (done == true)
		{
			if (cashValue != GamePlayerStats.CashCurrency || goldValue != GamePlayerStats.GoldCurrency || rubyValue != GamePlayerStats.RubyCurrency)
			{
				cashLerpTimer = 0.0f;
				cashLerpSpeed = Mathf.Abs(GamePlayerStats.CashCurrency - cashValue) / 30.0f;
				if (cashLerpSpeed <= 0)
				{
					cashLerpSpeed = 1;
				}
				done = false;

				goldLerpTimer = 0.0f;
				goldLerpSpeed = Mathf.Abs(GamePlayerStats.GoldCurrency - goldValue) / 5.0f;
				if (goldLerpSpeed <= 0)
				{
					goldLerpSpeed = 1;
				}

				rubyLerpTimer = 0.0f;
				rubyLerpSpeed = Mathf.Abs(GamePlayerStats.RubyCurrency - rubyValue) / 5.0f;
				if (rubyLerpSpeed <= 0)
				{
					rubyLerpSpeed = 1;
				}
			}

			if (starsValue != GamePlayerStats.StarsCurrency)
			{
				done = false;
			}
		}

		
		if (cashValue != GamePlayerStats.CashCurrency)
		{
			float diff = Mathf.Abs(GamePlayerStats.CashCurrency - cashValue);
			// The increment is speed * deltaTime / remaining gap, so with speed set to gap / 30
			// the timer first grows by deltaTime / 30 and speeds up as the gap closes; passing 1
			// snaps the counter to the total.
			cashLerpTimer += cashLerpSpeed * Time.deltaTime / diff;
			if (cashLerpTimer > 1.0f)
			{
				cashLerpTimer = 1.0f;
				cashValue = GamePlayerStats.CashCurrency;
			}
		}
		
		if (goldValue != GamePlayerStats.GoldCurrency)
		{
			float diff = Mathf.Abs(GamePlayerStats.GoldCurrency - goldValue);
			goldLerpTimer += goldLerpSpeed * Time.deltaTime / diff;
			if (goldLerpTimer > 1.0f)
			{
				goldLerpTimer = 1.0f;
				goldValue = GamePlayerStats.GoldCurrency;
			}
		}
		
		if (rubyValue != GamePlayerStats.RubyCurrency)
		{
			float diff = Mathf.Abs(GamePlayerStats.RubyCurrency - rubyValue);
			rubyLerpTimer += rubyLerpSpeed * Time.deltaTime / diff;
			if (rubyLerpTimer > 1.0f)
			{
				rubyLerpTimer = 1.0f;
				rubyValue = GamePlayerStats.RubyCurrency;
			}
		}

		if (cashValue == GamePlayerStats.CashCurrency && goldValue == GamePlayerStats.GoldCurrency && rubyValue == GamePlayerStats.RubyCurrency)
		{
			if (rewardSound && rewardSound.isPlaying)
			{
				tactical.sound.SoundManager.instance.StopLoopedSound(rewardSound);
				rewardSound = null;
			}
			GamePlayerStats.PreviousCashCurrency = GamePlayerStats.CashCurrency;
			GamePlayerStats.PreviousGoldCurrency = GamePlayerStats.GoldCurrency;
			GamePlayerStats.PreviousRubyCurrency = GamePlayerStats.RubyCurrency;
			GamePlayerStats.PreviousStarsCurrency = GamePlayerStats.StarsCurrency;

			done = true;
		}
		
		if (rewardSound && rewardSound.isPlaying)
		{
			// Volume falls from 0.8 as cash progress rises and reaches zero near a timer of 0.23.
			rewardSound.volume = 0.8f - cashLerpTimer * 3.5f;
		}

		// Each frame the counter moves the fraction given by its timer toward the total, truncated
		// to int; the text beside it shows the total itself.
		cashValue = (int)Mathf.Lerp(cashValue, GamePlayerStats.CashCurrency, cashLerpTimer);
		cashCurrencyText.text = GamePlayerStats.CashCurrency.ToString();
		
		goldValue = (int)Mathf.Lerp(goldValue, GamePlayerStats.GoldCurrency, goldLerpTimer);
		goldCurrencyText.text = GamePlayerStats.GoldCurrency.ToString();
		
		rubyValue = (int)Mathf.Lerp(rubyValue, GamePlayerStats.RubyCurrency, rubyLerpTimer);
		rubyCurrencyText.text = GamePlayerStats.RubyCurrency.ToString();

	}

	/// <summary>
	/// Saving the totals as Previous* means the next Start finds no gap and begins with no
	/// count-up.
	/// </summary>
	void OnApplicationQuit()
	{
		GamePlayerStats.PreviousCashCurrency = GamePlayerStats.CashCurrency;
		GamePlayerStats.PreviousGoldCurrency = GamePlayerStats.GoldCurrency;
		GamePlayerStats.PreviousRubyCurrency = GamePlayerStats.RubyCurrency;
		GamePlayerStats.PreviousStarsCurrency = GamePlayerStats.StarsCurrency;
	}
	/// <summary>
	/// Texts are rebuilt only on change: energy is compared against the slider value truncated to
	/// int, experience as an exact float ratio.
	/// </summary>
	public void UpdateEnergyAndLevel()
	{
		if ((int) supplySlider.value != GamePlayerStats.EnergyCurrency ) 
		{
			supplyText.text = LanguageManager.Instance.GetTextValue("M012") + " "  + GamePlayerStats.EnergyCurrency.ToString();
			supplySlider.value = (float) GamePlayerStats.EnergyCurrency;
		}

		float amount = (float)GamePlayerStats.PlayerExperience / (float)GamePlayerStats.ExperienceForNextLevel;
		if (playerExpSlider.value !=amount ) 
		{
			playerLevelText.text = LanguageManager.Instance.GetTextValue("M011") + " " + GamePlayerStats.PlayerLevel.ToString();
			playerExpSlider.value = ((float)GamePlayerStats.PlayerExperience / (float)GamePlayerStats.ExperienceForNextLevel);
		}
	}
}
