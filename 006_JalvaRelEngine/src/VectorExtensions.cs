/*
 * Adds small helpers for Vector2, Vector3 and Matrix that normalize, invert, find a perpendicular,
 * test for NaN and measure angles. Normalized and Inverted run the in-place operation on their
 * parameter and return it, so callers can chain them. AngleBetween and FindAnyPerpendicular
 * normalize their inputs first.
 */
using System;
using JalvaRel.Engine.Math;
using System.Runtime.CompilerServices;

namespace JalvaRel.Engine
{
    public static class VectorExtensions
    {
        // -- Custom Methods -- //
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 ToVector3(this Vector2 vector, float z = 1)
        {
            // The new z defaults to 1 when not given.
            return new Vector3(vector.X, vector.Y, z );
        }
        public static float AngleBetween(this Vector3 vector1, Vector3 vector2)
        {
            // Both inputs are normalized first, so the chord formulas below work on unit vectors.
            vector1.Normalize();
            vector2.Normalize();
            float angle;
            // For unit vectors the chord |a - b| equals 2 sin(angle / 2); perpendicular vectors
            // give chord √2, asin(√2 / 2) = π / 4, so the angle is π / 2. Past 90 degrees the code
            // measures against -a - b and subtracts from π instead.
            if (Vector3.Dot(vector1, vector2) < 0) {
                angle = (float)(System.Math.PI - 2 * System.Math.Asin((-vector1 - vector2).Length() /  2.0));
            } else {
                angle = (float)(2 * System.Math.Asin( (vector1 - vector2).Length() /  2.0));
            }
            return angle;
        }
        // -- Extensions -- //
        // Vector3
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 Normalized(this Vector3 vector)
        {
            vector.Normalize();
            return vector;
        }
        // Matrix
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Matrix Inverted(this Matrix m)
        {
            m.Invert();
            return m;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 FindAnyPerpendicular(this Vector3 n)
        {
	        n.Normalize();
	        // Crossing with the Y axis gives a vector perpendicular to n; it is not normalized,
	        // and its length shrinks as n nears the Y axis.
	        var perp = Vector3.Cross(new Vector3(0, 1, 0), n);

            // Check the length of the vector^2
            if (perp.LengthSquared() < (0.001))
            {
		        perp = Vector3.Cross(new Vector3(1, 0, 0), n);
	        }

	        return perp;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsUndefined(this Vector3 v)
        { 
            // Returns true only when all three components are NaN; a vector with one or two NaN
            // components gives false.
            return float.IsNaN(v.X) && float.IsNaN(v.Y) && float.IsNaN(v.Z);
        }
    }
}
