/*
 * Base for clippers: keeps the clip rectangle, with begin as the minimum corner and end as the
 * maximum.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
    public abstract class ClippingAlgorithm
    {
        public void SetBoundingRectangle(Vector2 begin, Vector2 end)
        {
            ClipMin = begin;
            ClipMax = end;
        }

        protected Vector2 ClipMax;
        protected Vector2 ClipMin;
    }
}
