/*
 * Set a clip rectangle, then clip segments in place; false means rejected.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
    public interface IClippingAlgorithm
    {
        void SetBoundingRectangle(Vector2 begin, Vector2 end);
        bool ClipLine(ref Vector2 begin, ref Vector2 end);
    }
}
