using Xamarin.Forms;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// One entry of a device's action list. Page, when given, is opened instead of the default
    /// screen of the action's type.
    /// </summary>
    public class DeviceAction
    {
        public DeviceAction(Page page, DeviceActionType type)
        {
            Page = page;
            Type = type;
        }

        public Page Page { get; }

        public DeviceActionType Type { get; }

        public string Name { get; set; }

        public string Desc { get; set; }

        public string Icon { get; set; }

        public Color TextColor { get; set; } = Color.Default;
    }
}
