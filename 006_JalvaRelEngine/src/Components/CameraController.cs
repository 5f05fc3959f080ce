using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Components
{
    /// <summary>
    /// Turns a pointer move over a view into an orbit of the camera around a centre.
    /// </summary>
    public class CameraController
    {
        private readonly IViewport _view;
        private readonly Camera _camera;

        public CameraController(IViewport view, Camera camera)
        {
            _view = view;
            _camera = camera;
        }

        /// <summary>
        /// A move across the whole view width turns the camera by half a turn about its up axis;
        /// one across the height, half a turn about its right axis.
        /// </summary>
        public void Rotate(Vector2 from, Vector2 to, Vector3 center, bool makeDirty)
        {
            var width = _view.GetWidth();
            var height = _view.GetHeight();
            if (width <= 0 || height <= 0) return;

            var yaw = (float)((from.X - to.X) / width * System.Math.PI);
            var pitch = (float)((from.Y - to.Y) / height * System.Math.PI);
            var forward = (_camera.Target - _camera.Position).GetNormalized();
            var right = Vector3.Cross(forward, _camera.Up);
            var rotation = Matrix.RotationAxis(_camera.Up, yaw);
            if (right.LengthSquared() > 0.000001f)
                rotation = rotation * Matrix.RotationAxis(right, pitch);

            _camera.Position = center + rotation.TransformCoordinate(_camera.Position - center, out _);
            _camera.Target = center + rotation.TransformCoordinate(_camera.Target - center, out _);
            if (makeDirty)
                _camera.IsDirty = true;
        }
    }
}
