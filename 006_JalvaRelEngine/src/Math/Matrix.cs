using System.Numerics;

namespace JalvaRel.Engine.Math
{
    /// <summary>
    /// 4x4 transform for row vectors (v * M); a value type, so Invert changes only this copy.
    /// </summary>
    public struct Matrix
    {
        private Matrix4x4 _m;

        private Matrix(Matrix4x4 m)
        {
            _m = m;
        }

        public static Matrix Identity => new Matrix(Matrix4x4.Identity);

        /// <summary>
        /// Leaves the matrix unchanged when it has no inverse.
        /// </summary>
        public void Invert()
        {
            if (Matrix4x4.Invert(_m, out var inverted))
                _m = inverted;
        }

        public static Matrix LookAt(Vector3 eye, Vector3 target, Vector3 up) =>
            new Matrix(Matrix4x4.CreateLookAt(ToNumerics(eye), ToNumerics(target), ToNumerics(up)));

        public static Matrix PerspectiveFov(float fov, float aspectRatio, float near, float far) =>
            new Matrix(Matrix4x4.CreatePerspectiveFieldOfView(fov, aspectRatio, near, far));

        public static Matrix RotationAxis(Vector3 axis, float angle) =>
            new Matrix(Matrix4x4.CreateFromAxisAngle(System.Numerics.Vector3.Normalize(ToNumerics(axis)), angle));

        public static Matrix operator *(Matrix a, Matrix b) => new Matrix(a._m * b._m);

        /// <summary>
        /// Transforms the point (x, y, z, 1) and divides by w, which is returned in w.
        /// </summary>
        public Vector3 TransformCoordinate(Vector3 v, out float w)
        {
            var r = Vector4.Transform(new Vector4(v.X, v.Y, v.Z, 1f), _m);
            w = r.W;
            return new Vector3(r.X / r.W, r.Y / r.W, r.Z / r.W);
        }

        private static System.Numerics.Vector3 ToNumerics(Vector3 v) => new System.Numerics.Vector3(v.X, v.Y, v.Z);
    }
}
