/*
 * The two modes that MarkerSystem.GetRenderMode reports; CircleMode is its default.
 */
namespace tactical.markersystem
{
	public enum MarkerSystemRenderMode
	{
		CircleMode = 0,
		RectMode
	}
}
