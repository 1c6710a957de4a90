// Stand-in for UnityEngine.EventSystems (the Unity engine, not rebuilt): the event system, pointer data and handler interfaces.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        protected readonly EventSystem eventSystem;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button;
        public Vector2 position;
    }

    // The event system also does the input module's part: each frame a new press (the touches, else the left mouse button) on a
    // raycast-target Graphic selects its Selectable and sends pointer down; moving past pixelDragThreshold begins a drag; the release
    // sends pointer up, ends the drag, and clicks when it ends over the pressed object.
    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSet;
        public int pixelDragThreshold = 10;
        GameObject selected;
        readonly Dictionary<int, Press> presses = new Dictionary<int, Press>();
        class Press { public PointerEventData data; public GameObject down, click, drag; public Vector2 start; public bool dragging; }

        public static EventSystem current
        {
            get => currentSet != null && currentSet.enabled && currentSet.gameObject.activeInHierarchy ? currentSet
                : (currentSet = EngineHost.SceneObjects.Where(g => g != null && g.activeInHierarchy).Select(g => g.GetComponent<EventSystem>()).FirstOrDefault(e => e != null && e.enabled));
            set => currentSet = value;
        }
        public GameObject currentSelectedGameObject => selected != null ? selected : null;
        /// <summary>
        /// Only the field is set in this stub, whereas Unity's SetSelectedGameObject also sends
        /// OnDeselect to the previous selection and OnSelect to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) => selected = go;

        // a pointer is over a GameObject when an active raycast-target Graphic under a Canvas covers its screen position
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 p;
            if (pointerId < 0 && Application.isMobilePlatform) return false; // a touch device's input module tracks no mouse pointer
            if (pointerId < 0) p = Input.mousePosition;
            else
            {
                var t = Input.touches.Where(x => x.fingerId == pointerId).ToArray();
                if (t.Length == 0) return false;
                p = t[0].position;
            }
            return UI.Graphic.RaycastAll(p).Any();
        }

        static GameObject Handler<T>(GameObject g) where T : class
        {
            for (var t = g != null ? g.transform : null; t != null; t = t.parent)
                if (t.gameObject.GetComponents<Component>().Any(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))) return t.gameObject;
            return null;
        }
        static void Send<T>(GameObject g, System.Action<T> call) where T : class
        {
            if (g != null) foreach (var h in g.GetComponents<Component>().OfType<T>().ToArray()) call(h);
        }
        // the topmost hit: the one drawn last, i.e. latest in hierarchy order
        static GameObject Hit(Vector2 p)
        {
            List<int> Key(Transform t) { var k = new List<int>(); for (; t != null; t = t.parent) k.Insert(0, t.GetSiblingIndex()); return k; }
            int Cmp(List<int> x, List<int> y) { for (int i = 0; i < x.Count && i < y.Count; i++) if (x[i] != y[i]) return x[i].CompareTo(y[i]); return x.Count.CompareTo(y.Count); }
            GameObject best = null; List<int> bestKey = null;
            foreach (var g in UI.Graphic.RaycastAll(p)) { var k = Key(g.transform); if (bestKey == null || Cmp(k, bestKey) > 0) { best = g.gameObject; bestKey = k; } }
            return best;
        }

        void Update()
        {
            if (current != this) return;
            if (Input.touchCount > 0)
                foreach (var t in Input.touches)
                    Pointer(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            else
                Pointer(-1, Input.mousePosition, Input.GetKeyDown(KeyCode.Mouse0), Input.GetKeyUp(KeyCode.Mouse0));
        }

        void Pointer(int id, Vector2 pos, bool pressed, bool released)
        {
            if (pressed)
            {
                var hit = Hit(pos);
                var pr = new Press { data = new PointerEventData(this) { position = pos }, start = pos, down = Handler<IPointerDownHandler>(hit), click = Handler<IPointerClickHandler>(hit), drag = Handler<IBeginDragHandler>(hit) ?? Handler<IEndDragHandler>(hit) };
                presses[id] = pr;
                SetSelectedGameObject(Handler<UI.Selectable>(hit));
                Send<IPointerDownHandler>(pr.down, h => h.OnPointerDown(pr.data));
            }
            if (!presses.TryGetValue(id, out var p)) return;
            p.data.position = pos;
            // Only begin-drag and end-drag are sent in this stub, whereas Unity's input module
            // also sends OnDrag to an IDragHandler on every move during a drag.
            if (!p.dragging && p.drag != null && (pos - p.start).magnitude >= pixelDragThreshold) { p.dragging = true; Send<IBeginDragHandler>(p.drag, h => h.OnBeginDrag(p.data)); }
            if (!released) return;
            presses.Remove(id);
            Send<IPointerUpHandler>(p.down, h => h.OnPointerUp(p.data));
            if (p.dragging) Send<IEndDragHandler>(p.drag, h => h.OnEndDrag(p.data));
            if (p.click != null && Handler<IPointerClickHandler>(Hit(pos)) == p.click) Send<IPointerClickHandler>(p.click, h => h.OnPointerClick(p.data));
        }
    }
}
