/*
 * Minimal header result that gives the time a recording started and the time it was saved.
 */
using System;

namespace JalvaRel.Data
{
    public interface IBasicSignalProcessingResult
    {
        DateTime StartTime { get; }

        DateTime SaveTime { get; }
    }
}
