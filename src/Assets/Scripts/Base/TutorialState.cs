/// <summary>
/// Tutorial progress: IDLE, the two TutorialEvent steps, then DONE.
/// </summary>
public enum TutorialState
{
	IDLE,
	SHOW_TEXT,
	WAIT_FOR_SCROLL_TEXT,
	DONE
}
