// Stands in for Mono.Android's Java.IO.FileDescriptor, FileInputStream, FileOutputStream, Reader, InputStreamReader
// and BufferedReader: a file descriptor holds an open host stream; readers read text from a .NET stream.
using System.IO;
using Android.Runtime;

namespace Java.IO
{
	[Register ("java/io/FileDescriptor", DoNotGenerateAcw = true)]
	public sealed class FileDescriptor : Java.Lang.Object
	{
		internal FileDescriptor (Stream stream)
		{
			Stream = stream;
		}

		internal Stream Stream { get; }

		public void Sync ()
		{
			Stream.Flush ();
		}
	}

	[Register ("java/io/FileInputStream", DoNotGenerateAcw = true)]
	public class FileInputStream : Java.Lang.Object
	{
		readonly FileDescriptor fd;

		public FileInputStream (FileDescriptor fdObj)
		{
			fd = fdObj;
		}

		public int Read (byte[] b)
		{
			int total = 0, n;
			while (total < b.Length && (n = fd.Stream.Read (b, total, b.Length - total)) > 0)
				total += n;
			return total == 0 && b.Length > 0 ? -1 : total;
		}

		public int Read (byte[] b, int off, int len)
		{
			int n = fd.Stream.Read (b, off, len);
			return n == 0 && len > 0 ? -1 : n;
		}

		public void Close ()
		{
		}
	}

	[Register ("java/io/FileOutputStream", DoNotGenerateAcw = true)]
	public class FileOutputStream : Java.Lang.Object
	{
		public FileOutputStream (FileDescriptor fdObj)
		{
			FD = fdObj;
		}

		public FileDescriptor FD { get; }

		public void Write (byte[] b) => FD.Stream.Write (b, 0, b.Length);

		public void Flush () => FD.Stream.Flush ();

		public void Close () => FD.Stream.Flush ();
	}

	[Register ("java/io/Reader", DoNotGenerateAcw = true)]
	public abstract class Reader : Java.Lang.Object
	{
		internal abstract TextReader Text { get; }
	}

	[Register ("java/io/InputStreamReader", DoNotGenerateAcw = true)]
	public class InputStreamReader : Reader
	{
		readonly StreamReader reader;

		public InputStreamReader (Stream @in)
		{
			reader = new StreamReader (@in);
		}

		internal override TextReader Text => reader;
	}

	[Register ("java/io/BufferedReader", DoNotGenerateAcw = true)]
	public class BufferedReader : Reader
	{
		readonly Reader @in;

		public BufferedReader (Reader @in)
		{
			this.@in = @in;
		}

		internal override TextReader Text => @in.Text;

		public string ReadLine () => Text.ReadLine ();
	}
}
