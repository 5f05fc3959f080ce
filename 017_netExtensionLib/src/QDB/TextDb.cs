/*
 * Keeps records as UTF-8 text lines of the form "key;base64(data)" ending in CRLF, written
 * straight to a FileStream. Poll, GetMinIndexKey and Rebuild rewind to the start, read lines
 * through a shared StreamReader, and then restore the earlier position so appends carry on where
 * they were. TextDbPool keeps one open TextDb per path and updates an item's timestamp on every
 * Get. When the pool grows past MaxPoolsSize it closes the entry with the oldest timestamp, and a
 * timer closes entries not fetched within PoolItemLifespan. The pool's Rebuild filters a file into
 * tempPath and moves that file into place once the pooled instance is closed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;

namespace netExtensionLib.QDB
{
    public class TextDbPool : IDisposable
    {
        public object Lock { get; } = new object();
        public TimeSpan PoolItemLifespan { get; set; } = TimeSpan.FromMinutes(1);
        internal ConcurrentDictionary<string, TextDbPoolItem> Items { get; } = new ConcurrentDictionary<string, TextDbPoolItem>();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread every 30 s, so eviction runs
        /// alongside callers and takes the same Lock as Get.
        /// </summary>
        readonly Timer _expiredTimer = new Timer(30000);
        public TextDbPool(int maxPoolsSize = 10)
        {
            MaxPoolsSize = maxPoolsSize;
            _expiredTimer.Elapsed += _expiredTimer_Elapsed;
            _expiredTimer.Start();
        }

        /// <summary>
        /// Created is refreshed on every Get, so it works as a last-use time. With a 1-minute
        /// lifespan and a 30-second tick, an idle database is closed between about 1 and 1.5
        /// minutes after its last Get.
        /// </summary>
        private void _expiredTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                lock (Lock)
                {
                    var time = DateTime.Now;
                    foreach (var itemKey in Items.Where(v => time - v.Value.Created > PoolItemLifespan).Select(i => i.Key).ToArray())
                    {
                        if (Items.TryRemove(itemKey, out var item))
                            item.Database.Dispose();
                    }
                }
            }
            catch { }
        }
        public int MaxPoolsSize { get; }

        /// <summary>
        /// The file is replaced only when the filtered copy succeeded and the path was still in the
        /// pool. The pooled instance is disposed first because its open FileStream would block
        /// File.Delete, and the next Get(path) opens the new file.
        /// </summary>
        public void Rebuild(string path, long from, long to, string tempPath)
        {
            lock (Lock)
            {
                var db = Get(path);
                if (db.Rebuild(tempPath, from, to))
                {
                    if (Items.TryRemove(path, out var item))
                    {
                        item.Database.Dispose();
                        File.Delete(path);
                        File.Move(tempPath, path);
                    }
                }
            }
        }


        /// <summary>
        /// Creates and caches a database on a miss, then stamps it as just used. Example: with
        /// MaxPoolsSize 10, fetching an 11th distinct path makes 11 entries, so the one with the
        /// oldest timestamp is removed and disposed, bringing the count back to 10.
        /// </summary>
        public TextDb Get(string path)
        {
            lock (Lock)
            {
                if (!Items.TryGetValue(path, out var item))
                {
                    item = new TextDbPoolItem
                    {
                        Database = new TextDb(path),
                    };

                    Items.TryAdd(path, item);
                }

                item.Created = DateTime.Now;
                if (Items.Count > MaxPoolsSize)
                {
                    //remove old one
                    var oldKey = Items.OrderBy(i => i.Value.Created).Select(v => v.Key).FirstOrDefault();
                    if (oldKey != null)
                    {
                        if (Items.TryRemove(oldKey, out var old))
                            old.Database.Dispose();
                    }
                }
                return item.Database;
            }
        }

        /// <summary>
        /// Unhooks and disposes the timer first so no eviction runs while the remaining databases
        /// are closed.
        /// </summary>
        public void Dispose()
        {
            lock (Lock)
            {
                try
                {
                    _expiredTimer.Elapsed -= _expiredTimer_Elapsed;
                    _expiredTimer.Dispose();
                    foreach (var item in Items)
                        item.Value.Database.Dispose();
                    Items.Clear();
                }
                catch { }
            }
        }
    }

    internal class TextDbPoolItem
    {
        public TextDb Database { get; set; }
        public DateTime Created { get; set; } = DateTime.Now;
    }

    public class TextDb : IDisposable
    {
        public Encoding SelectedEncoding { get; } = Encoding.UTF8;
        /// <summary>
        /// Appended after every record; StreamReader.ReadLine also treats "\r\n" as a line end, so
        /// reads split records correctly.
        /// </summary>
        public string NEWLINE = "\r\n";
        public object Lock { get; } = new object();

        public TextDb(string path)
        {
            Path = path;
            // This FileStream constructor shares the file for reading only, so a second TextDb
            // opening the same path for writing fails; the pool avoids that by keeping one
            // instance per path.
            Stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            if (Stream.Length > 0)
                Stream.Position = Stream.Length - 1;
            Writer = new StreamWriter(Stream, SelectedEncoding);
            Reader = new StreamReader(Stream, SelectedEncoding);
        }

        public StreamWriter Writer { get; }
        public StreamReader Reader { get; }

        /// <summary>
        /// Writes through Stream, not Writer, at the current position. Example: index 5 with bytes
        /// {1,2,3} becomes "5;AQID\r\n". Base64 never contains ';', so Split(';') gives exactly two
        /// parts. Any failure, including null data, is swallowed silently.
        /// </summary>
        public void Append(long index, byte[] data)
        {

            try
            {
                lock (Lock)
                {
                    var datatowrite = SelectedEncoding.GetBytes($"{index};{Convert.ToBase64String(data)}");
                    Stream.Write(datatowrite, 0, datatowrite.Length);
                    datatowrite = SelectedEncoding.GetBytes(NEWLINE);
                    Stream.Write(datatowrite, 0, datatowrite.Length);
                }
            }
            catch { }
        }

        /// <summary>
        /// Decodes and re-encodes each line whose key is in [from, to), skipping malformed lines.
        /// An IOException or ObjectDisposedException aborts the copy and returns false. Flush(true)
        /// pushes the copy to disk before the pool moves it over the original.
        /// </summary>
        public bool Rebuild(string tempPath, long from, long to)
        {
            lock (Lock)
            {
                try
                {
                    if (File.Exists(tempPath))
                        File.Delete(tempPath);

                    using (var db = new TextDb(tempPath))
                    {
                        //Save stream position
                        var pos = Stream.Position;

                        try
                        {
                            Stream.Position = 0;

                            string lineStr = null;
                            while ((lineStr = Reader.ReadLine()) != null)
                            {
                                try
                                {
                                    var line = lineStr.Split(';');
                                    //Key,Data
                                    var key = Convert.ToInt64(line[0]);
                                    if (key >= from && key < to)
                                    {
                                        var data = Convert.FromBase64String(line[1]);
                                        var datatowrite = SelectedEncoding.GetBytes($"{key};{Convert.ToBase64String(data)}{NEWLINE}");
                                        db.Stream.Write(datatowrite, 0, datatowrite.Length);
                                    }
                                }
                                catch (Exception ex) when (!(ex is IOException || ex is ObjectDisposedException)) { continue; }
                            }

                            db.Stream.Flush(true);
                            return true;
                        }
                        catch { return false; }
                        finally
                        {
                            //Restore stream position
                            Stream.Position = pos;
                        }
                    }
                }
                catch { return false; }

            }
        }

        /// <summary>
        /// Returns the key on the first line that parses, which is the smallest key only if keys
        /// were appended in ascending order. The reader's buffer is discarded before and after, so
        /// it does not serve text buffered from an earlier position.
        /// </summary>
        public bool GetMinIndexKey(out long key)
        {
            key = 0;
            try
            {
                lock (Lock)
                {
                    //Save stream position
                    var pos = Stream.Position;

                    try
                    {
                        Stream.Position = 0;
                        Reader.DiscardBufferedData();

                        string lineStr = null;
                        while ((lineStr = Reader.ReadLine()) != null)
                        {
                            try
                            {
                                var line = lineStr.Split(';');
                                //Key,Data
                                key = Convert.ToInt64(line[0]);
                                return true;
                            }
                            catch { continue; }
                        }
                    }
                    finally
                    {
                        //Restore stream position
                        Reader.DiscardBufferedData();
                        Stream.Position = pos;
                    }
                }

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// The key range is half-open and results come in file order; a key appended twice is
        /// returned twice. Lines that fail to parse are skipped.
        /// </summary>
        public List<KeyValuePair<long, byte[]>> Poll(long from, long to)
        {
            lock (Lock)
            {
                var result = new List<KeyValuePair<long, byte[]>>();
                //Save stream position
                var pos = Stream.Position;

                try
                {
                    //Read all lines
                    Stream.Position = 0;

                    string lineStr = null;
                    while ((lineStr = Reader.ReadLine()) != null)
                    {
                        try
                        {
                            var line = lineStr.Split(';');
                            //Key,Data
                            var key = Convert.ToInt64(line[0]);
                            if (key >= from && key < to)
                            {
                                var data = Convert.FromBase64String(line[1]);
                                result.Add(new KeyValuePair<long, byte[]>(key, data));
                            }
                        }
                        catch { continue; }

                    }

                    return result;
                }
                catch { return result; }
                finally
                {
                    //Restore stream position
                    Stream.Position = pos;
                }
            }
        }

        public FileStream Stream { get; }
        public string Path { get; }

        public void Dispose()
        {
            lock (Lock)
            {
                try
                {
                    // Only the FileStream is disposed here; Writer and Reader wrap that same
                    // stream.
                    Stream?.Dispose();
                }
                catch { }
            }
        }
    }
}
