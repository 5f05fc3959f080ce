/*
 * Camera control modes: inspect, walk around, or fixed position.
 */
namespace JalvaRel.Engine
{
	public enum CameraMode
	{
		Inspect,
		WalkAround,
		FixedPosition,
	}
}
