/*
 * Defines the commands a device controller accepts and a callback that receives a waveform header
 * with its data.
 */
namespace PDUnit.DataModel
{
    public enum DeviceControllerComand
    {
        UhfOnline,
        AcOnline,
        Playback,
        Stop,
        TevOnline,
        HfOnline,
        NO,
        Unknown
    }

    delegate void DeviceWaveformCallback(object header, object data);
}
