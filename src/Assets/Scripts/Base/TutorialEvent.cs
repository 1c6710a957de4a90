/// <summary>
/// Kinds of tutorial step; both names recur as TutorialState members.
/// </summary>
public enum TutorialEvent
{
	SHOW_TEXT,
	WAIT_FOR_SCROLL_TEXT
}
