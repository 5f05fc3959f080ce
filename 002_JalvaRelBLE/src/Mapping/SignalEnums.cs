
/*
 * Signal save modes and threshold states; ThresholdState defaults to Ok, since Undefined is -1.
 */
namespace JalvaRel.BLE.Mapping {
    public enum SignalSaveMode : byte {

        Default = 0x00,
        Ignore  = 0x01
    }

    public enum ThresholdState : int {

        Undefined = -1,
        Ok = 0,
        Warning = 1,
        Alarm = 2
    }
}
