// Stands in for Mono.Android's Android.OS.ParcelFileDescriptor: an open host file.
using System.IO;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/ParcelFileDescriptor", DoNotGenerateAcw = true)]
	public partial class ParcelFileDescriptor : Java.Lang.Object
	{
		internal ParcelFileDescriptor (Stream stream)
		{
			FileDescriptor = new Java.IO.FileDescriptor (stream);
		}

		public Java.IO.FileDescriptor FileDescriptor { get; }

		public void Close () => FileDescriptor.Stream.Dispose ();

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				FileDescriptor.Stream.Dispose ();
			base.Dispose (disposing);
		}
	}
}
