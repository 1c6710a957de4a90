/*
 * Six movement directions: three axes, each with a negative counterpart.
 */
namespace tactical.objects.vehicles {
	
	internal enum MoveAxis {
		FORWARD,
		RIGHT,
		UP,
		NEGATIVE_FORWARD,
		NEGATIVE_RIGHT,
		NEGATIVE_UP
	}
	
}
