// Stands in for Plugin.Media's CrossMedia: the camera and the photo gallery.
// Headless there is no camera: the camera "takes" the picture file named by the setting ANDROID_STUB_CAMERA_PHOTO and
// the gallery "picks" the one named by ANDROID_STUB_GALLERY_PHOTO (environment, read on each call); without the
// setting, or when the file is not there, the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation : IMedia
    {
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Picture("ANDROID_STUB_CAMERA_PHOTO");
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            return Picture("ANDROID_STUB_GALLERY_PHOTO");
        }

        static Task<MediaFile> Picture(string setting)
        {
            var path = Environment.GetEnvironmentVariable(setting);
            return Task.FromResult(!string.IsNullOrEmpty(path) && File.Exists(path) ? new MediaFile(Path.GetFullPath(path)) : null);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);

        Task<MediaFile> PickPhotoAsync();
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public int CompressionQuality { get; set; } = 100;

        public bool SaveToAlbum { get; set; }

        public bool AllowCropping { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
