using Xamarin.Forms;

namespace Plugin.Firmware
{
    public static class CrossFirmwareManager
    {
        private static IFirmwareManager _current;

        /// <summary>
        /// The platform's manager when one is registered, else FirmwareUpdaterImplementation.
        /// </summary>
        public static IFirmwareManager Current
        {
            get => _current ??= DependencyService.Get<IFirmwareManager>() ?? new FirmwareUpdaterImplementation();
            set => _current = value;
        }
    }
}
