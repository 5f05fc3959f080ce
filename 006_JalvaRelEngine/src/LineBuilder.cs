/*
 * Collects coloured line segments, stamping each with the builder's current Color and Thickness.
 */
using System.Collections.Generic;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine
{
    public class LineBuilder
    {
        public int Thickness { get; set; } = 1;
        public Color32 Color { get; set; } = Colors.White.ToColor32();
        public List<Line> Meshes { get; set; } = new List<Line>();

        public void AddLine(Vector3 point1, Vector3 point2)
        {
            // Uses Color and Thickness as they are at this call, so assigning new values later
            // affects only lines added afterwards.
            Meshes.Add(new Line(point1, point2, Color, Thickness));
            
        }
    }
}
