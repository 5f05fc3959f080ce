/*
 * Reads and writes files through the Android storage access framework below a granted tree URI.
 * The constructor fixes Root either at the tree itself or at a named child of it. SearchAndRead
 * and SearchAndReadString walk Root recursively and load every file with a given extension.
 * WriteSubdir replaces a named file inside a child folder of Root. File contents always go through
 * the content resolver's file descriptors rather than file system paths.
 */
using System;
using Android.Net;
using System.Text;
using AndroidX.DocumentFile.Provider;
using System.Collections.Generic;
using Android.App;
using Android.Webkit;
using Java.IO;
using Android.OS;

namespace PDUnit.Droid
{
    public class DFileTools
    {
        /// <summary>
        /// Within this class it is used only to decode text in SearchAndReadString.
        /// </summary>
        public Encoding Encoding = new UTF8Encoding(false);

        public DFileTools(Android.Net.Uri root, string sub)
        {
            var ftree = DocumentFile.FromTreeUri(Application.Context, root);

            if (sub == null)
            {
                Root = ftree;
            }
            else
            {
                // FindFile returns null when no child has that name, which leaves Root null.
                // CanRead then reports false and the other members throw.
                Root = ftree.FindFile(sub);
            }
        }

        public bool CanRead()
        {
            try
            {
                // Any exception, including one from a null Root, counts as unreadable.
                return Root.CanRead();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public List<byte[]> SearchAndRead(string extension)
        {
            List<byte[]> files = new List<byte[]>();

            SearchAndReadRecursive(Root, extension, files);

            return files;
        }

        byte[] Read(DocumentFile file)
        {
            return ReadByUri(file.Uri, file.Length());
        }

        /// <summary>
        /// The buffer is sized from the length the provider reports. Read may return fewer bytes,
        /// so it loops until the buffer is full or the stream ends. A file shorter than reported is
        /// trimmed; for example, 100 bytes reported but 60 read gives a 60-byte array.
        /// </summary>
        byte[] ReadByUri(Android.Net.Uri fileUri, long size)
        {
            using (var readOnlyMode = Application.Context.ContentResolver.OpenFileDescriptor(fileUri, "r"))
            {
                using (var reader = new FileInputStream(readOnlyMode.FileDescriptor))
                {
                    byte[] file = new byte[size];
                    int offset = 0;
                    while (offset < file.Length)
                    {
                        int count = reader.Read(file, offset, file.Length - offset);
                        if (count <= 0)
                            break;
                        offset += count;
                    }
                    if (offset < file.Length)
                        Array.Resize(ref file, offset);

                    reader.Close();
                    readOnlyMode.Close();

                    return file;
                }
            }
        }

        public void WriteSubdir(string path, byte[] data, string name)
        {
            // A missing child folder is created, and an existing file of the same name is deleted
            // first. Null or empty data therefore leaves the file removed rather than empty.
            var subdir = this.Root.FindFile(path);

            if (subdir == null)
                subdir = this.Root.CreateDirectory(path);

            var fileinside = subdir?.FindFile(name);

            fileinside?.Delete();

            if (data == null || data.Length == 0)
                return;

            // The MIME type is guessed from the extension of name through a file URI; for example,
            // "log.txt" gives text/plain. An unknown extension yields null.
            using (var file = subdir.CreateFile(GetMimeTypeFromMediaContentUri(Android.Net.Uri.FromFile(new Java.IO.File(name))), name))
            {
                Write(file.Uri, data);
            }
        }


        void Write(Android.Net.Uri path, byte[] data)
        {
            using (var writeOnlyMode = Application.Context.ContentResolver.OpenFileDescriptor(path, "w"))
            {
                using (var writer = new FileOutputStream(writeOnlyMode.FileDescriptor))
                {
                    writer.Write(data);
                    writer.Flush();
                    // Sync forces the written bytes to the storage device before the descriptor is
                    // closed.
                    writer.FD.Sync();
                    writer.Close();
                    writeOnlyMode.Close();
                }

            }
        }


        public List<string> SearchAndReadString(string extension)
        {
            List<byte[]> files = new List<byte[]>();
            List<string> result = new List<string>();

            SearchAndReadRecursive(Root, extension, files);

            foreach (var file in files)
            {
                string text = Encoding.GetString(file);

                // Files that decode to an empty string are dropped, so the result can be shorter
                // than the number of matching files.
                if (!string.IsNullOrEmpty(text))
                    result.Add(text);
            }

            return result;
        }

        public static string GetMimeTypeFromMediaContentUri(Android.Net.Uri uri)
        {
            String mimeType;

            // Content URIs are resolved by their provider; all others fall back to the extension
            // map.
            if (uri.Scheme.Equals("content"))
            {
                mimeType = Application.Context.ContentResolver.GetType(uri);
            }
            else
            {
                var fileExtension = MimeTypeMap.GetFileExtensionFromUrl(uri.ToString());
                mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExtension.ToLowerInvariant());
            }

            return mimeType;
        }


        /// <summary>
        /// Extensions are compared case-insensitively, and the leading dot is removed on the file
        /// side only, so the argument must omit it. For example, "csv" matches "Data.CSV", while
        /// ".csv" matches nothing. Subfolders are searched as they are met in the listing, and
        /// contents are appended in that order.
        /// </summary>
        public void SearchAndReadRecursive(DocumentFile file, string extension, List<byte[]> result)
        {
            foreach(DocumentFile f in file.ListFiles())
            {
                if(f.IsFile)
                {
                    var length = f.Length();
                    if (System.IO.Path.GetExtension(f.Name).Trim('.').ToLowerInvariant() == extension.ToLowerInvariant())
                    {
                        result.Add(Read(f));
                    }
                }
                else
                {
                    SearchAndReadRecursive(f, extension, result);
                }
            }
        }

        public DocumentFile Root
        {
            get;
            private set;
        }
    }
}
