using System;
using System.Collections.Generic;
using System.Diagnostics;
using JalvaRel.Engine;
using JalvaRel.Engine.Components;
using JalvaRel.Engine.Math;
using JalvaRel.Engine.Prps;

namespace PrpsDX.ViewModels
{
    /// <summary>
    /// The 3D PRPS scene: phase along X (-5..5), amplitude up Y (0..10), the last cycles going
    /// back along Z (0..10, newest in front). Append shifts new cycles in from the buffer and
    /// recolours the map; the axes are fixed lines and the scale is shown as texts.
    /// </summary>
    public class PRPSControlViewModel
    {
        private readonly Color[] _palette = EngineColorTools.PRPD(256);
        private readonly LinkedList<float[]> _history = new LinkedList<float[]>();
        private float _min;
        private float _max = 1;

        public PRPSControlViewModel(Color lineColor, ColorMap map)
        {
            Map = map;
            Scene.ColorMaps.Add(map);
            var axes = new LineBuilder { Color = lineColor.ToColor32() };
            axes.AddLine(new Vector3(-5, 0, 0), new Vector3(5, 0, 0));
            axes.AddLine(new Vector3(-5, 0, 0), new Vector3(-5, 10, 0));
            axes.AddLine(new Vector3(-5, 0, 0), new Vector3(-5, 0, 10));
            Scene.Lines.Add(axes);
            Scene.Text["max"] = new SceneText { Position = new Vector3(-5.5f, 10, 0) };
            Scene.Text["min"] = new SceneText { Position = new Vector3(-5.5f, 0, 0) };
            Scene.Text["phase0"] = new SceneText { Text = "0", Position = new Vector3(-5, -0.7f, 0) };
            Scene.Text["phase360"] = new SceneText { Text = "360", Position = new Vector3(5, -0.7f, 0) };
            ResetCamera();
        }

        public Scene Scene { get; } = new Scene();

        public ColorMap Map { get; }

        public PRPSBufferOnline Buffer { get; set; }

        public PrpsType Type { get; set; } = PrpsType.Unipolar;

        /// <summary>
        /// Amplitudes at or below the minimum are left out of the map.
        /// </summary>
        public bool MinClip { get; set; }

        /// <summary>
        /// The PRPD shown beside the PRPS comes from ExternalPrpdCallback, not from the buffer.
        /// </summary>
        public bool UseAsyncPrpd { get; set; }

        public Func<bool, PRPDBufferOnlineItem> ExternalPrpdCallback { get; set; }

        public PRPDBufferOnlineItem CurrentPrpd { get; private set; }

        public Stopwatch PrpdRedrawWatch { get; } = new Stopwatch();

        /// <summary>
        /// Set when a text moved on screen; the view repositions its labels and clears it.
        /// </summary>
        public bool TextMoved { get; set; }

        public int CycleCount => _history.Count;

        public void ResetCamera()
        {
            Scene.Camera.Position = new Vector3(0, 14, 24);
            Scene.Camera.Target = new Vector3(0, 4, 5);
            Scene.Camera.IsDirty = true;
        }

        public void HandleTextPositionChanged(SceneText text)
        {
            TextMoved = true;
        }

        /// <summary>
        /// Takes the item's new cycles (all of them when redraw is false, e.g. after a freeze) and
        /// rebuilds the map with the item's amplitude range.
        /// </summary>
        public void Append(PRPSBufferOnlineItem item, bool redraw)
        {
            if (item == null) return;
            if (!redraw) _history.Clear();
            foreach (var cycle in item.Cycles)
            {
                _history.AddFirst(cycle);
                while (_history.Count > Map.Height) _history.RemoveLast();
            }
            _min = item.Min;
            _max = item.Max > item.Min ? item.Max : item.Min + 1;
            Scene.Text["max"].Text = Math.Round(_max, 1).ToString();
            Scene.Text["min"].Text = Math.Round(_min, 1).ToString();
            CurrentPrpd = UseAsyncPrpd && ExternalPrpdCallback != null ? ExternalPrpdCallback(Type == PrpsType.Bipolar) : item.Prpd;
            PrpdRedrawWatch.Restart();
            Fill();
        }

        private void Fill()
        {
            for (var x = 0; x < Map.Width; x++)
                for (var y = 0; y < Map.Height; y++)
                    Map.Items[x, y].Blank = true;
            var row = 0;
            foreach (var cycle in _history)
            {
                for (var i = 0; i < cycle.Length; i++)
                {
                    var value = cycle[i];
                    if (float.IsNaN(value) || value == 0 || (MinClip && value <= _min)) continue;
                    var x = Math.Min(Map.Width - 1, i * Map.Width / cycle.Length);
                    var t = Math.Max(0, Math.Min(1, (value - _min) / (_max - _min)));
                    var item = Map.Items[x, row];
                    item.Blank = false;
                    item.Point = new Vector3(-5 + 10f * x / (Map.Width - 1), 10 * t, 10f * row / Map.Height);
                    item.Color = _palette[(int)(t * (_palette.Length - 1))].ToColor32();
                }
                row++;
            }
            Map.IsDirty = true;
        }
    }
}
