using JalvaRel.Engine;
using JalvaRel.Engine.Algorithms;
using JalvaRel.Engine.Components;
using JalvaRel.Engine.Math;
using Xunit;

namespace EmbeddedRobotics.Tests.Engine
{
    public class EngineTests
    {
        static Color32 Pixel(BufferedBitmapBase bmp, int x, int y)
        {
            var o = (x + y * bmp.PixelWidth) * 4;
            var b = bmp.BackBuffer;
            return new Color32(b[o], b[o + 1], b[o + 2], b[o + 3]);
        }

        static bool Near(BufferedBitmapBase bmp, Vector2 p, byte r, byte g, byte b)
        {
            for (var x = (int)p.X - 1; x <= (int)p.X + 1; x++)
                for (var y = (int)p.Y - 1; y <= (int)p.Y + 1; y++)
                {
                    var c = Pixel(bmp, x, y);
                    if (c.R == r && c.G == g && c.B == b && c.A == 255) return true;
                }
            return false;
        }

        [Fact]
        public void Device_DrawsClippedLinesAndShadedColorMapPoints()
        {
            var bmp = new BufferedBitmapBase(64, 64);
            bmp.Clear(Colors.Black.ToColor32());
            var scene = new Scene();
            var lines = new LineBuilder { Color = Colors.Red.ToColor32() };
            lines.AddLine(new Vector3(-100, 0, 0), new Vector3(100, 0, 0)); // runs far past both edges
            scene.Lines.Add(lines);

            // Two points shaded by Blinn-Phong: one faces the light and viewer, one is turned away.
            var map = new ColorMap(64, 64);
            var light = new Vector3(0, 0, 1);
            var shader = new BlinnPhongSpecularAlgorithm();
            var normals = new[] { new Vector3(0, 0, 1), new Vector3(1, 0, 1).GetNormalized() };
            for (var i = 0; i < 2; i++)
            {
                var level = (byte)(255 * shader.Specular(normals[i], light, light, 200));
                var item = map.Items[10 + i, 10];
                item.Blank = false;
                item.Point = new Vector3(i == 0 ? -2 : 2, 2, 0);
                item.Color = new Color32(level, level, level, 255);
            }
            scene.ColorMaps.Add(map);

            new Device(bmp, new BresenhamDouble(), null).Render(scene);

            Assert.Equal(255, Pixel(bmp, 0, 31).R);   // clipped line reaches the left edge
            Assert.Equal(255, Pixel(bmp, 63, 31).R);  // and the right edge
            Assert.Equal(0, Pixel(bmp, 32, 20).R);
            Assert.True(Near(bmp, map.Items[10, 10].Point2D, 255, 255, 255));
            Assert.True(Near(bmp, map.Items[11, 10].Point2D, 0, 0, 0));
            Assert.True(map.Items[10, 10].Point2D.X < 32 && map.Items[11, 10].Point2D.X > 32);
            Assert.True(map.Items[10, 10].Point2D.Y < 32);
            Assert.False(scene.Camera.IsDirty);
        }

        [Fact]
        public void LiangBarsky_ClipsToRectangleAndRejectsOutside()
        {
            var clip = new LiangBarskyClipping();
            clip.SetBoundingRectangle(new Vector2(0, 0), new Vector2(10, 10));

            var a = new Vector2(-5, 5); var b = new Vector2(15, 5);
            Assert.True(clip.ClipLine(ref a, ref b));
            Assert.Equal(0, a.X, 3); Assert.Equal(10, b.X, 3); Assert.Equal(5, b.Y, 3);

            a = new Vector2(-5, -5); b = new Vector2(15, 15);  // diagonal through both corners
            Assert.True(clip.ClipLine(ref a, ref b));
            Assert.Equal(0, a.Y, 3); Assert.Equal(10, b.X, 3);

            a = new Vector2(2, 3); b = new Vector2(7, 8);     // inside: unchanged
            Assert.True(clip.ClipLine(ref a, ref b));
            Assert.Equal(2, a.X); Assert.Equal(8, b.Y);

            a = new Vector2(-5, 12); b = new Vector2(15, 12); // parallel, above
            Assert.False(clip.ClipLine(ref a, ref b));
            a = new Vector2(-5, 8); b = new Vector2(8, 21);   // passes the corner outside
            Assert.False(clip.ClipLine(ref a, ref b));
        }

        [Fact]
        public void Specular_IsFullAlongMirrorDirectionOnly()
        {
            var normal = new Vector3(0, 0, 1);
            var light = new Vector3(1, 0, 1).GetNormalized();
            var mirror = new Vector3(-1, 0, 1).GetNormalized();
            Assert.Equal(1f, new PhongSpecularAlgorithm().Specular(normal, mirror, light, 200), 3);
            Assert.Equal(1f, new BlinnPhongSpecularAlgorithm().Specular(normal, mirror, light, 200), 3);
            Assert.True(new PhongSpecularAlgorithm().Specular(normal, normal, light, 200) < 0.01f);
            Assert.Equal(0f, new PhongSpecularAlgorithm().Specular(normal, -mirror, light, 200));
        }

        [Fact]
        public void ColorMapping_PalettesAndReprojection()
        {
            var grey = EngineColorTools.Interpolate(3, Colors.Black, Colors.White);
            Assert.Equal(new byte[] { 0, 127, 255 }, new[] { grey[0].ToColor32().R, grey[1].ToColor32().G, grey[2].ToColor32().B });
            var half = grey.SetOpacity(0.5);
            Assert.Equal(127, half[2].ToColor32().A);
            Assert.Equal(255, half[2].ToColor32().R);
            Assert.Equal(255, grey[2].ToColor32().A);
            var jet = EngineColorTools.Jet(9);
            Assert.Equal(Colors.DarkRed.ToColor32().R, jet[8].ToColor32().R);
            Assert.Equal(255, jet[4].ToColor32().R);  // middle stop: Yellow
            Assert.Equal(255, jet[4].ToColor32().G);

            // A moved point leaves no trace of the previous frame; blank items are never drawn.
            var bmp = new BufferedBitmapBase(16, 16);
            var map = new ColorMap(16, 16);
            var red = Colors.Red.ToColor32();
            map.Items[0, 0].Blank = false;
            map.Items[0, 0].Color = red;
            map.Items[1, 1].Color = red;
            map.Project(p => new Vector2(p.X, p.Y), bmp);
            map.Items[0, 0].Point = new Vector3(5, 6, 0);
            map.Project(p => new Vector2(p.X, p.Y), bmp);
            map.Draw(bmp);
            Assert.Equal(0, Pixel(bmp, 0, 0).A);
            Assert.Equal(0, Pixel(bmp, 1, 1).A);
            Assert.Equal(255, Pixel(bmp, 5, 6).R);
        }
    }
}
