/*
 * Liang–Barsky clipping against the base class rectangle: the segment is begin + t·d for t in
 * [0,1], and each of the four edges narrows the visible range [_t0,_t1] or rejects the segment.
 * The surviving range then moves the endpoints. _t0 and _t1 are instance fields reset on each
 * call, so one instance can't clip two segments at once.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Algorithms
{
    public class LiangBarskyClipping : ClippingAlgorithm, IClippingAlgorithm
    {
        public bool ClipLine(ref Vector2 begin, ref Vector2 end)
        {
            var d = end - begin;
            _t0 = 0.0f;
            _t1 = 1;
            if (!Clip(-d.X, -ClipMin.X + begin.X)) return false;
            if (!Clip(d.X, ClipMax.X - begin.X)) return false;
            if (!Clip(-d.Y, -ClipMin.Y + begin.Y)) return false;
            if (!Clip(d.Y, ClipMax.Y - begin.Y)) return false;

            if (_t1 < 1.0f)
            {
                // end is moved before begin because both use the original begin.
                end = begin + d * _t1;
            }
            if (_t0 > 0.0f)
            {
                begin = begin + d * _t0;
            }
            return true;
        }

        private bool Clip(float p, float q)
        {
            // A segment parallel to an edge is rejected only when it lies outside that edge (q <
            // 0).
            if (System.Math.Abs(p) < float.Epsilon)
            {
                if (q < 0)
                    return false;
            }
            else
            {
                var r = q / p;
                if (p < 0)
                {
                    if (r > _t1)
                        return false;
                    if (r > _t0)
                        _t0 = r;
                }
                else
                {
                    if (r < _t0)
                        return false;
                    if (r < _t1)
                        _t1 = r;
                }
            }
            return true;
        }

        private float _t0;
        private float _t1;
    }
}
