namespace JalvaRel.Engine.Math
{
    /// <summary>
    /// 3D segment with its colour and thickness in pixels.
    /// </summary>
    public class Line
    {
        public Line(Vector3 point1, Vector3 point2, Color32 color, int thickness)
        {
            Point1 = point1;
            Point2 = point2;
            Color = color;
            Thickness = thickness;
        }

        public Vector3 Point1 { get; set; }
        public Vector3 Point2 { get; set; }
        public Color32 Color { get; set; }
        public int Thickness { get; set; }
    }
}
