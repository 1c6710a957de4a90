/*
 * A pinch point that triggers when a counter reaches a threshold, with one instance per Kind. The
 * counter is saved under "NC", and showing or preventing the pinch point sets it back to zero.
 */
using System.Collections.Generic;
using System.Reflection;
using tactical.utility;

namespace tactical.menu.pinch
{
    public class PinchTypeNumber : PinchBaseType
    {
        public enum Kind
        {
            LoseStreak,
            WinStreak,
            BoughtProducts,
            EnterStore,
            DeclinedBuying,
            SpamUpgrade
        }

        public Kind NumberKind;

        public int NumTrigger = 3;

        [UnityEngine.HideInInspector]
        public int NumCurrent;

        public override string PlayerPrefsBaseName
        {
            // The enum name is the key prefix, for example "PinchWinStreak"; two instances with
            // the same Kind would share saved keys.
            get { return "Pinch" + NumberKind; }
        }

        protected override void Start()
        {
            NumCurrent = 0;
            PlayerPrefsFields.Add(new KeyValuePair<string, FieldInfo>("NC", Reflection.GetFieldInfo<PinchTypeNumber, int>(c => c.NumCurrent)));
        }

        public override bool Check()
        {
            // With NumTrigger 3, the counts 0, 1 and 2 do not trigger, while 3 or more does.
            return NumCurrent >= NumTrigger;
        }

        public override void PreventFromHappening()
        {
            NumCurrent = 0;
        }

        public override int GetKind()
        {
            // Returns the enum value, so GetPinch<PinchTypeNumber>(Kind.X) finds the matching
            // instance.
            return (int)NumberKind;
        }
    }
}
