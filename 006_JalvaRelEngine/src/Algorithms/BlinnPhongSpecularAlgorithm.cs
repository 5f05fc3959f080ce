/*
 * Blinn-Phong specular term: the normalized halfway vector of light and view, saturated-dotted
 * with the normal, raised to power.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
	public class BlinnPhongSpecularAlgorithm : ISpecularReflectionAlgorithm
	{
		public float Specular(Vector3 normal, Vector3 view, Vector3 light, float power = 200)
		{
			var halfwayVector = ((light + view) * 0.5f).GetNormalized();
			var specular = (float)System.Math.Pow(Vector3.Dot(normal, halfwayVector).Saturate(), power);
			return specular;
		}
	}
}
