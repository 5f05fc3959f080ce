// Stands in for Plugin.Media's CrossMedia: the camera and the photo gallery.
// Headless there is no camera: a photo taken answers as cancelled (null). The gallery answers with the file named
// by MediaImplementation.GalleryFile (the stand-in's setting, as if the user picked it), or as cancelled when none.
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
        public static string GalleryFile { get; set; }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult<MediaFile>(null);
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            var path = GalleryFile;
            return Task.FromResult(path != null && File.Exists(path) ? new MediaFile(path) : null);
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
