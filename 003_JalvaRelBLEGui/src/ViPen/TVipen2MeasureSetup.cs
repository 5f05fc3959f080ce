using System.Runtime.InteropServices;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// What the app writes to the ViPen-2 to run a command: the command, then the measurement setup.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TVipen2MeasureSetup
    {
        public VIPEN2_BT_COMMAND Command;
        public MEAS_TYPE MeasType;
        public MEAS_UNITS Units;
        public SETUP_DX Dx;
        public SETUP_ALLX AllX;
        public SETUP_AVG Avg;
        public byte IsFull;

        public static TVipen2MeasureSetup Measurement(VIPEN2_BT_COMMAND command, ViPen2Settings settings)
        {
            return new TVipen2MeasureSetup
            {
                Command = command,
                MeasType = settings.MeasType.Value,
                Units = settings.Units.Value,
                Dx = settings.Dx.Value,
                AllX = settings.AllX.Value,
                Avg = settings.Avg.Value,
                IsFull = (byte)(settings.IsFull ? 1 : 0)
            };
        }

        public static TVipen2MeasureSetup Stop()
        {
            return new TVipen2MeasureSetup { Command = VIPEN2_BT_COMMAND.STOP };
        }
    }
}
