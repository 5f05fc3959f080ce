/*
 * A signal value that also carries a settable unsigned address.
 */
namespace JalvaRel.Data
{
    public interface ISignalValueAddress : ISignalValue
    {
        uint Address { get; set; }
    }
}
