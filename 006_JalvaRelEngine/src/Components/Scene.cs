using System.Collections.Generic;
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine.Components
{
    /// <summary>
    /// What a Device renders: colour maps, then lines, seen through Camera; texts are projected only.
    /// </summary>
    public class Scene
    {
        public Camera Camera { get; set; } = new Camera();
        public List<ColorMap> ColorMaps { get; } = new List<ColorMap>();
        public List<LineBuilder> Lines { get; } = new List<LineBuilder>();
        public SceneTextCollection Text { get; } = new SceneTextCollection();

        /// <summary>
        /// Makes the next render project everything again.
        /// </summary>
        public void MakeDirty()
        {
            Camera.IsDirty = true;
            foreach (var map in ColorMaps)
                map.IsDirty = true;
        }
    }
}
