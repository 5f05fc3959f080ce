/*
 * The three coordinate axes X, Y and Z.
 */
namespace JalvaRel.Engine.Components
{
	public enum Axis
	{
		X,
		Y,
		Z
	}
}
