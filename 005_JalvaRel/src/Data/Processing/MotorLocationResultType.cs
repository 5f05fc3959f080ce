/*
 * Declares three location outcomes with implicit values 0, 1 and 2, so the default is Outside.
 */
namespace JalvaRel.Data.Processing
{
    public enum MotorLocationResultType
    {
        Outside,
        Winding,
        Inside
    }
}
