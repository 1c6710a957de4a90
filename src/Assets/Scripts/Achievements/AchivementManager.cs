using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using tactical.gamemode;

/// <summary>
/// Shows one achievement popup at a time by fading all five UI elements with one shared alpha.
/// Entries are shown newest first, because the list is read and removed from its end.
/// </summary>
public class AchivementManager : MonoBehaviour {

	public static AchivementManager instance = new AchivementManager();

	// UI elements
	public Text 	AchivmentName;
	public Text 	AchivmentDescription;
	public Image 	AchivmentImage;
	public Image 	AchivmentBackgroundImage;
	public Image	AchivmentBackground;
	public ParticleSystem particleEmitter;
	public AudioSource audio;

	// Timers and States
	public float AchivementShowTime = 1.0f;
	private bool IsAchivementCanvasActive = false;
	private bool HideCanvas = false;
	// Alpha interploation of canvas
	private float AlphaValue = 0.0f;
	private float ElapsedTime = 0.0f;
	private Color CanvasColor;
	private List<BaseAchivement> AchivementQue = new List<BaseAchivement>();

	// List to of achivements we can accomplish
	public List<Object> achivments = new List<Object>();
	
	void Start () {
		
		if(instance == null)
		{
			instance = this;
			LoadAchivements();
		}

		// Set images to invisible
		AchivmentImage.color 			= Color.clear;
		AchivmentName.color 			= Color.clear;
		AchivmentDescription.color 		= Color.clear;
		AchivmentBackgroundImage.color 	= Color.clear;
		AchivmentBackground.color 		= Color.clear;
	}

	/// <summary>
	/// The ID is marked done as soon as it is shown. A repeat activation of the same ID is then
	/// skipped by the check in ActivateAchivement.
	/// </summary>
	public void ActivateAchivementCanvas(int ID)
	{
		IsAchivementCanvasActive = true;
		CanvasColor = new Color(0,0,0,AlphaValue);
		// Mark achivements done from playerstats
		GamePlayerStats.AchivementDone.Add(ID);
		GamePlayerStats.AchivementNotDone.Remove(ID);
	}

	// Update canvas color
	void Update() 
	{
		if(IsAchivementCanvasActive)
		{
			CanvasColor = new Color(1,1,1,AlphaValue);
			if(!HideCanvas)
			{
				// Alpha moves 1 per real second, so fade-in and fade-out each take about one
				// second. Unscaled time keeps the popup running while timeScale is 0.
				AlphaValue +=(1.0f) * Time.unscaledDeltaTime;
			}
			else
			{
				AlphaValue -= (1.0f) * Time.unscaledDeltaTime;
			}

			// Holds at full alpha for AchivementShowTime. With the default 1.0, the popup is
			// visible about three seconds in total.
			if(AlphaValue >= 1.0f)
			{
				ElapsedTime += Time.unscaledDeltaTime;
				AlphaValue = 1.0f;

				if(ElapsedTime >= AchivementShowTime)
				{
					HideCanvas = true;
				}
			}
			else if(AlphaValue <= 0.0f)
			{
				AlphaValue = 0.0f;
				IsAchivementCanvasActive = false;
				HideCanvas = false;
				ElapsedTime = 0.0f;

				// Remove last achivement in que
				AchivementQue.RemoveAt(AchivementQue.Count-1);

				// If entries remain, the next most recent one fades in from alpha 0 straight away.
				if(AchivementQue.Count > 0)
				{
					// play particles
					if(particleEmitter != null)
					{
						particleEmitter.Play();
					}

					// Than activate the next sequence
					ElapsedTime = 0.0f;
					IsAchivementCanvasActive = true;

					AchivmentImage.sprite 			= AchivementQue[AchivementQue.Count -1].DispayData.AchivementImage;
					AchivmentName.text 				= LanguageManager.Instance.GetTextValue(AchivementQue[AchivementQue.Count -1].DispayData.AchivementNameLanguageID);
					AchivmentDescription.text 		= LanguageManager.Instance.GetTextValue(AchivementQue[AchivementQue.Count -1].DispayData.AchivementDescriptionLanguageID);
				}

				CanvasColor = new Color(1,1,1,AlphaValue);
			}

			// update Canvas
			UpdateCanvasColor(CanvasColor);		
		} 	
	}

	// Use this overload for all achivemnts to display. This one we need to set image sprite , text and the achivevent that is done
	public void ActivateAchivement(string name)
	{
		// Every achievement with a matching name is activated, not only the first.
		foreach(BaseAchivement a in achivments)
		{
			if(a.DispayData.AchivementName == name)
			{
				ActivateAchivement(a);
			}
		}
	}
	public void ActivateAchivement(BaseAchivement achivement)
	{
		// IDs already done are ignored, so each achievement pops up at most once.
		if(GamePlayerStats.AchivementDone.Contains(achivement.ID) == false)
		{
			AchivmentImage.sprite = achivement.DispayData.AchivementImage;
			AchivmentName.text = LanguageManager.Instance.GetTextValue(achivement.DispayData.AchivementNameLanguageID);
			AchivmentDescription.text =  LanguageManager.Instance.GetTextValue(achivement.DispayData.AchivementDescriptionLanguageID);

			ActivateAchivementCanvas(achivement.ID);
			AchivementQue.Add(achivement);


			// play Particle effect
			if(particleEmitter != null)
			{
				particleEmitter.Play();
			}
			audio.Play();
		}
	}

	// Update canvas color
	void UpdateCanvasColor(Color color) 
	{
		// Set vanvas color by choosen color
		AchivmentImage.color 			= color;
		AchivmentName.color 			= color;
		AchivmentDescription.color 		= color;
		AchivmentBackgroundImage.color 	= color;
		AchivmentBackground.color 		= color;
	}

	// Update achivement based on type and value given
	public void UpdateAchivement(int value, eAchivementType enumType)
	{
		// Every loaded entry is treated as a ValueAchivement. It fires only when the counter
		// equals value exactly, so it fires once, on reaching the threshold.
		foreach(ValueAchivement ac in achivments)
		{
			if(enumType == ac.Type)
			{
				if(ac.value == value)
				{
					ActivateAchivement(ac);
				}
			}
		}
	}

	// Load in all achivemnts
	private void LoadAchivements()
	{
		// Loads every BaseAchivement asset under the Resources folder "Achivements".
		Object[] a = Resources.LoadAll("Achivements", typeof(BaseAchivement));
		achivments = new List<Object>(a);
	
		// Achivemen array
		foreach(BaseAchivement aa in achivments)
		{
			// Only mark what achivements are left, since the array already have the achivements that is done
			if(GamePlayerStats.AchivementDone.Contains(aa.ID) == false)
			{
				GamePlayerStats.AchivementNotDone.Add(aa.ID);
			}
		}
	}
}
