/*
 * Holds one grid cell's 3D point, its projected 2D position and color; new cells start blank.
 */
using JalvaRel.Engine.Abstractions;
using System;

namespace JalvaRel.Engine.Math
{
    public class ColorMapItem
    {
        public bool Blank { get; set; } = true;

        public Vector3 Point { get; set; }

        public Vector2 Point2D { get; set; }

        public Color32 Color { get; set; }
    }
}
