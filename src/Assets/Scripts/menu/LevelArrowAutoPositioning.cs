/*
 * Places this arrow just outside its parent rect, on the side given by arrowType, after a 0.2
 * second wait so both rects have their laid-out sizes. A last-mission arrow also gets its x scale
 * forced positive and a 28-unit nudge right. That fix is applied whenever SetIsLastMissionArrow is
 * called, and again after the delayed placement for right arrows.
 */
using System.Collections;
using UnityEngine;

public class LevelArrowAutoPositioning : MonoBehaviour {

    [SerializeField]
    private RectTransform parent = null;
    [SerializeField]
    private RectTransform arrow = null;
    [SerializeField]
    private Arrow arrowType;

    private bool isLastMissionArrow;
    /// <summary>
    /// Local x units added to a last-mission arrow's position.
    /// </summary>
    private readonly float lastMissionXOffset = 28f;

    void Awake()
    {
        isLastMissionArrow = false;
    }

    void Start()
    {
        StartCoroutine(SetArrowPosition());
    }

    IEnumerator SetArrowPosition(){
        yield return new WaitForSeconds(.2f);
        parent = this.transform.parent.gameObject.GetComponent<RectTransform>();
        arrow = this.gameObject.GetComponent<RectTransform>();

        float pWidth  = parent.rect.width / 2f;
        float pHeight = parent.rect.height / 2f;

        float aWidth  = arrow.rect.width / 2f;
        float aHeight = arrow.rect.height / 2f;


        // Example: a parent 400 wide and an arrow 60 wide put a right arrow at local x = 200 + 30
        // = 230.
        if(arrowType == Arrow.Right){
            arrow.localPosition = new Vector3(pWidth + aWidth, 0, 0);
            if (isLastMissionArrow)
            {
                LastMissionArrowFixPosition();
            }
        }
        else if(arrowType == Arrow.Left){
            arrow.localPosition = new Vector3(-1 * (pWidth + aWidth), 0, 0);
        }
        else if(arrowType == Arrow.Up){
            arrow.localPosition = new Vector3(0, pHeight + aHeight, 0);
        }
        else if(arrowType == Arrow.Down){
            arrow.localPosition = new Vector3(0, -1 * (pHeight + aHeight), 0);
        }
        yield return null;
    }



    public void SetIsLastMissionArrow()
    {
        isLastMissionArrow = true;
        // If this runs before the delayed placement, that placement resets the position and
        // reapplies the fix only for right arrows.
        LastMissionArrowFixPosition();
    }

    private void LastMissionArrowFixPosition()
    {
        Vector3 tempScale = arrow.localScale;
        // Abs clears a negative x scale, removing any horizontal flip.
        tempScale.x = System.Math.Abs(tempScale.x);
        arrow.localScale = tempScale;

        Vector3 tempPos = arrow.localPosition;
        tempPos.x += lastMissionXOffset;
        arrow.localPosition = tempPos;
    }
}
