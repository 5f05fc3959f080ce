/*
 * A pulse whose channel shift value can be read and also changed.
 */
namespace JalvaRel.Data
{
    public interface IChannelShift : IComplexPulse
    {
        ushort PdChannelShift { get; set; }
    }
}
