/*
 * Estimates a defect position along a line from measured echo delays. For each candidate position,
 * it models where echoes from the line ends and joints should arrive and scores how well the
 * measured delays match. GetPulseLocation steps through candidates in one-third-metre increments
 * in parallel, gets modeled delays from GetPossiblePulses, pairs each with the nearest measured
 * delay, and ranks the groups with SortOrderNew or SortOrderVLF. Delays are in nanoseconds,
 * derived from the speed of light times a scale factor. GetWeightLine and AverageLine turn
 * scattered delay/amplitude points into a binned, smoothed curve.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data.RFM;
using netExtensionLib.Plotting;
using netExtensionLib.Wavelet.Utils;

namespace JalvaRel.Data.RFM
{
  public class CWTReflectometer
  {
    public CWTReflectometer()
    {
    }

    private const double LIGHT_SPEED = 299792458.0;
    private readonly double msfactor = Math.Pow(10, 6);
    private CWTReflectometerSettings _settings = new CWTReflectometerSettings();

    /// <summary>
    /// Stores the settings and initialises the owner's waveform if one is attached; channel and
    /// channel.Owner must be non-null, and only Waveform may be null.
    /// </summary>
    public void Init(PdChannel<IComplexPulse> channel, CWTReflectometerSettings settings)
    {
      _settings = settings;
      if (channel.Owner.Waveform != null)
      {
        channel.Owner.Waveform.Init();
      }
    }

    public CWTReflectometerSettings Settings
    {
      get => _settings;
      set => _settings = value;
    }

    /// <summary>
    /// Returns shortFactor/c in nanoseconds per metre: factor 1 gives about 3.336 ns/m and factor 2
    /// about 6.671 ns/m.
    /// </summary>
    public static double GetNsPerMeter(double shortFactor)
    {
      var mns_in_m = 1 / (LIGHT_SPEED / shortFactor) * Math.Pow(10, 9);
      return mns_in_m;
    }

    /// <summary>
    /// Divides a measured delay by the vacuum round-trip time over lenght metres, giving the same
    /// kind of factor GetNsPerMeter takes; e.g. 100 m and 1334 ns give 1334 / 667.1 ≈ 2.0.
    /// </summary>
    public static double CalculateVOP(double lenght, double delay)
    {
      var wtov = GetNsPerMeter(1) * lenght * 2;
      var vop = delay / wtov;
      return vop;
    }

    public static List<P2D> GetDelayLine(ConcurrentBag<CalculatedPulseDelay> pulses)
    {
      // Zero delays are dropped, and the curve is anchored at 0 rather than at the smallest delay.
      if (pulses.Count == 0) return new List<P2D>();
      var scaled = GetWeightLine(
        pulses.Where(p => p.Delay != 0).Select(p => new P2D(p.Delay, p.Amp )), 0);
      return scaled;
    }

    /// <summary>
    /// Amplitude-weighted mean X of the points strictly inside (x - range/2, x + range/2); with no
    /// point there or zero total weight, the 0/0 gives NaN.
    /// </summary>
    public static double GetWeightLineXAvg(List<P2D> line, double x, double range)
    {
      var half = range / 2;
      var sumResult = 0.0;
      var sumOfWeights = 0.0;
      foreach (var value in line.Where(l => l.X > x - half && l.X < x + half))
      {
        sumResult = sumResult + value.X * value.Y;
        sumOfWeights = sumOfWeights + value.Y;
      }

      var avg = sumResult / sumOfWeights;
      return avg;
    }

    public static List<P2D> GetWeightLine(IEnumerable<P2D> values, double fromOverride)
    {
      var line = new List<P2D>();
      if (!values.Any()) return line;
      var from = fromOverride;
      if (double.IsNaN(fromOverride)) from = values.Min(v => v.X);
      var to = values.Max(v => v.X);
      var len = Math.Abs(to - from);
      var step = len / 512.0;
      // A zero span, where every X equals the start, cannot be cut into the 512 bins, so the first
      // value alone is returned with Y 1 and its Y as Value, unsmoothed.
      if (step <= 0)
      {
        var f = values.First();
        line.Add(new P2D(f.X, 1) {Value = f.Y});
        return line;
      }

      var add = step / 2;
      // Bin centres run from the start to one step past the maximum, so the top value still lands
      // in a bin; each bin is half-open [i - step/2, i + step/2), e.g. 0 to 1024 gives step 2. A
      // start above the maximum yields no bins.
      for (var i = from; i <= to + step; i = i + step)
      {
        var weight = 0.0;
        var between = values.Where(m => m.X >= i - add && m.X < i + add).ToArray();
        if (between.Length != 0)
          weight = between.Max(f => f.Y);

        // Y holds how many points fell in the bin and Value their largest Y, 0 for an empty bin.
        line.Add(new P2D(i, between.Length) {Value = weight});
      }

      return AverageLine(line, 4);
    }

    /// <summary>
    /// Moving average of X, Y and Value over indices i - range/2 to i + range/2 - 1, clipped to the
    /// list. With range 4 that is two points before, the point itself and one after, fewer at the
    /// ends; a range below 2 leaves the window empty and yields NaN.
    /// </summary>
    public static List<P2D> AverageLine(List<P2D> line, int range)
    {
      var result = new List<P2D>();
      for (var i = 0; i < line.Count; i++)
      {
        var valueX = 0.0;
        var valueY = 0.0;
        var counter = 0.0;
        var sumOfWeights = 0.0;
        for (var x = i - range / 2; x < i + range / 2; x++)
          if (x >= 0 && x < line.Count)
          {
            valueX = valueX + line[x].X;
            valueY = valueY + line[x].Y;
            sumOfWeights = sumOfWeights + line[x].Value;
            counter++;
          }

        result.Add(new P2D(valueX / counter, valueY / counter) {Value = sumOfWeights / counter});
      }

      return result;
    }

    public class LineElement
    {
      public double Meters { get; set; } = 100;
      private bool _isTermination;

      public bool IsTermination
      {
        get => _isTermination;
        set => _isTermination = value;
      }

      public JointType Type { get; set; }
    }


    /// <summary>
    /// Maps value linearly from [min, max] to [minScale, maxScale] and clamps; equal min and max
    /// give NaN or infinity, which fall back to minScale. E.g. Scale(16, 0, 32, 1, 1.2) = 1.1.
    /// </summary>
    public static double Scale(double value, double min, double max, double minScale, double maxScale)
    {
      var scaled = minScale + (value - min) / (max - min) * (maxScale - minScale);
      if (double.IsNaN(scaled) || double.IsInfinity(scaled)) return minScale;
      if (scaled < minScale) return minScale;
      if (scaled > maxScale) return maxScale;
      return scaled;
    }

    public static List<RfmModelResult> GetPossiblePulses(IEnumerable<LineElement> sourceElements,
      double defect, double lenght, double scaleFactor, double maxAmp, double sensor)
    {
      var list = new List<RfmModelResult>();
      var elements = new List<LineElement>();
      // Both ends are always present as terminations; only the caller's elements are sorted, and
      // they follow these two.
      elements.Add(new LineElement {Meters = 0, IsTermination = true});
      elements.Add(new LineElement {Meters = lenght, IsTermination = true});
      if (sourceElements != null)
      {
        elements.AddRange(sourceElements.OrderBy(e => e.Meters));
      }

      if (defect <= lenght)
      {
        var mnsInMeter = GetNsPerMeter(scaleFactor);
        var dofNs = defect * mnsInMeter;

        var amp = maxAmp;
        // The Start entry has delay 0 and full amplitude; later entries get 80 % of maxAmp. Defect
        // receives the element position and SourceMeters the defect position.
        list.Add(new RfmModelResult(0, amp, 0, false, RfmModelResultType.Start, defect));
        amp *= 0.8;
        foreach (var element in elements)
        {
          // Only elements from the defect to the far end, inclusive, are modeled; nothing is
          // returned when defect exceeds lenght.
          if (element.Meters < defect || element.Meters > lenght) continue;
          var t = element.Meters == lenght ? RfmModelResultType.End : RfmModelResultType.MultipleType;
          var jointType = element.Type;
          if (jointType == JointType.Middle || jointType == JointType.Termination || jointType == JointType.Useful)
            t = RfmModelResultType.MultipleType;
          // f*mnsInMeter - dofNs equals 2*(Meters - defect)*mnsInMeter, the round trip from defect
          // to element; e.g. defect 30, end at 100, factor 1: 140 m × 3.336 ≈ 467 ns.
          var f = 2 * (element.Meters - defect) + defect;
          list.Add(new RfmModelResult(f * mnsInMeter - dofNs, amp, element.Meters, false, t, defect));
        }
      }

      return list;
    }

    public static double GetDoubleFlight(double lenght, double scaleFactor)
    {
      var mnsInMeter = GetNsPerMeter(scaleFactor);
      var doublesize = lenght * mnsInMeter * 2;
      return doublesize;
    }

    /// <summary>
    /// Returns the best-scoring defect position in metres, or NaN when fewer than two delays are
    /// given or no candidate scores above 0.
    /// </summary>
    public static double GetPulseLocation(IEnumerable<LineElement> sourceElements,
      IEnumerable<CalculatedPulseDelay> groups, double lenght, double scaleFactor,
      double sensor, double freqMhz, out double maxValid, bool preferFarEnd = false)
    {
      maxValid = double.MinValue;
      var filtered = groups.ToArray();
      if (filtered.Length < 2) return double.NaN;
      var bag = new ConcurrentBag<DelayGroup>();
      // Candidates start before the line start by 2.5 % of the length, capped at 15 m: 400 m gives
      // -10, 1000 m gives -15.
      var mRange = (int) (lenght * 0.025 * -1);
      if (mRange < -15) mRange = -15;
      var doublesize = GetDoubleFlight(lenght, scaleFactor);
      // Far-end echo window: 10 % of the one-way time but at least 100 ns, and at least 2000 ns
      // below 1 MHz.
      var farEndDelta = Math.Max(doublesize / 2 * 0.1, 100);
      if (freqMhz < 1) farEndDelta = Math.Max(farEndDelta, 2000);
      var endReflection = filtered.OrderBy(d => Math.Abs(d.Delay - doublesize))
        .FirstOrDefault(d => Math.Abs(d.Delay - doublesize) < farEndDelta);
      // These writes change the caller's CalculatedPulseDelay objects, since the array holds the
      // same references.
      if ((endReflection != null) & preferFarEnd)
      {
        if (endReflection.Delay > doublesize) endReflection.Delay = doublesize;
        endReflection.Amp = Math.Max(0.15, endReflection.Amp);
        endReflection.MarkedAsEndReflection = true;
      }

      var aMaxValid = double.MinValue;
      Func<DelayGroup, double, double> sort = SortOrderNew;
      if (!preferFarEnd) sort = SortOrderVLF;
      // m = m2/3 steps by 1/3 m, e.g. 300 m covers -7 to 300.67 m; positions beyond lenght yield
      // no model pulses and no group. The body runs on several threads, hence the ConcurrentBag.
      Parallel.For(mRange * 3, (int) (lenght + 1) * 3, m2 =>
      {
        var m = (m2 / 3.0);
        var delays = new List<DelayInfo>();
        foreach (var pp in GetPossiblePulses(sourceElements, m, lenght, scaleFactor, 1, sensor))
        {
          if (pp.Type == RfmModelResultType.Start) continue;
          var delay = pp.Delay;
          // Nearest measured delay within 256 ns; a modeled delay already matched, such as a
          // duplicate element, is not added twice.
          var pulseDelayCandidate = filtered.Select(f => new {P = f, D = Math.Abs(delay - f.Delay)})
            .Where(f => f.D < 256).OrderBy(p => p.D).FirstOrDefault();
          if (pulseDelayCandidate != null && !(delays.Any(d => d.VitrualPulseDelay.Delay == pp.Delay)))
            delays.Add(new DelayInfo(pulseDelayCandidate.P, pulseDelayCandidate.D, pp));
          if (pp.IsUndefinedBefore)
          {
            aMaxValid = Math.Max(aMaxValid, m);
          }
        }

        var nonZero = delays.Where(i => i.Delay.Delay != 0);
        var maxAmp = 0.0;
        if (nonZero.Any()) maxAmp = nonZero.Max(n => n.Delay.Amp);
        if (delays.Count > 0)
          bag.Add(new DelayGroup(delays, maxAmp, m2 / 3.0) );
      });
      maxValid = aMaxValid;
      // Highest score first; bag order is not fixed, so among equal scores the returned position
      // can vary between runs.
      foreach (var tuple in bag.Select(b => new { order = sort(b, lenght), b, distance = b.Distance } ).OrderByDescending(b => b.order).ToArray())
      {
        if (tuple.order > 0)
        {
          return tuple.b.Distance;
        }
      }

      return double.NaN;
    }

    /// <summary>
    /// Score = matches within 125 ns, divided by a closeness factor from 1 (0 ns average) to 1.2
    /// (32 ns or more), times the mean amplitude below 1, doubled per End match. E.g. 3 matches, 16
    /// ns (1.1), amp 0.5, one End: 3 × 0.5 × 2 / 1.1 ≈ 2.73.
    /// </summary>
    private static double SortOrderNew(DelayGroup candidate, double len)
    {
      var candidates = candidate.Delays.Where(d => d.Difference < 125);
      var acandidates = candidate.Delays.Where(d => d.Difference < 400);
      if (!candidates.Any()) return 0;
      var averageDiff0 = candidates.Select(d => d.Difference).Average();
      var averageDiff = Scale(averageDiff0, 0, 32, 1,  1.2);
      var sumAmp = 0.0;
      var ampCount = 0.0;
      var rModifier = 1.0;
      foreach (var a in acandidates)
      {
        if (a.VitrualPulseDelay.Type == RfmModelResultType.End) rModifier *= 2.0;
        if (a.Delay.Amp < 1)
        {
          sumAmp = sumAmp + a.Delay.Amp;
          ampCount = ampCount + 1;
        }
      }

      // With no amplitude below 1 this is 0/0, so the score is NaN, which the order > 0 test
      // rejects.
      sumAmp = sumAmp / ampCount;
      var order = 1.0 / averageDiff * sumAmp * rModifier * candidates.Count();
      return order;
    }
    
    /// <summary>
    /// Same as SortOrderNew except the mean amplitude is squared, so 0.5 contributes 0.25 and
    /// strong echoes weigh more.
    /// </summary>
    private static double SortOrderVLF(DelayGroup candidate, double len)
    {
      var candidates = candidate.Delays.Where(d => d.Difference < 125);
      var acandidates = candidate.Delays.Where(d => d.Difference < 400);
      if (!candidates.Any()) return 0;
      var averageDiff0 = candidates.Select(d => d.Difference).Average();
      var averageDiff = Scale(averageDiff0, 0, 32, 1,  1.2);
      var sumAmp = 0.0;
      var ampCount = 0.0;
      var rModifier = 1.0;
      foreach (var a in acandidates)
      {
        if (a.VitrualPulseDelay.Type == RfmModelResultType.End) rModifier *= 2.0;
        if (a.Delay.Amp < 1)
        {
          sumAmp = sumAmp + a.Delay.Amp;
          ampCount = ampCount + 1;
        }
      }

      sumAmp = sumAmp / ampCount;
      var order = 1.0 / averageDiff * Math.Pow(sumAmp, 2) * rModifier * candidates.Count();
      return order;
    }

    private static double SortOrder(DelayGroup candidate, bool stage2, double len)
    {
      if (stage2)
      {
        if (candidate.Delays.Count(d => d.VitrualPulseDelay.Type == RfmModelResultType.End || d.VitrualPulseDelay.Type == RfmModelResultType.MultipleType) < 1) return 0;
        return 1;
      }
      var outOrder = 0.0;
     bool absOffset = true;
      foreach (var delayGroup in candidate.Delays.Where(d => d.Difference < 125)
        .GroupBy(i => i.Delay))
      {
        var dif = delayGroup.Average(g => g.Difference);
        var ampavg = Scale(delayGroup.Average(g => g.Delay.Amp), 0, 1, 1, 3);
        dif = Scale(dif, 0, 125, 1, 1.2);
        var order = ampavg / dif;
        var multiple = delayGroup.FirstOrDefault(g => g.VitrualPulseDelay.Type == RfmModelResultType.MultipleType);
        if (multiple != null)
        {
          var axm = 0.5 - Scale(multiple.VitrualPulseDelay.Defect, 0, len, 0, 0.5);
          order *= (2 + axm);
        }
        else if (delayGroup.Any(g => g.VitrualPulseDelay.Type == RfmModelResultType.End))
          order *= 2;
        if (delayGroup.Any( g => g.Delay.Delay > 0 )) absOffset = false;
        order *= delayGroup.Count();
        outOrder += order;
      }
      if (absOffset) outOrder = 0;
      return outOrder;
    }

    private class DelayInfo
    {
      public DelayInfo(CalculatedPulseDelay delay, double difference, RfmModelResult virtuaPulseDelay)
      {
        Delay = delay;
        Difference = difference;
        VitrualPulseDelay = virtuaPulseDelay;
      }

      public CalculatedPulseDelay Delay { get; }
      public double Difference { get; }
      public RfmModelResult VitrualPulseDelay { get; set; }
      public override string ToString()
      {
        return string.Format("Diff.:{0}; Delay: {1}", Math.Round(Difference),Delay.Delay );
      }
    }

    /// <summary>
    /// Matches for one candidate position; Distance is that position in metres, and MaxAmp is the
    /// largest amplitude among matches with a nonzero measured delay, or 0.
    /// </summary>
    private class DelayGroup
    {
      public List<DelayInfo> Delays { get; } = new List<DelayInfo>();

      public DelayGroup(List<DelayInfo> delays, double maxAmp, double distance)
      {
        Delays = delays;
        MaxAmp = maxAmp;
        Distance = distance;
      }

      public double MaxAmp { get; }
      public double Distance { get; }
      public override string ToString()
      {
        return Math.Round(Distance, 1).ToString();
      }
    }
  }
}
