/*
 * Carries the output of a division run: source groups, per-pulse delays in a bag that accepts
 * concurrent adds, an averaged matrix and signal, and the delays found on that matrix.
 * CalculateOffsets derives the two offset properties, which stay 0 until it is called.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data.RFM
{
  public class CWTDivisionResult
  {
    private List<RelativePulseGroup> _sourceGroups;
    private ConcurrentBag<CalculatedPulseDelay> _pulseDelays = new ConcurrentBag<CalculatedPulseDelay>();
    private double[,] _averageMatrix;
    private double[] _anerageSignal;
    private List<CalculatedPulseDelay> _pulseDelaysOnAverageMatrix = new List<CalculatedPulseDelay>();
    private double _pulseOffset;
    private double _pulseOffsetOnAverageMatrix;

    public List<RelativePulseGroup> SourceGroups
    {
      get => _sourceGroups;
      set => _sourceGroups = value;
    }

    public ConcurrentBag<CalculatedPulseDelay> PulseDelays
    {
      get => _pulseDelays;
      set => _pulseDelays = value;
    }

    public double[,] AverageMatrix
    {
      get => _averageMatrix;
      set => _averageMatrix = value;
    }

    public double[] AverageSignal
    {
      get => _anerageSignal;
      set => _anerageSignal = value;
    }

    public List<CalculatedPulseDelay> PulseDelaysOnAverageMatrix
    {
      get => _pulseDelaysOnAverageMatrix;
      set => _pulseDelaysOnAverageMatrix = value;
    }

    public double PulseOffset => _pulseOffset;

    public double PulseOffsetOnAverageMatrix => _pulseOffsetOnAverageMatrix;

    /// <summary>
    /// Each offset is the mean Offset of its delay set; a null or empty set leaves the previous
    /// value unchanged.
    /// </summary>
    public void CalculateOffsets()
    {
      if (_pulseDelays != null && _pulseDelays.Count > 0) _pulseOffset = _pulseDelays.Average(d => d.Offset);
      if (_pulseDelaysOnAverageMatrix != null && _pulseDelaysOnAverageMatrix.Count > 0)
        _pulseOffsetOnAverageMatrix = _pulseDelaysOnAverageMatrix.Average(d => d.Offset);
    }
  }

  public class CalculatedPulseDelay
  {
    public double Offset { get; set; }
    public double Amp { get; set; }
    public bool MarkedAsEndReflection { get; set; }
    public double Delay { get; set; }

    /// <summary>
    /// Copies Amp, Delay and Offset only, so the clone's MarkedAsEndReflection starts false even if
    /// the source was marked.
    /// </summary>
    public CalculatedPulseDelay Clone()
    {
      return new CalculatedPulseDelay
      {
        Amp = Amp,
        Delay = Delay,
        Offset = Offset
      };
    }
  }
}
