using JalvaRel.IO.Core;
using Modbus.Device;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace JalvaRel.IO.F73
{
    public class F73RuntimeReader : IDisposable
    {
        readonly Function73Reader _reader = new Function73Reader();
        readonly ModbusMaster _master;
        readonly byte _deviceAddress;
        bool _canRead;
        Thread _readThread;
        DateTime _lastTime;

        public F73RuntimeReader(ModbusMaster master, byte deviceAddress)
        {
            _deviceAddress = deviceAddress;
            _master = master;
        }

        public Function73Reader Reader => _reader;

        public void Start()
        {
            _canRead = true;
            _lastTime = DateTime.Now.Subtract(TimeSpan.FromMinutes(1));
            _readThread = new Thread(ReadProc) { IsBackground = true };
            _readThread.Start();
        }

        void ReadProc()
        {
            while (_canRead)
            {
                try
                {
                    Read();
                }
                catch (Exception exc)
                {
                    OutDebugMessage(exc);
                }
            }
        }

        static void OutDebugMessage(Exception exc)
        {
#if DEBUG || HYBRIDMODE
            System.Diagnostics.Debug.WriteLine(exc);
#endif
        }

        public void Stop()
        {
            _canRead = false;
            if (_readThread != null)
            {
                TryAbortThread();
            }
        }

        void TryAbortThread()
        {
            try
            {
                _readThread?.Interrupt();
            }
            catch
            {
                // do nothing
            }
            finally
            {
                _readThread = null;
            }
        }

        readonly string _measurementString = "SINGLE;";
        readonly string _busyString = "BUSY";

        void Read()
        {
            var bRes = SendString(string.Format("{0} ?;", _busyString));
            if (bRes.Contains("BUSY 0"))
            {
                var res = SendString(_measurementString);
                if (res.Contains(_measurementString))
                {
                    for (var i = 0; i < 1000; i++)
                    {
                        bRes = SendString(string.Format("{0} ?;", _busyString));
                        if (bRes.Contains("BUSY 0"))
                            break;
                        Thread.Sleep(5);
                    }

                    _reader.Execute(_deviceAddress,
                        new F73ExecutionCondition
                        {
                            ReadSignalCase = ReadSignalCase.LAST,
                            Command73 = 4,
                            From = _lastTime
                        }, _master);
                    _lastTime = DateTime.Now;

                }
            }
            else
            {
                Thread.Sleep(200);
            }
        }

        string SendString(string command)
        {
            var res = _master.UserStrFunctionCode(_deviceAddress, Encoding.ASCII.GetBytes(command));
            return Encoding.ASCII.GetString(res.CustomDataArray.ToArray());
        }

        public void Dispose()
        {
            Stop();
            _master.Dispose();
        }
    }
}
