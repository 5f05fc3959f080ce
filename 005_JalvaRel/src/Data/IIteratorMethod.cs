/*
 * A named method that processes either one channel's pulses or a whole matrix, each returning a
 * bool.
 */
namespace JalvaRel.Data
{
    public interface IIteratorMethod
    {
        string Name { get; }

        bool ProcessPRPD(PdChannel<IComplexPulse> source, IteratorMethodArgs e);

        bool ProcessFullPRPD(IPdMatrix source, IteratorMethodArgs e);
    }
}
