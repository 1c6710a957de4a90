/*
 * A pinch point that triggers while its Cleared flag is set, with one instance per level id.
 * Cleared is saved under the field key "C".
 */
using System.Collections.Generic;
using System.Reflection;
using tactical.utility;

namespace tactical.menu.pinch
{
    public class PinchTypeLevelClear : PinchBaseType
    {
        public int LevelId;

        [UnityEngine.HideInInspector]
        public bool Cleared;

        public override string PlayerPrefsBaseName
        {
            // The id keeps each level's saved keys apart; for example, level 7 saves Cleared as
            // "PinchLevelClear7C".
            get { return "PinchLevelClear" + LevelId; }
        }

        protected override void Start()
        {
            Cleared = false;
            PlayerPrefsFields.Add(new KeyValuePair<string, FieldInfo>("C", Reflection.GetFieldInfo<PinchTypeLevelClear, bool>(c => c.Cleared)));
        }

        public override bool Check()
        {
            return Cleared;
        }

        public override void PreventFromHappening()
        {
            // Resetting the flag ends the trigger until other code sets Cleared again.
            Cleared = false;
        }

        public override int GetKind()
        {
            return LevelId;
        }
    }
}
