/*
 * Stores long-keyed byte blobs in one file. A marshalled QDBHeader sits at offset 0, followed by
 * records that are each a 4-byte length plus the payload. Once the file is finalized, an index of
 * 16-byte key/offset pairs starts at IndexOffset, and an optional footer blob follows it. The
 * constructor reads the header and rebuilds the in-memory index, while Append writes records and
 * extends the index only in memory. FinalizeFile writes the index and footer and then rewrites the
 * header, after which appends are ignored; Dispose finalizes automatically. Every stream access
 * goes through _iolock because reads and writes share one FileStream position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace netExtensionLib.QDB
{
    /// <summary>
    /// QUICK DB - Single file
    /// </summary>
    public class QDBCore : IDisposable
    {
        /// <summary>
        /// Written into the header only by FinalizeFile; the header that Append writes for a new
        /// file is a default QDBHeader.
        /// </summary>
        private const byte VERSION = 2;
        private readonly FileStream _stream;
        /// <summary>
        /// The marshalled size of QDBHeader, used as both the read length and the write length, so
        /// the header on disk follows the struct's marshalled layout.
        /// </summary>
        private readonly int _headerSize;
        private readonly bool _isReadOnly;

        private readonly QDBHeader _header;
        private string _connection;
        private readonly object _iolock = new object();
        /// <summary>
        /// End of the last record, where the next Append writes. It is 0 for a new file, which
        /// makes Append write the header first. For an opened file it starts at IndexOffset, so new
        /// records overwrite the old index area, and FinalizeFile writes the index again after
        /// them.
        /// </summary>
        private long _position = 0;
        /// <summary>
        /// Maps each key to the absolute file offset of its record's 4-byte length prefix.
        /// </summary>
        private readonly Dictionary<long, long> _index = new Dictionary<long, long>();
        private bool _isFinalized = false;

        public QDBCore(string connection, bool isReadOnly)
        {

            _isReadOnly = isReadOnly;

            _connection = connection;
            _headerSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(QDBHeader));
            // Read-write opens are exclusive; read-only opens let other readers share the file but
            // not writers.
            FileShare shareMode = FileShare.None;
            FileAccess access = FileAccess.ReadWrite;
            if (isReadOnly)
            {
                access = FileAccess.Read;
                shareMode = FileShare.Read;
            }

            // OpenOrCreate creates a missing file empty; the header branch below is then skipped
            // and _header keeps its default value.
            _stream = new FileStream(_connection, FileMode.OpenOrCreate, access, shareMode);

            //READ HEADER
            if (_stream.Length >= _headerSize)
            {
                byte[] headerData = new byte[_headerSize];
                _stream.Read(headerData, 0, _headerSize);
                _header = headerData.Deserialize<QDBHeader>();

                _stream.Position = _header.IndexOffset;

                _position = _header.IndexOffset;


                //READ INDEX
                byte[] InData = new byte[8 + 8];
                // Reads key/offset pairs until Read returns 0, the stream reaches the footer, or a
                // key repeats. For example, three entries with no footer read 48 bytes, and the
                // fourth Read returns 0.
                while (true)
                {
                    if (_header.HasFooter == 1 && _header.FooterOffset == _stream.Position)
                        break;
                    int readed = _stream.Read(InData, 0, InData.Length);
                    if (readed == 0)
                        break;

                    long key = BitConverter.ToInt64(InData, 0);
                    long offset = BitConverter.ToInt64(InData, 8);

                    if (_index.ContainsKey(key))
                    {
                        break;
                    }

                    _index.Add(key, offset);
                }
            }

        }

        public QDBHeader Header => _header;

        /// <summary>
        /// Scans every key, since Dictionary keeps no order; an empty index leaves key at 0 and
        /// returns false.
        /// </summary>
        public bool GetMinIndexKey(out long key)
        {
            key = 0;
            try
            {
                lock (_iolock)
                {
                    if (Index.Count > 0)
                    {
                        key = Index.Keys.Min();
                        return true;
                    }
                }

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// The range is half-open, so from=10 and to=20 covers keys 10 through 19. Results follow
        /// Dictionary enumeration order, not key order. Read re-enters _iolock, which is allowed on
        /// the same thread, and a record that cannot be read is skipped.
        /// </summary>
        public List<KeyValuePair<long, byte[]>> Poll(long from, long to)
        {
            lock (_iolock)
            {
                var result = new List<KeyValuePair<long, byte[]>>();

                try
                {
                    foreach (var entry in Index)
                    {
                        if (entry.Key >= from && entry.Key < to)
                        {
                            byte[] data = Read(entry.Key);
                            if (data == null)
                                continue;

                            result.Add(new KeyValuePair<long, byte[]>(entry.Key, data));
                        }
                    }

                    return result;
                }
                catch { return result; }
            }
        }

        /// <summary>
        /// Copies records in [from, to) into a new store at tempPath, which is finalized when the
        /// using block disposes it. This instance and its file are not changed. If a Read returns
        /// null, the copy's Append throws on null data and the method returns false.
        /// </summary>
        public bool Rebuild(string tempPath, long from, long to)
        {
            lock (_iolock)
            {
                try
                {
                    if (File.Exists(tempPath))
                        File.Delete(tempPath);

                    using (var db = new QDBCore(tempPath, false))
                    {
                        foreach (var entry in Index)
                        {
                            if (entry.Key >= from && entry.Key < to)
                            {
                                byte[] data = Read(entry.Key);
                                db.Append(entry.Key, data);
                            }
                        }
                    }

                    return true;
                }
                catch { return false; }
            }
        }

        public Dictionary<long, long> Index => _index;


        public bool IsFinalized { get => _isFinalized; set => _isFinalized = value; }

        /// <summary>
        /// Moves the shared stream just past the record's length prefix and returns that stream
        /// itself, with len holding the payload size. The lock is released on return, so the caller
        /// has to read the len bytes before any other call on this instance moves the position.
        /// Disposing the returned stream closes this store's file.
        /// </summary>
        public Stream GetStreamAt(long key, out int len)
        {
            lock (_iolock)
            {
                len = 0;


                if (_index.TryGetValue(key, out long offset))
                {
                    if (_stream.Position != offset)
                        _stream.Position = offset;

                    byte[] datalen = new byte[4];
                    if (_stream.Read(datalen, 0, datalen.Length) != datalen.Length)
                        return null;

                    len = BitConverter.ToInt32(datalen, 0);

                    if (len <= 0)
                        return null;

                    return _stream;
                }

                return null;

            }
        }

        /// <summary>
        /// Returns null for an unknown key, a short read, or a length prefix that is zero or
        /// negative.
        /// </summary>
        public byte[] Read(long key)
        {
            lock (_iolock)
            {
                if (_index.TryGetValue(key, out long offset))
                {
                    if (_stream.Position != offset)
                        _stream.Position = offset;

                    byte[] datalen = new byte[4];
                    if (_stream.Read(datalen, 0, datalen.Length) != datalen.Length)
                        return null;

                    int len = BitConverter.ToInt32(datalen, 0);

                    if (len <= 0)
                        return null;

                    byte[] Data = new byte[len];
                    if (_stream.Read(Data, 0, Data.Length) != Data.Length)
                        return null;

                    return Data;
                }
            }

            return null;
        }

        /// <summary>
        /// Read-only and finalized stores ignore the call, and a duplicate key keeps its first
        /// value. Null or empty data is rejected because a zero length would read back as null.
        /// </summary>
        public void Append(long key, byte[] data)
        {
            if (_isReadOnly)
                return;

            if (data == null || data.Length == 0)
                throw new Exception("Data can not be NULL or empty!");

            lock (_iolock)
            {
                if (_isFinalized)
                    return;

                if (_index.ContainsKey(key))
                    return;

                //INIT
                if (_position == 0)
                {
                    //WRITE INIT VALUES
                    _stream.Write(new QDBHeader().Serialize(), 0, _headerSize);
                }
                else
                {
                    //SEEK
                    if (_stream.Position != _position)
                        _stream.Position = _position;
                }

                //PREPARE
                long offset = _stream.Position;

                //WRITE
                _stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                _stream.Write(data, 0, data.Length);

                //APPEND INDEX
                _index.Add(key, offset);

                //INCREMENT POSITION
                _position = _stream.Position;
            }
        }

        /// <summary>
        /// Uses the header loaded at open, so a footer written by FinalizeFile in this session
        /// shows up only after the file is reopened. The stream position is put back afterwards so
        /// a later Append is not affected.
        /// </summary>
        public byte[] ReadFooter()
        {
            if (_header.HasFooter == 0 || _header.FooterSize == 0 || _header.FooterOffset == 0)
                return null;

            lock (_iolock)
            {
                long pos = _stream.Position;

                if (_stream.Position != _header.FooterOffset)
                    _stream.Position = _header.FooterOffset;

                byte[] data = new byte[_header.FooterSize];

                _stream.Read(data, 0, _header.FooterSize);

                _stream.Position = pos;

                return data;
            }
        }

        /// <summary>
        /// Steps run in this order: the index is written at _position, the footer right after it,
        /// the file is cut to that length, and the header is written last. That way IndexOffset and
        /// FooterOffset point at bytes already written. Only the first call has any effect.
        /// </summary>
        public void FinalizeFile(byte[] footer = null)
        {
            lock (_iolock)
            {
                if (_isFinalized || _isReadOnly)
                    return;

                _isFinalized = true;
                var newHeader = new QDBHeader
                {
                    Version = VERSION,
                };


                //WRITE INDEX
                if (_position == 0)
                    _position = _headerSize;
                newHeader.IndexOffset = _position;
                if (_stream.Position != _position)
                    _stream.Position = _position;

                foreach (var kvp in _index)
                {
                    //FIRST KEY
                    _stream.Write(BitConverter.GetBytes(kvp.Key), 0, 8);

                    //THEN OFFSET
                    _stream.Write(BitConverter.GetBytes(kvp.Value), 0, 8);
                }


                //FOOTER
                if (footer != null)
                {
                    newHeader.HasFooter = 1;
                    newHeader.FooterSize = footer.Length;
                    newHeader.FooterOffset = _stream.Position;
                    _stream.Write(footer, 0, footer.Length);
                }

                // Cuts off whatever lay past the new end, such as an older and longer index.
                _stream.SetLength(_stream.Position);


                //WRITE HEADER
                _stream.Position = 0;
                _stream.Write(newHeader.Serialize(), 0, _headerSize);
            }
        }

        public string Connection { get => _connection; set => _connection = value; }



        public void Dispose()
        {
            // Finalizes with no footer, so a footer has to be passed to an explicit FinalizeFile
            // call before Dispose; after the first finalize, later calls return early.
            FinalizeFile();

            lock (_iolock)
            {
                _stream.Dispose();
            }
        }
    }



    /// <summary>
    /// Converts between blittable structs and byte arrays through Marshal, matching the struct's
    /// marshalled layout.
    /// </summary>
    internal static class QDBExtensions
    {
        public static T Deserialize<T>(this IEnumerable<byte> data)
        {
            return data.ToArray().Deserialize<T>();
        }


        static public T Deserialize<T>(this byte[] data)
        {
            // Pinned so the GC cannot move the array while PtrToStructure reads from its address.
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                return (T)System.Runtime.InteropServices.Marshal.PtrToStructure(
                    handle.AddrOfPinnedObject(), typeof(T));
            }
            catch (System.Exception ex)
            {
                // Failures are only printed to debug output, and the method then returns
                // default(T) instead of throwing.
                System.Diagnostics.Debug.Print(ex.ToString());
            }
            finally
            {
                handle.Free();
            }

            return default(T);
        }

        public static byte[] Serialize<T>(this T str)
        {
            int size = System.Runtime.InteropServices.Marshal.SizeOf<T>(str);
            byte[] arr = new byte[size];

            // StructureToPtr needs unmanaged memory, so the struct is marshalled there first and
            // then copied into the managed array; the finally block frees that memory even if
            // marshalling throws.
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);

            try
            {
                System.Runtime.InteropServices.Marshal.StructureToPtr<T>(str, ptr, false);
                System.Runtime.InteropServices.Marshal.Copy(ptr, arr, 0, size);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }

            return arr;
        }

        /// <summary>
        /// Deep-copies a struct by serializing and deserializing it, so only marshalled fields
        /// survive.
        /// </summary>
        public static T CopyObject<T>(this T source)
        {
            return source.Serialize().Deserialize<T>();
        }
    }




}
