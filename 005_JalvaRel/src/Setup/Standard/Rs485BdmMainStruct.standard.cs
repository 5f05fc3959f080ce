/*
 * Four serial port settings, each an enum field whose width follows its underlying type, with
 * padding as Pack = 4 requires.
 */
using System.Runtime.InteropServices;

namespace JalvaRel.Setup.Standard
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Rs485BdmMainStruct
    {
        public UsartBaudRateBdmMainStruct BaudRate;
        public UsartParityBdmMainStruct Parity;
        public UsartDataBitsBdmMainStruct DataBits;
        public UsartStopBitsBdmMainStruct StopBits;
    }
}
