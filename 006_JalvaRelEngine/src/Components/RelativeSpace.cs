/*
 * Chooses between world space and camera space.
 */
namespace JalvaRel.Engine.Components
{
	public enum RelativeSpace
	{
		World,
		Camera
	}
}
