using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.Data;
using PDUnit.Communication.TORROZO;
using TORROZO.Conversion;

namespace PDUnit.Providers
{
    /// <summary>
    /// Task exchange with the task host over a communication interface, in the stack's frames:
    /// the host sends its task XML in a TaskResponse frame (raised as TaskReceived); a result goes
    /// out as FilePushPrepare (a file list naming the file, the task XML in Param, "zip" or "dat"
    /// in Action) followed by FilePush (the file), and the host answers Confirmation or Error.
    /// </summary>
    public class TORROZOProtocolHandler
    {
        private readonly ICommunicationInterface _interface;
        private readonly FrameProcessor _frames = new FrameProcessor();
        private volatile bool _confirmed;
        private volatile bool _refused;

        public TORROZOProtocolHandler(ICommunicationInterface communicationInterface)
        {
            _interface = communicationInterface;
            _interface.DataReceived += DataReceived;
        }

        public event TaskEventHandler TaskReceived;

        private void DataReceived(object sender, CommunicationInterfaceEventArgs e)
        {
            foreach (var f in _frames.Parse(e.Data))
            {
                switch (f.Command)
                {
                    case StackCommand.TaskResponse:
                        TaskReceived?.Invoke(this, new TaskEventArgs(TaskXml.Parse(Encoding.UTF8.GetString(f.Payload), TaskProviderXml.TORROZO)));
                        break;
                    case StackCommand.Confirmation:
                        _confirmed = true;
                        break;
                    case StackCommand.Error:
                        _refused = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Sends one result file with its task XML; true when the host confirms it within the
        /// timeout (ms), false when it refuses, the link drops, or control asks to abort or retry.
        /// </summary>
        public async Task<bool> SendOneAsync(List<TaskXml> task, byte[] file, int timeout, bool zip, CommCancellationToken control)
        {
            _confirmed = false;
            _refused = false;
            var name = zip ? "tasks.zip" : task.SelectMany(t => t.GetAll(i => !string.IsNullOrEmpty(i.Filename))).FirstOrDefault()?.Filename;
            var list = new FileList
            {
                Type = FileListType.Task,
                Param = TaskXml.Save(task).ToString(),
                Action = zip ? "zip" : "dat",
                Items = { new File { Path = name, Type = FileType.File } }
            };
            _interface.Write(Frame.Wrap(Encoding.UTF8.GetBytes(list.ToXml()), StackCommand.FilePushPrepare));
            _interface.Write(Frame.Wrap(file, StackCommand.FilePush));
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < timeout)
            {
                if (_confirmed)
                    return true;
                if (_refused || control.Abort || control.Retry || !_interface.Connected)
                    return false;
                await Task.Delay(10);
            }
            return false;
        }

        public void Stop()
        {
            _interface.DataReceived -= DataReceived;
        }
    }
}
