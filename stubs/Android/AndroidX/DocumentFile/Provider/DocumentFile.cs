// Stands in for AndroidX's AndroidX.DocumentFile.Provider.DocumentFile: a document tree over a host folder
// (the tree URI's path).
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace AndroidX.DocumentFile.Provider
{
	[Register ("androidx/documentfile/provider/DocumentFile", DoNotGenerateAcw = true)]
	public partial class DocumentFile : Java.Lang.Object
	{
		readonly string path;

		DocumentFile (string path)
		{
			this.path = path;
		}

		public static DocumentFile FromTreeUri (Context context, Android.Net.Uri treeUri)
		{
			return Directory.Exists (treeUri.Path) ? new DocumentFile (treeUri.Path) : null;
		}

		public static DocumentFile FromFile (Java.IO.File file) => new DocumentFile (file.AbsolutePath);

		public Android.Net.Uri Uri => Android.Net.Uri.FromFile (new Java.IO.File (path));

		public string Name => System.IO.Path.GetFileName (path);

		public bool IsFile => System.IO.File.Exists (path);

		public bool IsDirectory => Directory.Exists (path);

		public bool CanRead () => IsFile || IsDirectory;

		public bool CanWrite () => CanRead ();

		public long Length () => IsFile ? new FileInfo (path).Length : 0;

		public DocumentFile[] ListFiles ()
		{
			return IsDirectory ? Directory.EnumerateFileSystemEntries (path).OrderBy (p => p, StringComparer.Ordinal).Select (p => new DocumentFile (p)).ToArray () : Array.Empty<DocumentFile> ();
		}

		public DocumentFile FindFile (string displayName)
		{
			var child = System.IO.Path.Combine (path, displayName);
			return System.IO.File.Exists (child) || Directory.Exists (child) ? new DocumentFile (child) : null;
		}

		public DocumentFile CreateDirectory (string displayName)
		{
			var child = System.IO.Path.Combine (path, displayName);
			Directory.CreateDirectory (child);
			return new DocumentFile (child);
		}

		public DocumentFile CreateFile (string mimeType, string displayName)
		{
			var child = System.IO.Path.Combine (path, displayName);
			System.IO.File.WriteAllBytes (child, Array.Empty<byte> ());
			return new DocumentFile (child);
		}

		public bool Delete ()
		{
			if (IsDirectory)
				Directory.Delete (path, true);
			else if (IsFile)
				System.IO.File.Delete (path);
			else
				return false;
			return true;
		}
	}
}
