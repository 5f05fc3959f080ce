/*
 * Holds two public compile-time integer constants, with values 10 and 50.
 */
using System;

namespace JalvaRel.BLE.Gui
{
    public static class FDM_Constants
    {
        public const Int32 BT_ID_CMD_Size = 10;
        public const Int32 Reserve = 50;
    }
}
