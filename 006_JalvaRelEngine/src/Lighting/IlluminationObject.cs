/*
 * The two illumination object shapes: sphere and rectangle.
 */
namespace JalvaRel.Engine.Lighting
{
	public enum IlluminationObject
	{
		Sphere,
		Rectangle,
	}
}
