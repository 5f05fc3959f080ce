namespace JalvaRel.BLE.Gui
{
    public interface IVibration
    {
        void Vibrate(int milliseconds);
    }
}
