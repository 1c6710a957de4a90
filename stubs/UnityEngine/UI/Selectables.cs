// Stand-in for UnityEngine.UI (Unity's UI package, not rebuilt): buttons, toggles, sliders, input fields; they keep values and call their listeners.
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f), pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f
        };
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        // interactable, and no enclosing CanvasGroup forbids it
        public bool IsInteractable()
        {
            if (!interactable) return false;
            foreach (var cg in GetComponentsInParent<CanvasGroup>())
            {
                if (cg.enabled && !cg.interactable) return false;
                if (cg.enabled && cg.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here; Unity's Button ignores all but the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal Toggle[] Toggles() => EngineHost.SceneObjects.Where(g => g != null).SelectMany(g => g.GetComponents<Toggle>()).Where(t => t.group == this && t.IsActive()).ToArray();
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        public ToggleGroup group;
        bool on;
        public bool isOn
        {
            get => on;
            set
            {
                bool grouped = group != null && group.IsActive() && IsActive();
                if (grouped && !value && !group.allowSwitchOff && !group.Toggles().Any(t => t != this && t.on)) value = true;
                if (on == value) return;
                on = value;
                if (grouped && on) foreach (var t in group.Toggles()) if (t != this && t.on) t.isOn = false;
                onValueChanged.Invoke(on);
            }
        }
        /// <summary>
        /// Any pointer button toggles here; Unity's Toggle ignores all but the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class Slider : Selectable
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public RectTransform fillRect;
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        float v;
        public float value
        {
            get => wholeNumbers ? Mathf.Round(v) : v;
            set
            {
                float n = Mathf.Clamp(value, Mathf.Min(minValue, maxValue), Mathf.Max(minValue, maxValue));
                if (wholeNumbers) n = Mathf.Round(n);
                if (v == n) return;
                // The fillRect is never resized here, unlike Unity's Slider, which stretches it to
                // the value.
                v = n;
                onValueChanged.Invoke(n);
            }
        }
    }

    public class InputField : Selectable
    {
        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        string t = "";
        public string text
        {
            get => t;
            set
            {
                string n = value ?? "";
                if (t == n) return;
                t = n;
                if (textComponent != null) textComponent.text = n;
                onValueChanged.Invoke(n);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public Vector2 normalizedPosition, velocity;
        /// <summary>
        /// This only stores the number here; Unity's ScrollRect also moves the content rect to
        /// match.
        /// </summary>
        public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition = new Vector2(Mathf.Clamp01(value), normalizedPosition.y); }
        public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition = new Vector2(normalizedPosition.x, Mathf.Clamp01(value)); }
    }

    public abstract class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f), spacing;
    }
}
