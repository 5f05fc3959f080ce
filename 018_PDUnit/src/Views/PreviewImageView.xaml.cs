/*
 * Shows a resized copy of the image file whose path is bound through a two-way string property.
 * Each property change starts a background task that reads the file, resizes its bytes to
 * NewHeight and posts the result to the inner image on the main thread. A static lock makes loads
 * from all instances run one at a time. Errors are swallowed, so a failed load keeps the previous
 * image.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewImageView : ContentView
    {
        /// <summary>
        /// Read when each load runs, so set it before ImageSource.
        /// </summary>
        public float NewHeight { get; set; } = 300f;

        private static readonly object ImageLoadLock = new object();
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            "ImageSource", typeof(string), typeof(PreviewImageView), null, BindingMode.TwoWay, null, ImageSourcePropertyChanged);

        public PreviewImageView()
        {
            InitializeComponent();
        }

        public string ImageSource
        {
            set
            {
                try
                {
                    SetValue(ImageSourceProperty, value);
                }
                catch (Exception) { }
            }
            get
            {
                return (string) GetValue(ImageSourceProperty);
            }
        }

        private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is PreviewImageView previewImageView)
            {
                // The new path travels as task state, so this handler returns at once.
                Task.Factory.StartNew(previewImageView.ResizeImageAsync, newValue);
            }
        }

        private void ResizeImageAsync(object state)
        {
            try
            {
                var path = state as string;
                if (path != null && File.Exists(path))
                {
                    lock (ImageLoadLock)
                    {
                        var bytes = File.ReadAllBytes(path);
                        var resized = ImageProcessor.Interface.ResizeImage(bytes, NewHeight);
                        // Each open of the source gets a fresh stream over the same resized bytes.
                        var source = Xamarin.Forms.ImageSource.FromStream(() => { return new MemoryStream(resized); });
                        // Posts run in lock order, so the last load to finish sets the image.
                        Device.BeginInvokeOnMainThread(() => { image.Source = source; });
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
