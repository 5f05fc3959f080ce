/*
 * Declares a contract for objects that raise ValueChanged when their value changes.
 */
using System;

namespace JalvaRel.Wdm.DataModel
{
    public interface IDatasetPropertyGenerator
    {
        event EventHandler ValueChanged;
    }
}
