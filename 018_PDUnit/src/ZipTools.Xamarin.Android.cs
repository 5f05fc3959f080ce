/*
 * Wraps System.IO.Compression for several jobs: packing one file or byte array into a single entry
 * named DATA, reading back the first entry of an archive, extracting whole archives to a folder,
 * and bundling several files into a new archive. Bytes packed by Zip come back unchanged from
 * Unzip, because Zip writes exactly one entry and Unzip reads the first. The async methods run
 * their synchronous work on the thread pool through Task.Run.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace PDUnit
{
    public static class ZipTools
    {
        /// <summary>
        /// Returns false on failure unless throwError is set, in which case the exception reaches
        /// the awaiting caller.
        /// </summary>
        public static async Task<bool> ExtractAsync(string zip,string folder, bool throwError = false)
        {
            return await Task.Run(() => Extract(zip, folder, throwError));
        }

        public static void Zip(string sourceFile, string targetFile)
        {
            // The old target is deleted first because OpenOrCreate on an existing, longer file
            // would keep its trailing bytes after the new archive.
            if (File.Exists(targetFile))
                File.Delete(targetFile);

            using (var fsOut = new FileStream(targetFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                // leaveOpen is true, so the archive writes its central directory when it is
                // disposed, and the outer using then closes the file.
                using (var zipStream = new ZipArchive(fsOut, ZipArchiveMode.Create, true))
                {
                    var fileInArchive = zipStream.CreateEntry("DATA");

                    using (var inputFile = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
                    {
                        using (var entryStream = fileInArchive.Open())
                        {
                            inputFile.CopyTo(entryStream);
                        }
                    }
                }
            }
        }

        public static byte[] Zip(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // The archive must be disposed before ToArray, because the central directory is
                // only written on dispose; leaveOpen keeps output usable for that call.
                using (var zipStream = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    using (Stream entryStream = zipStream.CreateEntry("DATA").Open())
                    {
                        entryStream.Write(data, 0, data.Length);
                    }
                }

                return output.ToArray();
            }
        }

        /// <summary>
        /// Returns the first entry's bytes, or null when the archive has no entries.
        /// </summary>
        public static byte[] Unzip(byte[] zippedaData)
        {
            using (var input = new MemoryStream(zippedaData))
            {
                return Unzip(input);
            }
        }

        public static void ExtractToDirectory(string zipFile, string path)
        {
            using (var file = new FileStream(zipFile, FileMode.Open, FileAccess.Read))
            {
                using (var arc = new ZipArchive(file, ZipArchiveMode.Read))
                {
                    foreach (var entry in arc.Entries)
                    {
                        using (var entryStream = entry.Open())
                        {
                            // GetEntryPath throws for an entry outside path, which ends the whole
                            // extraction and leaves earlier entries already written.
                            var targetFile = GetEntryPath(path, entry.FullName);
                            var dir = Path.GetDirectoryName(targetFile);
                            if (!Directory.Exists(dir))
                                Directory.CreateDirectory(dir);

                            // Directory entries have an empty Name, so only their folder is
                            // created, which the lines above have already done.
                            if (string.IsNullOrEmpty(entry.Name))
                                continue;

                            // Deleting first keeps a shorter entry from leaving old trailing bytes
                            // behind, as OpenOrCreate does not truncate.
                            if (File.Exists(targetFile))
                                File.Delete(targetFile);

                            using (var fsOut = new FileStream(targetFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                                entryStream.CopyTo(fsOut);
                        }
                    }
                }
            }
        }

        private static string GetEntryPath(string path, string entryName)
        {
            // A null or empty path means the current directory, and a trailing separator is added
            // so that a base of "out" does not also accept a sibling folder such as "out2". For
            // example, with base /data/out/, the entry "../x" resolves to /data/x, fails the
            // prefix check and throws.
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                baseDir += Path.DirectorySeparatorChar;

            var targetFile = Path.GetFullPath(Path.Combine(baseDir, entryName));
            if (!targetFile.StartsWith(baseDir, StringComparison.Ordinal))
                throw new IOException("Zip entry '" + entryName + "' lies outside the target directory.");

            return targetFile;
        }

        /// <summary>
        /// Only the first entry is written, and any others are ignored. An empty archive leaves
        /// targetFile untouched, while FileMode.Create truncates an existing target.
        /// </summary>
        public static void UnzipFile(string zipFile, string targetFile)
        {
            using (var file = new FileStream(zipFile, FileMode.Open, FileAccess.Read))
            {
                using (var arc = new ZipArchive(file, ZipArchiveMode.Read))
                {
                    var entry = arc.Entries.FirstOrDefault();
                    if (entry != null)
                    {
                        using (var entryStream = entry.Open())
                        {
                            using (var fsOut = new FileStream(targetFile, FileMode.Create, FileAccess.ReadWrite))
                                entryStream.CopyTo(fsOut);
                        }
                    }
                }
            }
        }

        public static byte[] Unzip(Stream zippedStream)
        {
            // The archive is opened without leaveOpen, so disposing it also disposes zippedStream.
            using (var reader = new ZipArchive(zippedStream))
            {
                var entry = reader.Entries.FirstOrDefault();
                if (entry != null)
                {
                    using (var unzippedEntryStream = entry.Open())
                    {
                        using (var ms = new MemoryStream())
                        {
                            unzippedEntryStream.CopyTo(ms);
                            return ms.ToArray();
                        }
                    }
                }

                return null;
            }
        }

        private static bool Extract(string zip, string folder, bool throwError)
        {
            try
            {
                // The two-argument overload throws if a file it would write already exists, so
                // extracting again over earlier output fails.
                ZipFile.ExtractToDirectory(zip, folder);
                return true;
            }
            catch(Exception e)
            {
                if (throwError)
                    throw e;

                return false;
            }
        }

        /// <summary>
        /// Entries are named by file name only, so two inputs with the same name from different
        /// folders become two entries with the same name. Returns filename on success or null on
        /// any failure; an archive that was only partly written may remain on disk.
        /// </summary>
        public static async Task<string> CreateAsync(string filename, params string[] files)
        {
            return await Task.Run(() => 
            {
                try
                {
                    if (File.Exists(filename))
                        File.Delete(filename);

                    using (var archive = ZipFile.Open(filename, ZipArchiveMode.Create))
                    {
                        foreach (var file in files)
                        {
                            var entry = archive.CreateEntry(Path.GetFileName(file));
                            // Each input is read fully into memory before it is written to its
                            // entry.
                            var bytes = File.ReadAllBytes(file);
                            using (var es = entry.Open())
                            {
                                es.Write(bytes, 0, bytes.Length);
                            }
                        }

                        return filename;
                    }
                }
                catch
                {
                    return null;
                }
            });
        }
    }
}
