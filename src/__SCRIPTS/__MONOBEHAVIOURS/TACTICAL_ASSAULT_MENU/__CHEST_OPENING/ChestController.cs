/*
 * Represents one chest in the chest-opening menu. It glides from its start position to a target
 * point and back, holds a treasure whose amount is scaled by the chapter, and adds that treasure
 * to GamePlayerStats when it opens. PickThisChest, StartMovingBack and ShowPanel only set flags,
 * and Update does the actual motion each frame; MoveToMiddle and MoveBack jump straight to the end
 * point instead. SetTreasure must run before OpenChest, because AwardResources reads the stored
 * content. Sounds are rate-limited through a counter that all chests share on the parent
 * ChestHandler.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using UnityEngine;
using tactical.gamemode;
using tactical.sound;
using UnityEngine.UI;

namespace tactical.menu.chestOpening
{
	// Logic for chests
	public class ChestController : MonoBehaviour 
    {
		// Effects and sounds
		[SerializeField]
		private GameObject openingEffect;
		[SerializeField]
		private AudioClip openingSound;
		[SerializeField]
		private AudioClip jackpotSound;
		[SerializeField]
		private AudioClip addingResourcesSound;
		// Vars
		[SerializeField]
		private Vector3 effectOffset = new Vector3(0f, 0f, 0f);
        /// <summary>
        /// Captured in Start; it is the target of both the glide back and MoveBack.
        /// </summary>
        private Vector3 originalPosition = new Vector3(0f, 0f, 0f);
		[SerializeField]
		private Transform lerpPosition;
        [SerializeField]
        private RectTransform panel;
        [SerializeField]
        private Image panelImage;
        [SerializeField]
        private Image panelBackground;
        [SerializeField]
        private Text panelText;
        private ParticleSystem openingEmitter;
        private Animator myAnimator;
        private ChestHandler.ChestContent myContent;
		private bool myIsJackpot;
        private bool lerpToMiddle;
        private bool lerpBack;
        private bool isOpened;
        private bool isInMiddle;
        private bool isOpening;
		private bool showPanel;

		public bool IsLerpingToMiddle { get { return this.lerpToMiddle; } }
		public bool IsLerpingBack { get { return this.lerpBack; } }
		public bool IsOpened { get { return this.isOpened; } }
		public bool IsInMiddle { get { return this.isInMiddle; } }
		public bool IsOpening { get { return this.isOpening; } }

		/**
		 * MonoBehaviour methods
		 */

        // Initilization
        void Start()
        {
			this.myAnimator = GetComponent<Animator>();
			this.originalPosition = this.transform.position;
            // The panel starts flattened to zero height; Update grows it once ShowPanel has been
            // called.
            this.panel.localScale = new Vector3(1, 0, 1);

            if(this.openingEffect != null)
            {
                // Replaces the prefab reference with the spawned copy, so from here on the field
                // refers to the child instance.
                this.openingEffect = UnityEngine.Object.Instantiate(this.openingEffect, new Vector3(0f, 0f, 0f), Quaternion.identity);
                this.openingEffect.transform.parent = this.transform;
                this.openingEffect.transform.localPosition = new Vector3(0f, 0f, 0f) + this.effectOffset;
                this.openingEmitter = this.openingEffect.GetComponent<ParticleSystem>();
                // Stopped right away so particles appear only when PlayOpeningParticles runs.
                this.openingEmitter.Stop();
            }
        }
        // Update
        void Update()
        {
            // Only one branch runs per frame: the glide to the middle wins over the glide back,
            // and the panel grows only while neither glide is active.
            if(this.lerpToMiddle)
            {
                // Lerp with deltaTime*3 moves a share of the remaining distance each frame (about
                // 5% at 60 fps), so the motion eases in and only ends at the 0.05 threshold. No
                // final snap follows, so the chest can stop up to 0.05 units short.
                if (Vector3.Distance(this.transform.position, this.lerpPosition.position) > 0.05f)
                    this.transform.position = Vector3.Lerp(this.transform.position, this.lerpPosition.position, Time.deltaTime * 3f);
                else
                {
                    this.lerpToMiddle = false;
                    this.isInMiddle = true;
                }
            }
            else if(lerpBack)
            {
                if (Vector3.Distance(this.transform.position, this.originalPosition) > 0.05f)
                    this.transform.position = Vector3.Lerp(this.transform.position, this.originalPosition, Time.deltaTime * 3f);
                else
                    this.lerpBack = false;
            }
            else if(this.showPanel)
            {
                // No flag stops this; the scale keeps creeping toward 1 on every idle frame.
                this.panel.localScale = Vector3.Lerp(this.panel.localScale, new Vector3(1, 1, 1), Time.deltaTime * 3f);
            }
        }

        /**
		 * Class methods
		 */
		
		// Move chest to the middle
		public void MoveToMiddle()
        {
            // Clears the glide flag so Update does not keep moving the chest after the jump.
            this.transform.position = this.lerpPosition.position;
            this.lerpToMiddle = false;
            this.isInMiddle = true;
        }
		// Move chest back	
		public void MoveBack()
        {
            this.transform.position = this.originalPosition;
            this.lerpBack = false;
        }
		// Start the process of moving the chest back
		public void StartMovingBack()
        {
            // Clearing isInMiddle first lets callers see that the chest has left as soon as the
            // glide back begins.
            this.isInMiddle = false;
            this.lerpBack = true;
        }
		// Pick a chest
		public void PickThisChest()
        {
            // isInMiddle becomes true only later, when Update reaches the target.
            this.lerpToMiddle = true;
			SoundManager.instance.PlaySound( "chest_select", 1f, 128 );
        }
		// Set the treasure that the chest holds
		public void SetTreasure(ChestHandler.ChestContent content, bool isJackpot)
        {
            this.myContent = content;
			this.myIsJackpot = isJackpot;

			// Example: with ChapterIndex 3 in the chapter's last level, chapter becomes 2; a
			// chapterMultiplication of 1.5 gives 3, so a value of 100 becomes 300.
			int chapter = GamePlayerStats.ChapterIndex;

			if( GamePlayerStats.InLastLevelInChapter ) 
				chapter--;

			float multiplier = myContent.chapterMultiplication * chapter;

			// The zero test uses the truncated multiplier but the product uses the float. A
			// multiplier of 0.4 leaves the value unchanged, and 1.5 turns 100 into 150.
			if( (int)multiplier != 0 )
			    myContent.value = (int)( myContent.value * multiplier );
        }

        // Set's information on the information panel
        public void SetPanelInfo(Sprite contentImage, Sprite contentBackgroundImage, string contentText)
        {
            this.panelImage.sprite = contentImage;
            this.panelBackground.sprite = contentBackgroundImage;
            this.panelText.text = contentText;
        }

		// Opens the chest
		public void OpenChest()
        {
            // Resources are added when opening starts, before the animation and sounds.
            AwardResources();
            this.myAnimator.SetBool("Open", true);
            this.isOpening = true;
            AchivementPollingStation.instance.IncreaseAchivemenCounter(eAchivementType.ChestOpend);
        }
		// Plays the chest opening particles and sound
		public void PlayOpeningParticles() 
		{
			this.openingEmitter.Play();

			ChestHandler chestHandler = GetComponentInParent<ChestHandler>();

			// The counter is shared by sibling chests. The first chest to get here plays the
			// sound, and any chest that arrives while the counter is non-zero stays silent.
			if(chestHandler.numberOfChestsOpeningRightNow == 0)
			{
				SoundManager.instance.PlaySound( this.openingSound, 1f, 128 );
				chestHandler.numberOfChestsOpeningRightNow++;
				StartCoroutine(CheckSound(chestHandler));
			}
		}
		// Decrements the counter so that a chest sound can play again shortly after
		private IEnumerator CheckSound(ChestHandler cc)
		{
			// Within this 0.02 s window, sound requests from other chests are dropped, so chests
			// opening together produce one sound.
			yield return new WaitForSeconds(0.02f);
			cc.numberOfChestsOpeningRightNow--;
		}
		// Plays the jackpot sound if needed and marks the chest as opened
		public void PlayOpenedParticles() 
		{
			ChestHandler chestHandler = GetComponentInParent<ChestHandler>();

			// The jackpot sound needs both the jackpot flag and a free sound window.
			if(this.myIsJackpot && chestHandler.numberOfChestsOpeningRightNow == 0)
            {
                SoundManager.instance.PlaySound( this.jackpotSound, 1f, 128 );
                chestHandler.numberOfChestsOpeningRightNow++;
                StartCoroutine(CheckSound(chestHandler));
            }

			// Set whether or not a sound played.
			this.isOpened = true;
		}

		// Awards resources
		public void AwardResources()
        {
            // Content types with no case here add nothing. TECH adds stars.
            switch (this.myContent.content)
            {
                case ChestHandler.eContent.CASH:
                    GamePlayerStats.AddCash(this.myContent.value);
                    break;
                case ChestHandler.eContent.GOLD:
                    GamePlayerStats.AddGold(this.myContent.value);
                    break;
                case ChestHandler.eContent.RUBIES:
                    GamePlayerStats.AddRubies(this.myContent.value);
                    break;
                case ChestHandler.eContent.TECH:
                    GamePlayerStats.AddStars(this.myContent.value);
                    break;
				case ChestHandler.eContent.AIR_STRIKE:
					GamePlayerStats.AirStrikeCount += this.myContent.value;
					break;
				case ChestHandler.eContent.ADD_MARKER:
					GamePlayerStats.AddMarkersCount += this.myContent.value;
					break;
				case ChestHandler.eContent.DAMAGE_BOOST:
					GamePlayerStats.DamageBoostCount += this.myContent.value;
					break;
				case ChestHandler.eContent.FOLLOW_TARGET:
					GamePlayerStats.FollowTargetCount += this.myContent.value;
					break;
				case ChestHandler.eContent.WOLF_PACK:
					GamePlayerStats.WolfPackCount += this.myContent.value;
					break;
				case ChestHandler.eContent.PENETRATING_BULLET:
					GamePlayerStats.PenetratingBulletCount += this.myContent.value;
					break;			
			}
        }
		// Plays the adding resources sound and updates the jackpot representation
		public void GiveTreasure()
        {
            ChestHandler chestHandler = GetComponentInParent<ChestHandler>();

            if (chestHandler.numberOfChestsOpeningRightNow == 0)
            {
				SoundManager.instance.PlaySound( this.addingResourcesSound, 1f, 128 );
                chestHandler.numberOfChestsOpeningRightNow++;
                StartCoroutine(CheckSound(chestHandler));
            }

            // Reads the handler from the immediate parent only, unlike the GetComponentInParent
            // lookups above.
            transform.parent.GetComponent<ChestHandler>().UpdateJackpotRepresentation();
        }

        public void ShowPanel()
        {
            // The panel only grows in Update while no glide is running.
            this.showPanel = true;
        }
    }
}
