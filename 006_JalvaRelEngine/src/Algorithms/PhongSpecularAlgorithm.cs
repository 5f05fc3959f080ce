/*
 * Phong specular term: the observer direction's saturated dot with the normalized reflected light,
 * raised to power. The reflection formula holds only for a unit normal.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
	public class PhongSpecularAlgorithm : ISpecularReflectionAlgorithm
	{
		public float Specular(Vector3 normal, Vector3 observerDir, Vector3 light, float power = 200)
		{
			// Light reflected about the normal: 2*(normal·light)*normal - light.
			var ref_light = (normal * (2 * Vector3.Dot(normal, light)) - light).GetNormalized();
			var specular = (float)System.Math.Pow(Vector3.Dot(observerDir, ref_light).Saturate(), power);
			return specular;
		}
	}
}
