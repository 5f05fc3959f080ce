/*
 * Status byte constants; because they are const, their values are compiled into every caller.
 */
namespace JalvaRel.IO.F73
{
    public class F73V2Errors
    {
        public const byte NoErrors = 0;
        public const byte WaitingForReply = 0x40;
        public const byte EndOfData = 0x41;
    }
}
