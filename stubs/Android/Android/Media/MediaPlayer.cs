// Stands in for Mono.Android's Android.Media.MediaPlayer: the host has no speaker, so playing a prepared source
// is printed.
using System;
using System.Threading.Tasks;
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/MediaPlayer", DoNotGenerateAcw = true)]
	public partial class MediaPlayer : Java.Lang.Object
	{
		Java.IO.FileDescriptor source;

		public event EventHandler Prepared;

		public bool IsPlaying { get; private set; }

		public Task SetDataSourceAsync (Java.IO.FileDescriptor fd, long offset, long length)
		{
			source = fd;
			return Task.CompletedTask;
		}

		public void Prepare ()
		{
			if (source == null)
				throw new Java.Lang.IllegalStateException ("No data source");
			Prepared?.Invoke (this, EventArgs.Empty);
		}

		public void Start ()
		{
			IsPlaying = true;
			Console.WriteLine ("[audio] playing");
		}

		public void Stop () => IsPlaying = false;
	}
}
