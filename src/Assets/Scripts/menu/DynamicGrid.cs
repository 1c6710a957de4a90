/*
 * Sizes the cells of the GridLayoutGroup on this object from its RectTransform, after a short
 * delay so the rect has a measured size: width less three spacings split into fifths, height less
 * two spacings into thirds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class DynamicGrid : MonoBehaviour {
    [SerializeField] private RectTransform myRect = null;
    [SerializeField] private GridLayoutGroup mygrid = null;

    void Start()
    {
        StartCoroutine(SetCellSize());
    }

    IEnumerator SetCellSize()
    {
        yield return new WaitForSeconds(.001f);
        myRect = gameObject.GetComponent<RectTransform>();
        mygrid = gameObject.GetComponent<GridLayoutGroup>();

        // Example: a rect 1000 wide with x spacing 10 gives cells (1000 - 30) / 5 = 194 wide.
        float width = (myRect.rect.width - mygrid.spacing.x * 3) / 5;
        float height = (myRect.rect.height - mygrid.spacing.x * 2) / 3;
        mygrid.cellSize = new Vector2(width, height);
        yield return null;
    }
}
