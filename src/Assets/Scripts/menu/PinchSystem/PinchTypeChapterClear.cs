/*
 * A pinch point that triggers while its Cleared flag is set, with one instance per chapter index.
 * Cleared is saved under the field key "C".
 */
using System.Collections.Generic;
using System.Reflection;
using tactical.utility;

namespace tactical.menu.pinch
{
    public class PinchTypeChapterClear : PinchBaseType
    {
        public int ChapterIndex;

        [UnityEngine.HideInInspector]
        public bool Cleared;

        public override string PlayerPrefsBaseName
        {
            // The index keeps each chapter's saved keys apart; for example, chapter 2 saves
            // Cleared as "PinchChapterClear2C".
            get { return "PinchChapterClear" + ChapterIndex; }
        }

        protected override void Start()
        {
            Cleared = false;
            PlayerPrefsFields.Add(new KeyValuePair<string, FieldInfo>("C", Reflection.GetFieldInfo<PinchTypeChapterClear, bool>(c => c.Cleared)));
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
            return ChapterIndex;
        }
    }
}
