/// <summary>
/// Four directions whose values follow declaration order: Right 0, Left 1, Up 2, Down 3.
/// </summary>
public enum Arrow
{
	Right,
	Left,
	Up,
	Down
}
