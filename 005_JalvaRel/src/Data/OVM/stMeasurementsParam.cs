using System;
using System.Runtime.InteropServices;

namespace JalvaRel.Data.OVM
{
    /// <summary>
    /// Header of an OVM overvoltage record: block info, calculated device data, calculation and
    /// detail settings, PPS delay. Date is yyyymmdd and Time hhmmss of the measurement, which is
    /// both its start and its save time.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 4)]
    public struct stMeasurementsParam : IBasicSignalProcessingResult
    {
        public stBlockDataParam BlockDataParam;
        public stCalcDataDevice CalcDataDevice;
        public stCalculate Calculate;
        public stDetailed Detailed;
        public stDelayPPS32kHz DelayPPS32kHz;

        public DateTime StartTime => new DateTime((int)(CalcDataDevice.Date / 10000), (int)(CalcDataDevice.Date / 100 % 100), (int)(CalcDataDevice.Date % 100),
            (int)(CalcDataDevice.Time / 10000), (int)(CalcDataDevice.Time / 100 % 100), (int)(CalcDataDevice.Time % 100));

        public DateTime SaveTime => StartTime;
    }
}
