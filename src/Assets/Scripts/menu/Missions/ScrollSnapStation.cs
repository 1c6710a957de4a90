/*
 * Snaps a horizontal ScrollRect to whole pages, with one page per child of its content. Reset
 * counts the pages and jumps to the starting page. While the user is not dragging, Update eases
 * toward the current page. OnEndDrag picks the page nearest to where the drag ended.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollSnapStation : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
	[SerializeField]
	private int startingPage = 0;
	[SerializeField]
	private float snapSpeed = 10f;

	private ScrollRect scrollRect;
	private int pageCount;
	private int currentPage;
	private bool dragging;

	void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();
	}

	public void Reset()
	{
		if (scrollRect == null)
		{
			scrollRect = GetComponent<ScrollRect>();
		}
		// pageCount changes only here, so Reset must run again after the content's children
		// change; until it has run, Update does nothing.
		pageCount = scrollRect.content ? scrollRect.content.childCount : 0;
		currentPage = Mathf.Clamp(startingPage, 0, Mathf.Max(0, pageCount - 1));
		scrollRect.velocity = Vector2.zero;
		scrollRect.horizontalNormalizedPosition = PagePosition(currentPage);
	}

	float PagePosition(int page)
	{
		// Maps a page to a normalized position: with 5 pages, page 2 gives 2/4 = 0.5; with one
		// page or none, the position is 0.
		return pageCount > 1 ? (float)page / (pageCount - 1) : 0f;
	}

	void Update()
	{
		if (dragging || pageCount < 2)
		{
			return;
		}
		scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, PagePosition(currentPage), Mathf.Clamp01(Time.unscaledDeltaTime * snapSpeed));
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		dragging = true;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		dragging = false;
		if (pageCount > 1)
		{
			// Rounds to the nearest page: position 0.6 across 5 pages gives 2.4, so page 2.
			currentPage = Mathf.Clamp(Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * (pageCount - 1)), 0, pageCount - 1);
		}
	}
}
