/*
 * Base behaviour for an animated menu panel whose Animator bool IsOpen opens or closes it. Each
 * frame, its CanvasGroup takes input only while the Animator's layer 0 is in the Open state. Awake
 * caches components, can stretch the panel over its anchors, and picks up an optional
 * Activate3DGameObject whose children SetMenuItemState toggles as a group.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    protected Animator _animator;
    protected CanvasGroup _canvasGroup;
    public Activate3DGameObject _activate3DGameObject;

    [HideInInspector]
    public bool IsPinchPoint;
    [HideInInspector]
    public int backButtonPressedCount;

    [SerializeField]
    private bool resetRectOffsetAtAwake = true;

    public bool IsOpen
    {
        get
        {
            return _animator.GetBool("IsOpen");
        }
        set
        {
            _animator.SetBool("IsOpen", value);
        }
    }

    protected virtual void Start()
    {

    }

    public void Awake()
    {
        _animator = GetComponent<Animator>(); //Get the menu animator
        _canvasGroup = GetComponent<CanvasGroup>();

        RectTransform rectTransform = GetComponent<RectTransform>(); //Get Rect

        // Zero offsets make the rect match its anchors exactly, so with stretched anchors the
        // panel fills its parent.
        if (resetRectOffsetAtAwake)
        {
            rectTransform.offsetMin = new Vector2(0, 0);
            rectTransform.offsetMax = new Vector2(0, 0);
        }

        if (GetComponent<Activate3DGameObject>())
            _activate3DGameObject = GetComponent<Activate3DGameObject>();
    }

    protected virtual void Update()
    {
        if (_animator != null)
        {
            // Clicks and raycasts are allowed only while layer 0's current state is named Open;
            // any other state blocks them.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Open"))
            {
                _canvasGroup.interactable = true;
                _canvasGroup.blocksRaycasts = true;
            }
            else
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
            }
        }
        else
        {
            // Without an Animator, the menu is always interactive.
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
        }
    }

    public void SetMenuItemState()
    {
        if (_activate3DGameObject)
        {
            // The first child decides the direction: if it is active, every child is turned off,
            // otherwise every child is turned on, so mixed states become uniform.
            if (_activate3DGameObject.myChildren[0].activeSelf)
            {
                foreach (GameObject child in _activate3DGameObject.myChildren)
                {
                    child.SetActive(false);
                }
            }
            else
            {
                foreach (GameObject child in _activate3DGameObject.myChildren)
                {
                    child.SetActive(true);
                }
            }
        }
    }
}
