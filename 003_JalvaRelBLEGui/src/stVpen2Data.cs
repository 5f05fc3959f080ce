/*
 * Holds one ViPen 2 header and its blocks; the list is never null.
 */
using System.Collections.Generic;

namespace JalvaRel.BLE.Gui
{
    public class stVPen2Data
    {
        public stVPen2Header Header;
        public List<stVPen2Block> Blocks { get; } = new List<stVPen2Block>();


    }
}
