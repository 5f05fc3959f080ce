/*
 * Thread-safe byte queue over a MemoryStream. DRUsbDirect's receive event appends incoming bytes
 * at WritePosition, while Read consumes from a separate Position, both under one lock. Consumed
 * bytes are never trimmed, so the buffer grows until Flush replaces it.
 */
using System;
using System.IO;

namespace WeltaRel
{
    internal class LockedStream : IDisposable
    {
        private object Lock { get; } = new object();
        private MemoryStream Stream { get; set; } = new MemoryStream();

        /// <summary>
        /// Kept apart from Position so that appends always land at the end, whatever the read
        /// cursor's position.
        /// </summary>
        public long WritePosition = 0;
        public void Write(byte[] buffer, int offset, int count)
        {
            lock (Lock)
            {
                Stream.Position = WritePosition;
                Stream.Write(buffer, offset, count);
                WritePosition = Stream.Position;
                Length = Stream.Length;
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            lock (Lock)
            {
                Stream.Position = Position;
                var res = Stream.Read(buffer, offset, count);
                Position += res;
                return res;
            }
        }

        /// <summary>
        /// Discards all buffered data and zeroes both cursors and Length; nothing is written
        /// anywhere.
        /// </summary>
        public void Flush()
        {
            lock (Lock)
            {
                Length = 0;
                Position = 0;
                WritePosition = 0;
                Stream?.Dispose();
                Stream = new MemoryStream();
            }
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            try
            {
                lock (Lock)
                {
                    Stream.Dispose();
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Set only by Write and Flush; DRUsbDirect.Read waits until Length minus Position reaches
        /// the requested count.
        /// </summary>
        public long Length { get; private set; }
        public long Position { get; private set; }
    }
}
