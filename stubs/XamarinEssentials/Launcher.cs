// Stands in for Xamarin.Essentials.Launcher: headless no other app opens, so the address given is printed.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Console.WriteLine($"Launcher: {uri}");
            return Task.CompletedTask;
        }
    }
}
