using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Components
{
    /// <summary>
    /// Text anchored at a 3D point; the device keeps Position2D at its projected pixel position.
    /// </summary>
    public class SceneText
    {
        public string Text { get; set; }
        public Vector3 Position { get; set; }
        public Vector2 Position2D { get; set; }
        public object Tag { get; set; }
    }
}
