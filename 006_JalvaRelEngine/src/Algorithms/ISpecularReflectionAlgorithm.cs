/*
 * Specular intensity from normal, observer direction, light and exponent.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
	public interface ISpecularReflectionAlgorithm
	{
		float Specular(Vector3 normal, Vector3 observerDir, Vector3 light, float power);
	}
}
