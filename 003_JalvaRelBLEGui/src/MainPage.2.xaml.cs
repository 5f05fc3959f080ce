/*
 * Defines a byte-backed enum of six phase values, numbered 0 to 5 in declaration order.
 */
using JalvaRel.BLE.Gui.Resx;
using OxyPlot.Series;

namespace JalvaRel.BLE.Gui
{
    public enum DB2Phase : byte
    {
        A,
        B,
        C,
        Al,
        Bl,
        Cl
    }
}
