// Stand-in for UnityEngine.UI (Unity's UI package, not rebuilt): graphics (Text, Image, RawImage, effects); they keep their values and draw nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        // the active raycast targets whose screen rectangle holds the point, as a GraphicRaycaster finds them
        internal static IEnumerable<Graphic> RaycastAll(Vector2 screen) =>
            EngineHost.SceneObjects.Where(g => g != null && g.activeInHierarchy).SelectMany(g => g.GetComponents<Graphic>())
                .Where(g => g.enabled && g.raycastTarget && g.Blocks() && g.Covers(screen));

        bool Blocks()
        {
            foreach (var cg in GetComponentsInParent<CanvasGroup>())
            {
                if (!cg.enabled) continue;
                if (!cg.blocksRaycasts) return false;
                if (cg.ignoreParentGroups) break;
            }
            return true;
        }
        bool Covers(Vector2 p)
        {
            var c = canvas; var rt = rectTransform;
            if (c == null || rt == null) return false;
            Rect r = rt.rect;
            Vector3 a = c.ToScreen(rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0))), b = c.ToScreen(rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0)));
            // The hit test uses the axis-aligned box between two transformed corners, so a rotated
            // rect covers more than itself, whereas Unity tests the point against the rotated
            // rectangle.
            return p.x >= Mathf.Min(a.x, b.x) && p.x <= Mathf.Max(a.x, b.x) && p.y >= Mathf.Min(a.y, b.y) && p.y <= Mathf.Max(a.y, b.y);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite, overrideSprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public struct UILineInfo { public int startCharIdx; }

    // lays text out in lines: explicit line breaks, and word wrap at the rect width when wrapping is on (glyphs about half the font size wide)
    public class TextGenerator
    {
        readonly Text owner;
        internal TextGenerator(Text t) { owner = t; }
        public IList<UILineInfo> lines
        {
            get
            {
                var res = new List<UILineInfo>();
                string s = System.Text.RegularExpressions.Regex.Replace(owner.text ?? "", "<[^>]*>", "");
                float w = owner.horizontalOverflow == HorizontalWrapMode.Wrap && owner.rectTransform != null ? owner.rectTransform.rect.width : float.MaxValue;
                // Each glyph is taken as half the font size wide, so 14-point text in a 70-wide
                // rect fits 10 characters a line, whereas Unity measures the font's real glyphs.
                int perLine = Mathf.Max(1, (int)(w / Mathf.Max(1f, owner.fontSize * 0.5f)));
                int start = 0;
                foreach (var para in s.Split('\n'))
                {
                    int len = 0, lineStart = start;
                    foreach (var word in para.Split(' '))
                    {
                        if (len > 0 && len + 1 + word.Length > perLine) { res.Add(new UILineInfo { startCharIdx = lineStart }); lineStart += len + 1; len = word.Length; }
                        else len += (len > 0 ? 1 : 0) + word.Length;
                    }
                    res.Add(new UILineInfo { startCharIdx = lineStart });
                    start += para.Length + 1;
                }
                return res;
            }
        }
    }

    public class Text : MaskableGraphic
    {
        public Text() { color = new Color(0.196f, 0.196f, 0.196f, 1f); }
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public TextGenerator cachedTextGenerator => new TextGenerator(this);
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }
    public class Outline : Shadow { }
}
