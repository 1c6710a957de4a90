// Stand-in for UnityEngine.UI.Extensions (Unity UI Extensions, not rebuilt): components that keep their values and call their listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points = new Vector2[2];
    }

    public class BestFitOutline : Outline { }

    // press, hold and release events of a selectable; held fires once a frame while the button is down
    public class UISelectableExtension : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [System.Serializable] public class UIButtonEvent : UnityEvent<PointerEventData.InputButton> { }
        public UIButtonEvent OnButtonPress = new UIButtonEvent(), OnButtonRelease = new UIButtonEvent(), OnButtonHeld = new UIButtonEvent();
        bool pressed;
        PointerEventData heldData;
        public void OnPointerDown(PointerEventData eventData) { OnButtonPress.Invoke(eventData.button); pressed = true; heldData = eventData; }
        public void OnPointerUp(PointerEventData eventData) { OnButtonRelease.Invoke(eventData.button); pressed = false; heldData = null; }
        void Update() { if (pressed && heldData != null) OnButtonHeld.Invoke(heldData.button); }
    }
}
