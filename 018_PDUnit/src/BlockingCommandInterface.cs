using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;

namespace PDUnit
{
    /// <summary>
    /// Request and reply over a communication interface: Write sends one frame and waits for the
    /// next frame the other side sends back (null when none comes within the timeout or control
    /// aborts). The interface itself stays open when this is disposed.
    /// </summary>
    public class BlockingCommandInterface : IDisposable
    {
        public static TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(5);

        private readonly ICommunicationInterface _interface;
        private readonly CommCancellationToken _control;
        private readonly FrameProcessor _frames = new FrameProcessor();
        private readonly ConcurrentQueue<Frame> _received = new ConcurrentQueue<Frame>();

        public BlockingCommandInterface(ICommunicationInterface communicationInterface, CommCancellationToken control)
        {
            _interface = communicationInterface;
            _control = control;
            _interface.DataReceived += DataReceived;
        }

        private void DataReceived(object sender, CommunicationInterfaceEventArgs e)
        {
            foreach (var f in _frames.Parse(e.Data))
                _received.Enqueue(f);
        }

        public Task<Frame> Write(byte[] frame) => Write(frame, Timeout);

        public async Task<Frame> Write(byte[] frame, TimeSpan timeout)
        {
            while (_received.TryDequeue(out _))
            {
            }
            _interface.Write(frame);
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < timeout)
            {
                if (_received.TryDequeue(out var reply))
                    return reply;
                if (_control != null && _control.Abort)
                    return null;
                await Task.Delay(5);
            }
            return null;
        }

        public void Dispose()
        {
            _interface.DataReceived -= DataReceived;
        }
    }
}
