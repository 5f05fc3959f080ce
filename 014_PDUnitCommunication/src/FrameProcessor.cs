using System;
using System.Collections.Generic;
using System.IO;

namespace PDUnit.Communication
{
    /// <summary>
    /// Gathers received chunks and cuts them into frames (see <see cref="Frame"/>). A frame longer
    /// than MaxFrameSize, or with a negative length, throws away what is buffered.
    /// </summary>
    public class FrameProcessor
    {
        private readonly object _lock = new object();
        private MemoryStream _buffer = new MemoryStream();

        public int MaxFrameSize { get; set; } = int.MaxValue;

        public List<Frame> Parse(byte[] data)
        {
            var frames = new List<Frame>();
            lock (_lock)
            {
                _buffer.Write(data, 0, data.Length);
                var bytes = _buffer.GetBuffer();
                var length = (int)_buffer.Length;
                var offset = 0;
                while (length - offset >= Frame.HeaderSize)
                {
                    var command = (StackCommand)BitConverter.ToUInt16(bytes, offset);
                    var size = BitConverter.ToInt32(bytes, offset + 2);
                    if (size < 0 || size > MaxFrameSize)
                    {
                        offset = length;
                        break;
                    }
                    if ((long)length - offset - Frame.HeaderSize < size)
                        break;
                    var payload = new byte[size];
                    Buffer.BlockCopy(bytes, offset + Frame.HeaderSize, payload, 0, size);
                    frames.Add(new Frame(command, payload));
                    offset += Frame.HeaderSize + size;
                }
                if (offset > 0)
                    Keep(bytes, offset, length - offset);
            }
            return frames;
        }

        /// <summary>
        /// Gives back the memory a large frame took; bytes of a frame not yet complete are kept.
        /// </summary>
        public void Flush()
        {
            lock (_lock)
            {
                Keep(_buffer.GetBuffer(), 0, (int)_buffer.Length);
            }
        }

        private void Keep(byte[] bytes, int offset, int count)
        {
            var rest = new MemoryStream();
            rest.Write(bytes, offset, count);
            _buffer = rest;
        }
    }
}
