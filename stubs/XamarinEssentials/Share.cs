// Stands in for Xamarin.Essentials.Share, ShareFileRequest and ShareFile: headless there is no share sheet,
// so what is given to share is printed.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentException("No file to share.", nameof(request));
            Console.WriteLine($"Share: {request.Title} {request.File.FullPath} ({request.File.ContentType})");
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
            : this(fullPath, null)
        {
        }

        public ShareFile(string fullPath, string contentType)
        {
            if (fullPath == null)
                throw new ArgumentNullException(nameof(fullPath));
            FullPath = fullPath;
            ContentType = contentType ?? "application/octet-stream";
        }

        public string FullPath { get; }

        public string ContentType { get; }
    }
}
