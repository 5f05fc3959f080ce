// Stands in for NModbus4's Modbus.IO.ModbusTransport: sends a request, reads and checks the answer, retries.
using System;
using System.IO;
using System.Threading;
using Modbus.Message;

namespace Modbus.IO
{
    public abstract class ModbusTransport : IDisposable
    {
        internal ModbusTransport(IStreamResource streamResource)
        {
            StreamResource = streamResource ?? throw new ArgumentNullException(nameof(streamResource));
        }

        public IStreamResource StreamResource { get; }

        /// <summary>Further attempts after a timeout, I/O fault, bad frame or a busy slave.</summary>
        public int Retries { get; set; } = 3;

        public int WaitToRetryMilliseconds { get; set; } = 250;

        public int ReadTimeout
        {
            get => StreamResource.ReadTimeout;
            set => StreamResource.ReadTimeout = value;
        }

        public int WriteTimeout
        {
            get => StreamResource.WriteTimeout;
            set => StreamResource.WriteTimeout = value;
        }

        /// <summary>
        /// (Fork) Bytes of an RTU answer read before its length is known. For a function the
        /// transport has no table for, this many bytes are awaited and the rest runs to the line's silence.
        /// </summary>
        public int ResponseFrameStartLength { get; set; } = 4;

        internal T UnicastMessage<T>(IModbusMessage request) where T : IModbusMessage, new()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    StreamResource.DiscardInBuffer();
                    WriteFrame(request);
                    byte[] frame = ReadFrame(request);
                    if (frame.Length < 2) throw new IOException("Response too short.");
                    if (frame[1] == (request.FunctionCode | 0x80))
                        throw new SlaveException(request.FunctionCode, frame.Length > 2 ? frame[2] : (byte)0);
                    if (frame[1] != request.FunctionCode)
                        throw new IOException($"Response function {frame[1]} does not match request function {request.FunctionCode}.");
                    if (frame[0] != request.SlaveAddress)
                        throw new IOException($"Response slave {frame[0]} does not match request slave {request.SlaveAddress}.");
                    var response = new T();
                    response.Initialize(frame);
                    return response;
                }
                catch (SlaveException e) when (e.SlaveExceptionCode == 6 && attempt < Retries)
                {
                    Thread.Sleep(WaitToRetryMilliseconds);
                }
                catch (Exception e) when (e is TimeoutException || e is IOException || e is FormatException)
                {
                    if (attempt < Retries) continue;
                    if (e is TimeoutException && StreamResource is IStreamResourceReconnect reconnect)
                        reconnect.TryReconnect();
                    throw;
                }
            }
        }

        /// <summary>Writes the request with its framing.</summary>
        internal abstract void WriteFrame(IModbusMessage request);

        /// <summary>Reads one answer and returns slave address + PDU.</summary>
        internal abstract byte[] ReadFrame(IModbusMessage request);

        internal byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = StreamResource.Read(buffer, done, count - done);
                if (n <= 0) throw new IOException("Link closed while reading.");
                done += n;
            }
            return buffer;
        }

        public void Dispose() => StreamResource.Dispose();
    }
}
