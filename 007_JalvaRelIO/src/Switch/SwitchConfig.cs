/*
 * Holds a switch's output channel list, which views observe through BaseViewModel. Default builds
 * channelNumber disabled channels numbered from 0, each fed from input 0 at the given level, for
 * example 15 at level 7 for Switch215.
 */
using JalvaRel.Data;
using JalvaRel.IO.Switch;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.IO.Switch
{
    public class SwitchConfig
        : BaseViewModel
    {
        public int SwitchIndex { get; set; }

        public List<SwitchOutputChannel> Channels { get; } = new List<SwitchOutputChannel>();

        public static SwitchConfig Default(int channelNumber, int level = 7)
        {
            SwitchConfig sconfig = new SwitchConfig();
            for (ushort i = 0; i < channelNumber; i++)
            {
                sconfig.Channels.Add(new SwitchOutputChannel { InputChannel = 0, Number = i, IsEnabled = false, Level = level });
            }
            return sconfig;
        }

        /// <summary>
        /// Looks a channel up by its Number, not by list position; it returns null when none
        /// matches, and the first match wins on duplicates.
        /// </summary>
        public SwitchOutputChannel? this[int channel]
        {
            get
            {
                return Channels.FirstOrDefault(c => c.Number == channel);
            }
        }
    }
}
