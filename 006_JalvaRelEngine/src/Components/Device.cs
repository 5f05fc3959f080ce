using System;
using JalvaRel.Engine.Abstractions;
using JalvaRel.Engine.Algorithms;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Components
{
    /// <summary>
    /// Projects a scene through its camera into a bitmap: colour maps, then lines clipped to the
    /// bitmap, then text positions.
    /// </summary>
    public class Device
    {
        private readonly IBufferedBitmap _bitmap;
        private readonly ILineDrawingAlgorithm _lineDrawing;
        private readonly IClippingAlgorithm _clipping;
        private Matrix _viewProjection;

        /// <summary>
        /// Without a clipping algorithm, Liang-Barsky clipping is used.
        /// </summary>
        public Device(IBufferedBitmap bitmap, ILineDrawingAlgorithm lineDrawing, IClippingAlgorithm clipping)
        {
            _bitmap = bitmap;
            _lineDrawing = lineDrawing;
            _clipping = clipping ?? new LiangBarskyClipping();
            _clipping.SetBoundingRectangle(new Vector2(0, 0), new Vector2(bitmap.PixelWidth - 1, bitmap.PixelHeight - 1));
        }

        /// <summary>
        /// Called for each text whose projected position changed.
        /// </summary>
        public Action<SceneText> TextPositionChangedCallback { get; set; }

        public void Render(Scene scene)
        {
            var camera = scene.Camera;
            _viewProjection = camera.GetViewProjection(_bitmap.AspectRatio);

            foreach (var map in scene.ColorMaps)
            {
                if (camera.IsDirty || map.IsDirty)
                {
                    map.Project(Project, _bitmap);
                    map.IsDirty = false;
                }
                map.Draw(_bitmap);
            }

            foreach (var builder in scene.Lines)
            {
                foreach (var line in builder.Meshes)
                {
                    var begin = Project(line.Point1);
                    var end = Project(line.Point2);
                    if (float.IsNaN(begin.X) || float.IsNaN(end.X))
                        continue;
                    if (!_clipping.ClipLine(ref begin, ref end))
                        continue;
                    _lineDrawing.DrawLine(begin, end, _bitmap, line.Color, line.Thickness);
                }
            }

            foreach (var text in scene.Text.Values)
            {
                var position = Project(text.Position);
                if (position.X != text.Position2D.X || position.Y != text.Position2D.Y)
                {
                    text.Position2D = position;
                    TextPositionChangedCallback?.Invoke(text);
                }
            }

            camera.IsDirty = false;
        }

        /// <summary>
        /// World point to pixel; points behind the camera give NaN.
        /// </summary>
        private Vector2 Project(Vector3 point)
        {
            var ndc = _viewProjection.TransformCoordinate(point, out var w);
            if (w <= 0)
                return new Vector2(float.NaN, float.NaN);
            return new Vector2((ndc.X + 1f) * 0.5f * (_bitmap.PixelWidth - 1), (1f - ndc.Y) * 0.5f * (_bitmap.PixelHeight - 1));
        }
    }
}
