/*
 * Devide returns pulse groups, by default with similarity 0.5 and maxGroupCount 32, and raises
 * Progress events.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public interface IPulseGroupDetecter
    {
        event PulseGroupDetecterEventHandler Progress;

        List<IPulseGroup> Devide(double similarity = 0.5, int maxGroupCount = 32);

        Type ItemType { get; }
    }
}
