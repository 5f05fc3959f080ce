/*
 * Adds a settable address to an existing signal value. State, Time and Value are read from the
 * wrapped source on each access, so later changes to the source show through.
 */
using System;

namespace JalvaRel.Data;

public class SignalValueAddressWrapper : ISignalValueAddress
{
    private readonly ISignalValue _source;
    public SignalValueAddressWrapper(ISignalValue source, uint address)
    {
        _source = source;
        Address = address;
    }

    #region ISignalValueAddress Member

    public uint Address { get; set; }

    #endregion

    #region ISignalValue Member

    public int State => _source.State;

    public DateTime Time => _source.Time;

    public Double Value => _source.Value;

    #endregion
}
