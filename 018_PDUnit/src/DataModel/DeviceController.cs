using System;
using JalvaRel.Data;
using JalvaRel.IO;
using JalvaRel.IO.F73;
using JalvaRel.SharedControls;
using PDUnit.DeviceControllers;
using PDUnit.Online;
using PDUnit.ViewModels;

namespace PDUnit.DataModel
{
    /// <summary>
    /// The running online measurement: the reader of the device's data, the PRPD gathered from it,
    /// and recording. One at a time (Current); a measurement page starts it and stops it on leave.
    /// </summary>
    public class DeviceController : IDisposable
    {
        public static DeviceController Current { get; private set; }

        private readonly PRPDBuffer _prpd = new PRPDBuffer();

        /// <summary>
        /// Becomes Current at once (the previous one is stopped), so the measurement views built
        /// after it find it; the reader starts with Start.
        /// </summary>
        public DeviceController(DeviceControllerContext context)
        {
            Context = context;
            Action = GetAction(context.Command);
            Current?.Dispose();
            Current = this;
        }

        public static DeviceActionType GetAction(DeviceControllerComand command)
        {
            switch (command)
            {
                case DeviceControllerComand.UhfOnline: return DeviceActionType.UHFRoot;
                case DeviceControllerComand.AcOnline: return DeviceActionType.ACRoot;
                case DeviceControllerComand.TevOnline: return DeviceActionType.TEVRoot;
                case DeviceControllerComand.HfOnline: return DeviceActionType.HFRoot;
                default: return DeviceActionType.None;
            }
        }

        public static DeviceControllerComand GetCommand(DeviceActionType action)
        {
            switch (action)
            {
                case DeviceActionType.UHFRoot: return DeviceControllerComand.UhfOnline;
                case DeviceActionType.ACRoot: return DeviceControllerComand.AcOnline;
                case DeviceActionType.TEVRoot: return DeviceControllerComand.TevOnline;
                case DeviceActionType.HFRoot: return DeviceControllerComand.HfOnline;
                default: return DeviceControllerComand.NO;
            }
        }

        public DeviceControllerContext Context { get; }

        public DeviceActionType Action { get; }

        public PDUnitOnlineReader Reader { get; private set; }

        public bool IsRec => Reader?.Player != null;

        public bool CanUseSingleMode => Reader != null && Reader.CanUseSingleMode;

        /// <summary>
        /// True while a single-mode record is being filled and not yet shown whole.
        /// </summary>
        public bool HasPendingSingleData => CanUseSingleMode && Reader.SingleModeStage == SingleModeStage.Recording;

        public string LastSavedFile { get; set; }

        private readonly WaveformBuffer _waveform = new WaveformBuffer();

        public event MonitorDataObtainedEventHandler NewDataObtained;

        /// <summary>
        /// Makes this the current measurement: creates the device's reader and starts it.
        /// </summary>
        public bool Start(IDeviceController controller)
        {
            if (Current != this)
            {
                Current?.Dispose();
                Current = this;
            }
            Reader?.Dispose();
            Reader = (PDUnitOnlineReader)controller.CreateOnlineDataReader(Context);
            Reader.Action = Action;
            Reader.NewDataObtained += Reader_NewDataObtained;
            return Reader.Start();
        }

        private void Reader_NewDataObtained(object sender, MonitorDataObtainedEventArgs e)
        {
            var data = e.Descriptor.Data.Find(d => d.Channel == Reader.SelectedChannel) ?? (e.Descriptor.Data.Count > 0 ? e.Descriptor.Data[0] : null);
            if (data != null)
                lock (_prpd)
                    _prpd.Append(data.Pulses, e.Descriptor.Time, p => p.ActualAmplitude, p => p.Phase, data.MeasurementType, Action, true);
            if (data != null && IsRec)
                _waveform.Append(data);
            NewDataObtained?.Invoke(this, e);
        }

        public PRPDBufferItem GetCurrentPrpd()
        {
            lock (_prpd)
                return _prpd.Combine();
        }

        public void ClearPrpd()
        {
            lock (_prpd)
                _prpd.Clear();
        }

        /// <summary>
        /// Sends the start command again, so the device takes the current gain, channel and filter.
        /// </summary>
        public void SendStartCommand()
        {
            Reader?.SendStart();
        }

        /// <summary>
        /// Starts (true) or stops (false) recording the incoming data into a runtime file under the
        /// temp folder; the file is kept as LastSavedFile.
        /// </summary>
        public void Rec(bool start)
        {
            if (Reader == null) return;
            if (start)
            {
                Reader.Player?.Dispose();
                Reader.Player = new RuntimePlayer(FileService.TempPath, DateTime.Now);
                LastSavedFile = Reader.Player.Filename;
                _waveform.Clear();
                Reader.Waveforms.Items.Clear();
            }
            else if (Reader.Player != null)
            {
                LastSavedFile = Reader.Player.Filename;
                // the recorded pulses' waveform (.mswf) goes beside the record, which carries it when saved
                var wave = _waveform.GetFile();
                if (wave != null)
                    System.IO.File.WriteAllBytes(System.IO.Path.ChangeExtension(LastSavedFile, StorageEntry.WAVEFORM), wave);
                Reader.Player.Dispose();
                Reader.Player = null;
            }
        }

        public void Dispose()
        {
            if (Reader != null)
            {
                Reader.NewDataObtained -= Reader_NewDataObtained;
                Reader.Dispose();
            }
            if (Current == this)
                Current = null;
        }
    }
}
