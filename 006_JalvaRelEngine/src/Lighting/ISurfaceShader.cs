/*
 * Given x and y, may update a normal and surface position; returns a bool.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Lighting
{
    public interface ISurfaceShader
    {
        bool Compute(float x, float y, ref Vector3 normal, ref Vector3 surfacePos);
    }
}
