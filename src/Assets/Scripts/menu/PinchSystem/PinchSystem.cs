/*
 * Picks which pinch point to show through the store menu and when, and keeps the counters of every
 * pinch point in one text value on GamePlayerStats. Awake keeps a single instance and restores
 * each pinch point's saved fields and its count of shows this session. Once the tutorial is done,
 * Update walks the list in priority order and shows the first triggered pinch point that CanShow
 * allows. While one is open, Update waits until the menu is free and then closes it. Each show,
 * close and debug reset rewrites the saved text through SaveToCloud.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using tactical.gamemode;
using tactical.menu.store;
using UnityEngine;

namespace tactical.menu.pinch
{
    public class PinchSystem : MonoBehaviour
    {
        public static PinchSystem Instance;

        [Header("Pinch points the system checks, in order of priority")]
        [SerializeField]
        private PinchBaseType[] pinchPoints = new PinchBaseType[0];

        [Header("Minutes that must pass between two pinch points that respect the global delay")]
        [SerializeField]
        private float globalDelay = 10.0f;

        /// <summary>
        /// These are static so the global delay and the per-session counts outlive this object.
        /// With DateTime.MinValue, the minutes since it are huge, so the first delay check passes.
        /// </summary>
        private static DateTime lastPinchTime = DateTime.MinValue;
        private static readonly Dictionary<string, int> sessionShows = new Dictionary<string, int>();

        private PinchBaseType currentPinch;

        void Awake()
        {
            // A second instance destroys itself before it touches any pinch point, so the list is
            // initialized and loaded only by the instance that stays.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);

            foreach (PinchBaseType pinch in pinchPoints)
            {
                // Init runs before Load, so any field without a saved key keeps whatever Init left
                // in it.
                pinch.Init();
                Load(pinch);
                int shows;
                // For a name not shown yet this session, TryGetValue leaves shows at 0.
                sessionShows.TryGetValue(pinch.PlayerPrefsBaseName, out shows);
                pinch.ShowedTimesThisSession = shows;
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        void Update()
        {
            MenuManager menuManager = MenuManager.Instance;
            // No pinch point is handled until a MenuManager exists and the menu tutorial is
            // finished.
            if (menuManager == null || !MenuTutorial.TutorialDoneStatic())
            {
                return;
            }

            bool menuFree = !menuManager.IsShowingPopup && !MenuManager.IsVoxelBusterPopupActive;
            if (currentPinch != null)
            {
                // An open pinch point counts as closed once no popup is showing; nothing else is
                // checked until then.
                if (menuFree)
                {
                    OnClosePinchPoint();
                }
                return;
            }

            foreach (PinchBaseType pinch in pinchPoints)
            {
                if (!pinch.Check())
                {
                    continue;
                }

                // A triggered pinch point that cannot be shown (busy menu, no store menu, or
                // CanShow refusing) keeps its trigger and is tried again on a later frame.
                if (menuFree && PinchPointStoreMenu.Instance != null && CanShow(pinch))
                {
                    Show(menuManager, pinch);
                    return;
                }

                // A pinch point marked MustHappenImmediately is cleared here instead, so it is not
                // shown late.
                if (pinch.MustHappenImmediately)
                {
                    pinch.PreventFromHappening();
                }
            }
        }

        bool CanShow(PinchBaseType pinch)
        {
            DateTime now = DateTime.Now;
            // Every limit must pass. For example, with globalDelay 10 and the last pinch point 4
            // minutes ago, 4 < 10, so a pinch point with RespectsGlobalDelay waits; one without it
            // skips that check.
            return pinch.BoughtTimes < pinch.BuyableTimes
                && pinch.ShowedTimes < pinch.ShowableTimes
                && pinch.ShowedTimesThisSession < pinch.ShowableTimesPerSession
                && MinutesSince(pinch.LastShowTime, now) >= pinch.ShowableDelay
                && MinutesSince(pinch.LastBuyTime, now) >= pinch.BuyableDelay
                && (!pinch.RespectsGlobalDelay || MinutesSince(lastPinchTime, now) >= globalDelay);
        }

        static double MinutesSince(DateTime time, DateTime now)
        {
            return (now - time).TotalMinutes;
        }

        void Show(MenuManager menuManager, PinchBaseType pinch)
        {
            currentPinch = pinch;
            // LastShowTime and the global last-pinch time get the same instant.
            lastPinchTime = pinch.LastShowTime = DateTime.Now;
            pinch.ShowedTimes++;
            pinch.ShowedTimesThisSession++;
            sessionShows[pinch.PlayerPrefsBaseName] = pinch.ShowedTimesThisSession;
            // Clears the trigger so the same condition does not fire again right after this show
            // is closed.
            pinch.PreventFromHappening();

            menuManager.ShowPinchPoint();
            PinchPointStoreMenu.SetMenuContents(pinch);
            SaveToCloud();
        }

        public void OnClosePinchPoint()
        {
            currentPinch = null;
            SaveToCloud();
        }

        public T GetPinch<T>(Enum kind) where T : PinchBaseType
        {
            // Convert.ToInt32 takes the enum's numeric value, which is compared with GetKind; for
            // example, PinchTypeNumber.Kind.EnterStore is 3.
            return GetPinch<T>(Convert.ToInt32(kind));
        }

        public T GetPinch<T>(int kind) where T : PinchBaseType
        {
            // Returns the first pinch point that is a T with that kind, or null. A kind only needs
            // to be unique within one type, because GetKind returns indices for some types and
            // enum values for others.
            foreach (PinchBaseType pinch in pinchPoints)
            {
                T typed = pinch as T;
                if (typed != null && typed.GetKind() == kind)
                {
                    return typed;
                }
            }
            return null;
        }

        public void SaveToCloud()
        {
            // Writes one flat object whose keys are the base name plus the field key. For example,
            // a WinStreak PinchTypeNumber with NumCurrent 2 adds "PinchWinStreakNC":2.
            StringBuilder json = new StringBuilder("{");
            foreach (PinchBaseType pinch in pinchPoints)
            {
                foreach (KeyValuePair<string, FieldInfo> field in pinch.PlayerPrefsFields)
                {
                    object value = field.Value.GetValue(pinch);
                    // A DateTime becomes its ticks and a bool becomes 1 or 0; any other value is
                    // unboxed as an int. Load reverses this based on the field's type.
                    long number = value is DateTime ? ((DateTime)value).Ticks : value is bool ? ((bool)value ? 1 : 0) : (int)value;
                    // A comma is written only once something follows the opening brace, so the
                    // first entry has none.
                    json.Append(json.Length > 1 ? "," : "").Append('"').Append(pinch.PlayerPrefsBaseName).Append(field.Key).Append("\":").Append(number);
                }
            }
            GamePlayerStats.pinchData = json.Append('}').ToString();
        }

        void Load(PinchBaseType pinch)
        {
            Dictionary<string, long> saved = new Dictionary<string, long>();
            // Parsing expects keys and values without commas or colons. Null data becomes one
            // empty entry, which fails the pair test and is skipped.
            foreach (string entry in (GamePlayerStats.pinchData ?? "").Trim('{', '}', ' ').Split(','))
            {
                string[] pair = entry.Split(':');
                long number;
                if (pair.Length == 2 && long.TryParse(pair[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    // If a key appears more than once, the later entry overwrites the earlier one.
                    saved[pair[0].Trim().Trim('"')] = number;
                }
            }

            foreach (KeyValuePair<string, FieldInfo> field in pinch.PlayerPrefsFields)
            {
                long number;
                // A key missing from the saved text leaves the field as it is.
                if (!saved.TryGetValue(pinch.PlayerPrefsBaseName + field.Key, out number))
                {
                    continue;
                }

                Type type = field.Value.FieldType;
                // new DateTime(ticks) restores the saved instant; any nonzero number reads back as
                // true.
                field.Value.SetValue(pinch, type == typeof(DateTime) ? new DateTime(number) : type == typeof(bool) ? (object)(number != 0) : (int)number);
            }
        }

        /// <summary>
        /// Runs every pinch point through Init again, forgets the session counts and the global
        /// delay, then saves, so the stored text is replaced as well.
        /// </summary>
        public void DebugResetAllPinchPoints()
        {
            foreach (PinchBaseType pinch in pinchPoints)
            {
                pinch.Init();
            }
            sessionShows.Clear();
            lastPinchTime = DateTime.MinValue;
            currentPinch = null;
            SaveToCloud();
        }
    }
}
