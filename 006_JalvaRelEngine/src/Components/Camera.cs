using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Components
{
    /// <summary>
    /// Perspective camera looking from Position at Target; IsDirty asks the device to project
    /// cached geometry again.
    /// </summary>
    public class Camera
    {
        public Vector3 Position { get; set; } = new Vector3(0, 0, 10);
        public Vector3 Target { get; set; }
        public Vector3 Up { get; set; } = new Vector3(0, 1, 0);
        public float FieldOfView { get; set; } = (float)(System.Math.PI / 4);
        public float NearPlane { get; set; } = 0.1f;
        public float FarPlane { get; set; } = 1000f;
        public bool IsDirty { get; set; } = true;

        public Matrix GetViewProjection(float aspectRatio) =>
            Matrix.LookAt(Position, Target, Up) * Matrix.PerspectiveFov(FieldOfView, aspectRatio, NearPlane, FarPlane);
    }
}
