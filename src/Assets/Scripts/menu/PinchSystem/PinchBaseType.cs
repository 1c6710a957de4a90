/*
 * Defines the configurable base for a pinch point, a store offer with limits on how often it may
 * be shown and bought. Designers set the title, offer, sprite, counts and delays, while hidden
 * fields track the runtime show and buy history. Init must run before PlayerPrefsFields is used.
 * It pairs short keys with four of those history fields, resets all history, and only then calls
 * the subclass's Start. Subclasses decide eligibility in Check, handle suppression in
 * PreventFromHappening, and supply the base name for their stored preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using tactical.utility;
using UnityEngine;
using UnityEngine.UI;

namespace tactical.menu.pinch
{
    public abstract class PinchBaseType : ScriptableObject
    {
        [Header("Title of the Pinchpoint")]
        [Tooltip("Title of the Pinchpoint")]
        public string Title = "Pinch point title";

        [Header("Name of the offer we want to give the player, need to match a product in StoreProductInfo & Voxelbusters Billing in NPSettings")]
        [Tooltip("Name of the offer we want to give the player, need to match a product in StoreProductInfo & Voxelbusters Billing in NPSettings")]
        public string OfferName = "offer_airstrike";

        [Header("Sprite of the offer")]
        [Tooltip("Sprite of the offer")]
        public Sprite OfferSprite;

        [Header("If true, this pinch point can't happen after a delay. Useful for responses to player action.")]
        [Tooltip("If true, this pinch point can't happen after a delay. Useful for responses to player action.")]
        public bool MustHappenImmediately;

        [Space]
        [Header("How many times can this be shown to the player? If it's bought, buyableTimes could supersede this")]
        [Tooltip("How many times can this be shown to the player? If it's bought, buyableTimes could supersede this")]
        public int ShowableTimes = 4;

        [Header("How many minutes must pass between this pinch point appears and this pinch point appears again.")]
        [Tooltip("How many minutes must pass between this pinch point appears and this pinch point appears again.")]
        public float ShowableDelay = 60;

        [Header("How many times can this be shown each session? Useful for offline time pinch point.")]
        [Tooltip("How many times can this be shown each session? Useful for offline time pinch point.")]
        public int ShowableTimesPerSession = 4;

        [Header("How many times can this be bought? 0 means it will never be shown.")]
        [Tooltip("How many times can this be bought? 0 means it will never be shown.")]
        public int BuyableTimes = 1;

        [Header("How many minutes must pass between this pinch point is bought and this pinch point appears again?")]
        [Tooltip("How many minutes must pass between this pinch point is bought and this pinch point appears again?")]
        public float BuyableDelay = 60;

        [Header("If true, this pinch point will not happen within a certain time specified by PinchSystem.")]
        [Tooltip("If true, this pinch point will not happen within a certain time specified by PinchSystem.")]
        public bool RespectsGlobalDelay = true;

        /// <summary>
        /// DateTime.MinValue, as set in Init, means the offer has not been shown yet.
        /// </summary>
        [HideInInspector]
        public DateTime LastShowTime;

        [HideInInspector]
        public DateTime LastBuyTime;
        
        [HideInInspector]
        public int ShowedTimes;

        [HideInInspector]
        public int BoughtTimes;

        /// <summary>
        /// Left out of PlayerPrefsFields, so it only counts the current session.
        /// </summary>
        [HideInInspector]
        public int ShowedTimesThisSession;

        /// <summary>
        /// Each entry pairs a short key with the field chosen by its lambda, so the value can be
        /// read or written by reflection. It is null until Init runs.
        /// </summary>
        public List<KeyValuePair<string, FieldInfo>> PlayerPrefsFields;

        public abstract String PlayerPrefsBaseName { get; }

        protected abstract void Start();

        public abstract bool Check();

        public abstract void PreventFromHappening();

        public void Init()
        {
            // Only the last show time, last buy time and the show and buy counts are listed here.
            PlayerPrefsFields = new List<KeyValuePair<string, FieldInfo>>
                                {
                                    new KeyValuePair<string, FieldInfo>("LST", Reflection.GetFieldInfo<PinchBaseType, DateTime>(c => c.LastShowTime)),
                                    new KeyValuePair<string, FieldInfo>("LBT", Reflection.GetFieldInfo<PinchBaseType, DateTime>(c => c.LastBuyTime)),
                                    new KeyValuePair<string, FieldInfo>("ST", Reflection.GetFieldInfo<PinchBaseType, int>(c => c.ShowedTimes)),
                                    new KeyValuePair<string, FieldInfo>("BT", Reflection.GetFieldInfo<PinchBaseType, int>(c => c.BoughtTimes)),
                                };
            LastShowTime = DateTime.MinValue;
            LastBuyTime = DateTime.MinValue;
            BoughtTimes = 0;
            ShowedTimes = 0;
            ShowedTimesThisSession = 0;

            // Called last so that the subclass starts with the key list built and all counters at
            // zero.
            Start();
        }

        /// <summary>
        /// Returns 0 unless a subclass overrides it.
        /// </summary>
        public virtual int GetKind()
        {
            return (0);
        }
    }
}
