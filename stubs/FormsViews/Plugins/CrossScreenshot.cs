// Stands in for Plugin.Screenshot's CrossScreenshot: captures the screen to an image file and answers its path.
// Headless there is no screen: the image shows the texts of the current page (title, labels, buttons, entries),
// one a line, saved as PNG in ScreenshotImplementation.Folder (default: the user's Pictures folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace Plugin.Screenshot
{
    public static class CrossScreenshot
    {
        public static IScreenshot Current { get; } = new ScreenshotImplementation();
    }

    public interface IScreenshot
    {
        Task<string> CaptureAndSaveAsync();
    }

    public class ScreenshotImplementation : IScreenshot
    {
        public static string Folder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        public Task<string> CaptureAndSaveAsync()
        {
            var lines = new List<string>();
            var page = Application.Current?.MainPage;
            while (page != null)
            {
                var next = page is IPageContainer<Page> container ? container.CurrentPage
                    : page is MasterDetailPage md ? md.Detail : null;
                if (next == null || next == page)
                    break;
                page = next;
            }
            if (page != null)
            {
                lines.Add(page.Title ?? "");
                Collect(page, lines);
            }
            var path = Path.Combine(string.IsNullOrEmpty(Folder) ? Path.GetTempPath() : Folder, $"Screenshot_{DateTime.Now:yyyyMMdd_HHmmss_fff}.png");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true, TextSize = 16 })
            {
                var width = Math.Max(1, (int)Math.Ceiling(lines.Select(l => paint.MeasureText(l)).DefaultIfEmpty(0).Max()) + 20);
                var height = Math.Max(1, lines.Count * 20 + 10);
                using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
                {
                    surface.Canvas.Clear(SKColors.White);
                    for (int i = 0; i < lines.Count; i++)
                        surface.Canvas.DrawText(lines[i], 10, 20 * (i + 1), paint);
                    using (var image = surface.Snapshot())
                    using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    using (var file = File.Create(path))
                        data.SaveTo(file);
                }
            }
            return Task.FromResult(path);
        }

        static void Collect(Element element, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string text = element switch
            {
                Xamarin.Forms.Label l => l.Text,
                Button b => b.Text,
                Entry e => e.Text,
                _ => null
            };
            if (!string.IsNullOrEmpty(text))
                lines.Add(text);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Collect(child, lines);
        }
    }
}
