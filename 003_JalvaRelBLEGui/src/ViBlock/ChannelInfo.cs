using System.Linq;
using JalvaRel.BLE.Gui.ViewModels;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// One ViBlock channel and the axis it is mounted on.
    /// </summary>
    public class ChannelInfo : BaseViewModel
    {
        public ChannelInfo(int index)
        {
            Index = index;
            Position.PropertyChanged += (s, e) => OnPropertyChanged(nameof(ShortText));
        }

        public int Index { get; }

        public string Title => $"{Translate.Get("Channel")} {Index + 1}";

        public EnumWrapper<ChannelPosition> Position { get; } = EnumWrapper<ChannelPosition>.Create(ChannelPosition.None, GetPosition);

        public string ShortText => ViBlockPageViewModel.GetShortName((byte)Index, Vpo());

        public static string GetPosition(ChannelPosition value)
        {
            switch (value)
            {
                case ChannelPosition.Vertical:
                    return Translate.Get("D_Vert");
                case ChannelPosition.Cross:
                    return Translate.Get("D_Cross");
                case ChannelPosition.Axial:
                    return Translate.Get("D_Axis");
            }
            return "N/A";
        }

        /// <summary>
        /// Takes the position from the vpo slot that holds this channel.
        /// </summary>
        public void Set(byte[] vpo)
        {
            var slot = vpo?.ToList().IndexOf((byte)(Index + 1)) ?? -1;
            Position.Value = slot < 0 ? ChannelPosition.None : (ChannelPosition)(slot + 1);
            OnPropertyChanged(nameof(ShortText));
        }

        private byte[] Vpo()
        {
            var vpo = new byte[3];
            if (Position.Value != ChannelPosition.None)
                vpo[(int)Position.Value - 1] = (byte)(Index + 1);
            return vpo;
        }
    }
}
