/*
 * Finds paired discharge patterns in phase-resolved amplitude data for each channel, matches them
 * across channels and turns them into defect results. ProcessEnvel is the entry point. For each
 * envel it may split the amplitude axis into a lower and an upper sub-envel (SplitIntoHalf,
 * YRange). For every analysed sub it then locates phase peaks (FinePeak), pairs them, filters the
 * pairs by 180-degree separation, power, width and count, and stores the survivors in the sub's
 * Combs. With comparison on, TrimNoise runs and the patterns of each channel pair are matched by
 * phase; Analize groups those matches into tables, and Convert turns tables and leftover patterns
 * into domains through GetResult. AnalizeCable instead sends each pattern, cropped to its arms by
 * Crop, through PdExpert, and all of these read the Subs and Combs that ProcessEnvel mutates in
 * place.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data;
using JalvaRel.Data.Processing;
using netExtensionLib.Xml;
using static System.Math;
using BoolArray = System.Collections.Generic.List<bool>;
using IntArray = System.Collections.Generic.List<int>;
using FloatArray = System.Collections.Generic.List<float>;
using DoubleArray = System.Collections.Generic.List<double>;
using PeakFloatArray = System.Collections.Generic.Dictionary<float, float>;
// ReSharper disable CollectionNeverUpdated.Local
// ReSharper disable ConvertClosureToMethodGroup
namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Модель обработки ЭнвелыП
    /// </summary>
    public class EnvelModel
    {
        /// <summary>
        /// Установить/получить порог ширины ЭнвелыП, ниже которого ЭнвелыП считается не анализируемым
        /// </summary>
        /// <value>Минимальная ширина</value>
        public double WidthThreshold { get; set; } = 12.5;

        /// <summary>
        /// Проверки шаблона ЧР
        /// </summary>
        public bool PDChecks { get; set; } = true;

        /// <summary>
        /// Разделение сигналов на составляющие допустимо
        /// </summary>
        public bool AmpSplittingAllowed { get; set; } = true;

        /// <summary>
        /// Фильтр для короны
        /// </summary>
        public bool CoronaFilter { get; set; } = false;

        /// <summary>
        /// Обработать список ЭнвелыП
        /// </summary>
        /// <param name="formula">Формы</param>
        /// <param name="elvels">Список Энвелопов для обработки</param>
        /// <param name="parts">Кол-во частей</param>
        /// <param name="comparsion">Включить сравнение</param>
        /// <returns>Результат</returns>
        public EnvelModelResult ProcessEnvel(EnvelFormula formula, IEnumerable<Envel> elvels, 
            int parts = EnvelModel.ENVELPARTS, bool comparsion = true)
        {
            // The comparison bag is created even when comparison is off, so callers always receive
            // a non-null collection, empty in that case.
            var result = new EnvelModelResult();
            // Null envels are dropped once here, so every later pass, including the parallel ones,
            // can dereference entries without checks. Materializing the array also walks the input
            // enumerable only once.
            result.All = elvels.Where(e => e != null).ToArray();
            result.Comparsion = new ConcurrentBag<EnvelComparsionResult>();
            
            // Combs are cleared first so that repeated calls on the same envels do not accumulate
            // patterns from an earlier run. Only the top-level envels are cleared here.
            foreach (var envel in result.All)
                envel.Combs.Clear();
            
            // The optional formula is applied to the whole set before the parallel pass, and again
            // to any sub-envels created by splitting, so both levels receive it.
            formula?.Apply(result.All);
            // Each envel is processed independently on the thread pool. The body touches only that
            // envel and its subs, and an exception ends work on that envel alone.
            Parallel.ForEach(result.All, e =>
            {
                try
                {
                    // Amplitude splitting is attempted only for non-linear envels, and only when
                    // AmpSplittingAllowed is set.
                    if (AmpSplittingAllowed && !e.IsLinear)
                    {
                        //Разделяем сигнал на составляющие
                        if (SplitIntoHalf(e, out List<Envel> items))
                        {
                            // The lower and upper parts become subs of e, in the order
                            // SplitIntoHalf produced them.
                            e.Subs.AddRange(items);

                            //Обработка вложенных сигналов
                            SplitIntoHalf(items[0], out items);

                            // SplitGroup is the sub's position in Subs: 0 for the lower part and 1
                            // for the upper when both exist. If only one part was produced, that
                            // part gets 0.
                            for (int i = 0; i < e.Subs.Count; ++i)
                                e.Subs[i].SplitGroup = i;

                            formula?.Apply(e.Subs);
                        }
                    }

                    // CheckSubs runs whether or not a split happened. The rest of the loop works
                    // only on the envels returned by ForAnalyze.
                    e.CheckSubs();

                    //Обработка вложенных сигналов
                    foreach (var sub in e.ForAnalyze())
                    {
                        //Исключаем слишком "широкие" сигналы
                        if (AvgToRms(sub.Data) >= 0.98) continue;

                        // Only subs that passed the flatness test reach this point. AverageEnv and
                        // SumEnv are cached on the sub because SixBySixty and Analize read SumEnv
                        // later.
                        sub.AverageEnv = sub.Data.Average();
                        sub.SumEnv = sub.Data.Sum();

                        //Отрезаем шумы
                        // ReSharper disable once InvertIf
                        if (e.Prpd.IsHf)
                        {
                            // For HF data a sub is dropped when its mean exceeds half its maximum,
                            // that is, when no bin stands well above the background. For example,
                            // a maximum of 10 and a mean of 6 gives 6 > 5, so the sub is skipped.
                            const double denom = 0.5;
                            var max = sub.Data.Max() * denom;
                            if (sub.AverageEnv > max) continue;
                        }

                        // RangeOfPeak is the peak search window in bins: the data length divided,
                        // with integer division, into 6 parts for HF and 9 otherwise. For example,
                        // 36 bins give 6 and 4 bins respectively.
                        sub.RangeOfPeak = sub.Data.Length / (e.Prpd.IsHf ? ENVELPARTS_HF : ENVELPARTS);
                        // Integer peak positions are refined to fractional centroids before
                        // pairing, so later phase differences use sub-bin positions.
                        var ampPeaks = FinePeak(sub, EnvelTools.FindPeaksInExtended(sub.Data, sub.RangeOfPeak), sub.RangeOfPeak);
                        var ampPairs = EnvelTools.FindCombs(ampPeaks);

                        // When SixBySixty finds enough pairs spaced about 60 degrees apart that
                        // carry most of the energy, the whole sub is excluded from the pattern
                        // search.
                        if (PDChecks && SixBySixty(ampPairs, sub))
                            continue;

                        var preResult = new List<EnvelPattern>();

                        // Pairs are visited in order of how close their separation is to 180
                        // degrees, so preResult ends up ordered best-first.
                        foreach (var cr in ampPairs.Select(c => new {D = Diff180(e, c), C = c}).OrderBy(c => c.D))
                        {
                            // 17.5 degrees is the allowed deviation from exact opposition. With a
                            // window of 10 degrees per bin, peaks at bins 2 and 20.5 are 185
                            // degrees apart, deviate by 5 and pass.
                            if (cr.D > 17.5) continue;

                            // Diff keeps the deviation on the pattern. Parent links the pattern to
                            // its sub, which later code uses to convert bins to degrees through
                            // Parent.PhaseWindow.
                            cr.C.Diff = cr.D;

                            cr.C.PowerA = sub.Power(cr.C.A);
                            cr.C.PowerB = sub.Power(cr.C.B);
                            cr.C.EnvMax = Max(sub.EnvMax(cr.C.A), sub.EnvMax(cr.C.B));
                            cr.C.Parent = sub;

                            preResult.Add(cr.C);
                        }

                        if (preResult.Count > 0)
                        {
                            // MaxPower is the total over all accepted pairs, not the largest one.
                            // The next line keeps pairs carrying more than 10% of it: powers 5, 4
                            // and 0.8 sum to 9.8, and 0.8 < 0.98 is dropped.
                            sub.MaxPower = preResult.Sum(f => f.Power);
                            sub.Combs.AddRange(preResult.Where(f => f.Power > sub.MaxPower * 0.1));
                            
                            // Runs after Combs is filled and before the width and count filters,
                            // which read WidthA, WidthB and TotalCount of the patterns.
                            sub.CombParameters(PDChecks);

                            // A pattern is removed only when both arms are narrower than
                            // WidthThreshold (12.5 by default); a single wide arm keeps it.
                            foreach (var combToRemove in sub.Combs.Where(f => f.WidthA < WidthThreshold && f.WidthB < WidthThreshold).ToArray())
                                sub.Combs.Remove(combToRemove);

                            // Patterns with a TotalCount below 20 are dropped.
                            foreach (var combToRemove in sub.Combs.Where(f => f.TotalCount < 20).ToArray())
                                sub.Combs.Remove(combToRemove);

                            // Without the corona filter, an HF sub may gain one extra pattern from
                            // a lone peak that no kept pair accounts for.
                            if (!CoronaFilter && e.Prpd.IsHf)
                            {
                                foreach (var peak in ampPeaks)
                                {
                                    try
                                    {
                                        // Peaks already used as an arm of a kept pattern are not
                                        // considered.
                                        if (sub.Combs.Any(c => c.A == peak || c.B == peak))
                                            continue;

                                        var max = sub.EnvMax(peak);
                                        // A lone peak is promoted only if no kept pattern reaches
                                        // 15% of that peak's envelope maximum, so the peak clearly
                                        // dominates what was already found.
                                        if (!sub.Combs.Any(c => c.EnvMax > max * 0.15))
                                        {
                                            // The synthetic pattern places B half a period after
                                            // the peak, wrapped by the data length. With 36 bins
                                            // of 10 degrees, a peak at 5 gives B = (5 + 18) % 36 =
                                            // 23. Diff 0 marks it as exactly opposed.
                                            var comb = new EnvelPattern
                                            {
                                                IsMadeFromOnePeak = true,
                                                A = peak,
                                                B = (peak + 180f / sub.PhaseWindow) % sub.Data.Length,
                                                Diff = 0
                                            };

                                            if (comb.B > sub.Data.Length)
                                                comb.B = sub.Data.Length;
                                            
                                            // The powers at both positions are filled in the same
                                            // way as for measured pairs, so the later filters
                                            // treat this pattern alike.
                                            comb.PowerA = sub.Power(comb.A);
                                            comb.PowerB = sub.Power(comb.B);

                                            comb.EnvMax = System.Math.Max(sub.EnvMax(comb.A), sub.EnvMax(comb.B));
                                            comb.Parent = sub;

                                            sub.Combs.Add(comb);

                                            // CombParameters recomputes every pattern, including
                                            // the new one. The A arm's values are then copied to B
                                            // so the single peak behaves as a symmetric pair with
                                            // a width of at least 30.
                                            sub.CombParameters(PDChecks);

                                            comb.WidthA = Max(30, comb.WidthA);
                                            comb.AmpB = comb.AmpA;
                                            comb.WidthB = comb.WidthA;
                                            comb.AngleSlopeB1 = comb.AngleSlopeA1;
                                            comb.AngleSlopeB2 = comb.AngleSlopeA2;
                                            comb.Amp = comb.AmpA;
                                            comb.AmpLinear = comb.Amp;
                                            // A synthetic pattern with an amplitude below 0.075 is
                                            // discarded again.
                                            if (comb.Amp < 0.075)
                                                sub.Combs.Remove(comb);

                                            // The loop stops after the first qualifying peak
                                            // whether or not its pattern was kept, so at most one
                                            // synthetic pattern is added per sub. Any exception
                                            // also ends the loop.
                                            break;
                                        }
                                    }
                                    catch { break; }
                                }
                            }

                            // With the corona filter on HF data, a pattern whose lower arm lies
                            // within 10 degrees of 90 is removed when the powers of its two arms
                            // differ by more than a factor of two, for example 3 and 7.
                            if (CoronaFilter && e.Prpd.IsHf)
                            {
                                foreach (var comb in sub.Combs.ToArray())
                                {
                                    // The smaller bin position times PhaseWindow gives the lower
                                    // arm's phase in degrees.
                                    float min = Min(comb.A, comb.B) * sub.PhaseWindow;
                                    if (Abs(90 - min) < 10)
                                    {
                                        double pA = sub.PowerFromEnvel(comb.A);
                                        double pB = sub.PowerFromEnvel(comb.B);
                                        double qMin = Min(pA, pB);
                                        double qMax = Max(pA, pB);
                                        if (qMin * 2 < qMax) sub.Combs.Remove(comb);
                                    }
                                }
                            }

                            // HF patterns with either arm wider than 130 degrees are removed. When
                            // more than one remains, only those reaching 75% of the strongest
                            // absolute amplitude stay; amplitudes 1.0, 0.8 and 0.7 keep the first
                            // two.
                            if (e.Prpd.IsHf)
                            {
                                foreach (var combToRemove in sub.Combs.Where(f => Max(f.WidthA, f.WidthB) > 130).ToArray())
                                    sub.Combs.Remove(combToRemove);

                                if (sub.Combs.Count > 1)
                                {
                                    var max = sub.Combs.Max(f => Math.Abs(f.Amp)) * 0.75;
                                    foreach (var combToRemove in sub.Combs.Where(f => Math.Abs(f.Amp) < max).ToArray())
                                        sub.Combs.Remove(combToRemove);
                                }
                            }

                            if (sub.Combs.Count > 0)
                            {
                                var combs = EnvelTools.AllCombs(sub.Combs.ToArray());
                                foreach (var q in combs)
                                {
                                    float min1 = Min(q[0].A, q[0].B) * sub.PhaseWindow;
                                    float min2 = Min(q[1].A, q[1].B) * sub.PhaseWindow;
                                    float max1 = Max(min1, min2);
                                    float max2 = Min(min1, min2);
                                }
                            }
                        }
                    }
                }
                catch (Exception q)
                {
                    // OutError has an empty body, so the failing envel keeps whatever Subs and
                    // Combs it had gained before the exception, and the other envels continue.
                    OutError(q);
                }
            });

            // Cross-channel comparison runs only after every envel has finished, because it reads
            // the Combs of all channels.
            if (comparsion)
            {
                // TrimNoise may remove second subs before they are collected for comparison.
                TrimNoise(result);

                // This is a flat list of analysed envels from all channels, so several entries may
                // share a channel number.
                var allEnvels = result.All.SelectMany(r => r.ForAnalyze()).ToArray();

                //Список всех комбинаций каналов
                var channelCombs = EnvelTools.AllCombs(allEnvels.Where(e => e.Combs.Count > 0).Select(e => e.Channel));

                //Список задач на сравнение
                var compareTasks = new List<EnvelComparsionResult>();
                // Pairs with the same channel on both sides are skipped. Each task holds every
                // analysed envel of its two channels, so all subs of a channel take part.
                foreach (var pair in channelCombs)
                    if (pair[0] != pair[1])
                        compareTasks.Add(new EnvelComparsionResult(allEnvels.Where(e => e.Channel == pair[0]).ToArray(),
                            allEnvels.Where(e => e.Channel == pair[1]).ToArray(), pair[0], pair[1]));

                //Сравнение связанных сигналов
                if (compareTasks.Count > 0)
                {
                    // Tasks are compared in parallel. Each one writes only to its own SimilarA and
                    // SimilarB lists and then calls its own NoiseCheck.
                    Parallel.ForEach(compareTasks, e =>
                    {

                        //Поиск похожих сигналов
                        foreach (var compRow in e.A.SelectMany(a => a.ActualCombs))
                        {
                            // Arm positions are converted to degrees through each pattern's own
                            // parent window, because the two channels' subs may use different
                            // windows.
                            float compRowMin = Min(compRow.A, compRow.B) * compRow.Parent.PhaseWindow;
                            float compRowMax = Max(compRow.A, compRow.B) * compRow.Parent.PhaseWindow;

                            foreach (var rowRow in e.B.SelectMany(b => b.ActualCombs))
                            {
                                // Pairs whose PhaseMin or PhaseMax differ by more than 17.5 are
                                // rejected before any further arithmetic.
                                if (Abs(compRow.PhaseMin - rowRow.PhaseMin) > 17.5f) continue;
                                if (Abs(compRow.PhaseMax - rowRow.PhaseMax) > 17.5f) continue;

                                float rowRowMin = Min(rowRow.A, rowRow.B) * rowRow.Parent.PhaseWindow;
                                float rowRowMax = Max(rowRow.A, rowRow.B) * rowRow.Parent.PhaseWindow;

                                float dMin = Abs(compRowMin - rowRowMin);
                                float dMax = Abs(compRowMax - rowRowMax);

                                // A match needs only one of the two arms within 10 degrees. For
                                // example, lower arms at 60 and 65 match even if the upper arms
                                // are 15 degrees apart.
                                if (Abs(dMin) < 10 || Abs(dMax) < 10)
                                {
                                    var minAmp = compRow.AmpLinear;
                                    var maxAmp = compRow.AmpLinear;

                                    minAmp = Min(minAmp, rowRow.AmpLinear);
                                    maxAmp = Max(maxAmp, rowRow.AmpLinear);
                                    // Both patterns are appended together, so SimilarA[i] and
                                    // SimilarB[i] always form one matched pair, and Analize relies
                                    // on that index alignment. A pattern that matches several
                                    // partners appears several times.
                                    e.SimilarA.Add(compRow);
                                    e.SimilarB.Add(rowRow);
                                }
                            }
                        }

                        // NoiseCheck runs for every task once matching is done, even when nothing
                        // matched.
                        e.NoiseCheck();
                    });


                    // Only tasks with at least one match are kept. They are added after the
                    // parallel loop, from a single thread.
                    foreach (var e in compareTasks.Where(i => i.SimilarA.Count > 0))
                        result.Comparsion.Add(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Every exception caught in this class ends up here. The body is empty, so errors are
        /// discarded and each caller falls back to its default result.
        /// </summary>
        private static void OutError(Exception e)
        {
        }

        /// <summary>
        /// Проверка на соответствие сигналов требованиям от обработки ЧР
        /// </summary>
        /// <param name="all">Список комб</param>
        /// <param name="e">Сигнал</param>
        /// <returns>Результат проверки</returns>
        public bool SixBySixty(List<EnvelPattern> all, Envel e)
        {
            // Decides whether a gap counts as about 60 degrees: the open interval (40, 80) when
            // the flag is true and (50, 70) otherwise. The caller passes e.IsLinear as the flag.
            bool SixBySixtyFit(double diff, bool hf)
            {
                if (hf) 
                    return diff > 40 && diff < 80;

                return diff > 50 && diff < 70;
            }

            try
            {
                var r = new List<EnvelPattern>();
                foreach (var b in all)
                {
                    float a1 = b.A * e.PhaseWindow;
                    float b1 = b.B * e.PhaseWindow;

                    float min = Math.Min(a1, b1);
                    float max = Math.Max(a1, b1);

                    // Both the direct gap and the gap across 0/360 are tested. Arms at 30 and 330
                    // degrees give 300 and 60, and the second one fits.
                    float diff1 = Math.Abs(max - min);
                    float diff2 = 360 - max + min;

                    if (SixBySixtyFit(diff1, e.IsLinear) ||
                        SixBySixtyFit(diff2, e.IsLinear))
                    {
                        r.Add(b);
                    }
                }

                // With fewer than five fitting pairs the sub passes. Otherwise the fitting pairs
                // get widths and amplitudes written on them before the energy test.
                if (r.Count >= 5)
                {
                    foreach (var sub in r)
                    {
                        sub.WidthA = e.Width(sub.A);
                        sub.WidthB = e.Width(sub.B);
                        sub.AmpA = e.Amp(sub.A, sub.WidthA, out _, false);
                        sub.AmpB = e.Amp(sub.B, sub.WidthB, out _, false);
                        sub.Amp = Math.Max(sub.AmpA, sub.AmpB);
                    }

                    // Arm positions are taken distinct, so a peak shared by two pairs is counted
                    // only once.
                    var comps = r.Select(n => n.A).Concat(r.Select(n => n.B)).Distinct();

                    if (e.IsLinear)
                    {
                        // The reference is the sub's total envelope divided by Prpd.Duration. The
                        // test asks whether the fitting peaks hold more than 75% of it.
                        double sumRange = e.SumEnv / e.Prpd.Duration;
                        double cSum = 0;
                        foreach (var comp in comps) cSum += e.SimpleEnvSum(comp);
                        double avg = r.Average(i => (i.WidthA + i.WidthB) / 2);
                        // For example, SumEnv 200 over Duration 2 gives 100, and peak sums of 80
                        // give 0.8 > 0.75, so the sub is rejected.
                        if (cSum / sumRange > 0.75) return true;
                    }
                    else
                    {
                        double sumRange = e.SumEnv / e.Prpd.Duration;
                        double pSum = 0;
                        foreach (var comp in comps) pSum += e.Power(comp);
                        double avg = r.Average(i => (i.WidthA + i.WidthB) / 2);

                        // Non-linear subs also need an average arm width below 30, so broad
                        // patterns are not rejected on power alone.
                        if (pSum / sumRange > 0.75 && avg < 30)
                            return true;
                    }
                }

                return false;
            }
            catch (Exception xx)
            {
                OutError(xx);
                // A failure counts as "no 60-degree pattern", which lets the sub continue through
                // ProcessEnvel.
                return false;
            }
        }

        /// <summary>
        /// Убрать отклонения одиночных сигналов от исходных
        /// </summary>
        /// <param name="result"></param>
        private static void TrimNoise(EnvelModelResult result)
        {
            try
            {
                // Nothing happens unless at least two envels were split into more than one sub.
                if (result.All.Count(i => i.Subs.Count > 1) <= 1) return;
                // It continues only if every split envel whose subs have valid (non-NaN) average
                // amplitudes has its first two subs more than 15 apart, and at least one such
                // envel is of Noise type.
                if (!result.All.Where(i => i.Subs.Count > 1 && !i.Subs.Any(s => double.IsNaN(s.AveragePrpdAmplitude)))
                    .All(i => Abs(i.Subs[1].AveragePrpdAmplitude - i.Subs[0].AveragePrpdAmplitude) > 15)) return;
                if (!result.All.Where(c => c.Subs.Count > 1 && !c.Subs.Any(s => double.IsNaN(s.AveragePrpdAmplitude))).Any(c => c.Type == EnvelType.Noise)) return;
                
                // The candidates are non-noise split envels with the same gap of more than 15;
                // only Subs[0] and Subs[1] are compared.
                var others = result.All.Where(i => i.Type != EnvelType.Noise && i.Subs.Count > 1 && !i.Subs.Any(s => double.IsNaN(s.AveragePrpdAmplitude)) &&
                                                   Abs(i.Subs[1].AveragePrpdAmplitude - i.Subs[0].AveragePrpdAmplitude) > 15).ToArray();

                if (others.Length == 0) return;
                
                // The average StdDev of the candidates' second subs is computed. Each candidate
                // whose second sub lies within 1 of that average loses it. With 10.8, 11 and 12.7
                // the average is 11.5, so the first two are removed.
                double stdDevAvg = others.Select(d => d.Subs[1]).Average(d => d.StdDev);
                foreach (var noiseEnvel in others)
                {
                    if (Abs(stdDevAvg - noiseEnvel.Subs[1].StdDev) < 1)
                        noiseEnvel.Subs?.Remove(noiseEnvel.Subs[1]);
                }
            }
            catch (Exception e)
            {
                OutError(e);
            }
        }

        

        /// <summary>
        /// Разделить сигнал на состовляющие
        /// </summary>
        /// <param name="envel">Сигнал</param>
        /// <param name="items">Результат разделения</param>
        /// <returns>Признак завершения разделения</returns>
        public bool SplitIntoHalf(Envel envel, out List<Envel> items)
        {
            // items stays null on every path that returns false.
            items = null;
            try
            {
                // mx is the number of phase columns and my the number of amplitude rows, as Crop
                // and YRange treat them.
                int mx = envel.Prpd.Matrix.GetLength(0);
                int my = envel.Prpd.Matrix.GetLength(1);
                // A matrix with no amplitude rows cannot be split.
                if (my == 0) return false;

                uint[,] data = envel.Prpd.Matrix;
                // Rows are grouped in threes, and leftover rows fall into the last bin through the
                // Min clamp: my = 100 gives 33 bins, and row 99 lands in bin 32. Fewer than 3 rows
                // gives an empty array, and the write to col[0] throws into the catch, so the
                // method returns false.
                var envelArray = new float[my / 3];

                //Формирование Энедлопа на основе parts
                if (envel.Prpd.IsHf)
                {
                    // For HF data, each count is weighted by its row index, so higher amplitude
                    // rows weigh more.
                    for (int x = 0; x < mx; ++x)
                    for (int y = 0; y < my; ++y)
                        if (data[x, y] > 0)
                            envelArray[Min(y / 3, envelArray.Length - 1)] += data[x, y] * y;
                }
                else
                {
                    for (int x = 0; x < mx; ++x)
                    for (int y = 0; y < my; ++y)
                        if (data[x, y] > 0)
                        {
                            // Otherwise each row index is mapped linearly onto Prpd.Min..Prpd.Max,
                            // converted with FromDbmsPwr and squared, and that value weights the
                            // count.
                            double q = EnvelTools.Scale(y, 0, my - 1, envel.Prpd.Min, envel.Prpd.Max).FromDbmsPwr();
                            envelArray[Min(y / 3, envelArray.Length - 1)] += data[x, y] * (float) (q * q);
                        }
                }

                // col is the negated three-bin moving average, with the two end bins negated but
                // unsmoothed, so peaks of col are valleys of the profile.
                var col = new float[envelArray.Length];
                col[0] = envelArray[0] * -1;
                col[envelArray.Length - 1] = envelArray[envelArray.Length - 1] * -1;
                for (int i = 1; i < envelArray.Length - 1; ++i)
                {
                    col[i] = (envelArray[i - 1] + envelArray[i] + envelArray[i + 1]) / 3;
                    col[i] *= -1;
                }

                var result = EnvelTools.FindPeaks(col, col.Length / 3);

                if (result.Count > 0)
                {
                    // The valley closest to the middle of the profile becomes the split point; on
                    // a tie, the first one in FindPeaks order wins.
                    int commonIndex = result.OrderBy(p => Abs(col.Length / 2 - p)).First();

                    double cMain = 0, cSub = 0;

                    // cMain sums the profile below the valley and cSub sums it from the valley
                    // upward.
                    for (int i = 0; i < commonIndex; ++i)
                        cMain += envelArray[i];

                    for (int i = commonIndex; i < envelArray.Length; ++i)
                        cSub += envelArray[i];

                    double cAll = cMain + cSub;
                    double threshold = 0.95;

                    // The split happens only when the upper part holds more than 95% of the
                    // weighted total. An all-zero profile gives NaN here, and the comparison is
                    // then false.
                    if (cSub / cAll > threshold)
                    {
                        // The bin index is converted back to a row index, for example bin 20 to
                        // row 60.
                        commonIndex *= 3;

                        items = new List<Envel>();

                        // The lower part is added only if it has any counts, and the upper part
                        // only if its counts total at least 200. Adding lower first fixes the
                        // order of Subs.
                        if (YRange(envel.Prpd, 0, commonIndex, false, out var tm))
                            items.Add(EnvelTools.GetEnvel(tm, envel.Source, envel.Channel));

                        if (YRange(envel.Prpd, commonIndex, my, true, out tm))
                            items.Add(EnvelTools.GetEnvel(tm, envel.Source, envel.Channel));

                        // The sub-envels inherit the parent's Type, which Analize and Convert
                        // check for Noise.
                        foreach (var i in items)
                            i.Type = envel.Type;

                        return items.Count > 0;
                    }
                }
            }
            catch (Exception e)
            {
                OutError(e);
            }

            return false;
        }

        /// <summary>
        /// Copies rows from..to-1 of the source into a new matrix of to - from rows with the same
        /// columns. The clone is given the value range that those rows cover, and returns whether
        /// any count was copied.
        /// </summary>
        private bool YRange(TransferMatrix source, int from, int to, bool upper, out TransferMatrix clone)
        {
            int sourceLength = source.Matrix.GetLength(1);

            int mx = source.Matrix.GetLength(0);
            int my = to - from;

            uint[,] result = new uint[mx, my];
            clone = source.Clone(source, result);
            // Parent links the clone to the full matrix it was cut from.
            clone.Parent = source;

            // The clone's Min and Max are the source values at rows from and to on its linear
            // scale. For a 100-row source, row 60 maps to Min plus 60/99 of the span.
            clone.Min = EnvelTools.Scale(from, 0, sourceLength - 1, source.Min, source.Max);
            clone.Max = EnvelTools.Scale(to, 0, sourceLength - 1, source.Min, source.Max);
            bool any = false;

            uint amp = 0;

            for (var x = 0; x < mx; ++x)
            for (var y = from; y < to; ++y)
                if (source.Matrix[x, y] > 0)
                {
                    // Each row is mapped to its value and back into clone rows 0..my-1. Row from
                    // lands on 0 and row to would land on my-1, so the copied rows are slightly
                    // compressed, and cells are assigned rather than added.
                    int yq = (int)Round(EnvelTools.Scale(EnvelTools.Scale(y, 0, sourceLength - 1, source.Min, source.Max), clone.Min, clone.Max, 0, my - 1));
                    result[x, yq] = source.Matrix[x, y];
                    amp += result[x, yq];
                    any = true;
                }

            if (upper && any)
            {
                // The upper part additionally needs at least 200 counts in total.
                if (amp < 200) return false;
            }

            return any;
        }

        /// <summary>
        /// Уточнить положение ЭнвелыП
        /// </summary>
        /// <param name="e">Энвелоп</param>
        /// <param name="peaks">Положение исходных пиков</param>
        /// <param name="range">Диапазон точности</param>
        /// <returns>Список уточнённых пиков</returns>
        public FloatArray FinePeak(Envel e, IntArray peaks, int range)
        {
            FloatArray result = new FloatArray();
            // The half-window is 1.5 times range divided by 2, truncated. Range 4 gives 3, so i
            // runs from peak-3 to peak+2.
            int compare = (int)(range * 1.5 / 2);
            foreach (int peak in peaks)
            {
                int start = peak - compare;
                int end = peak + compare;
                double sum = 0;
                double sumN = 0;

                for (int i = start; i < end; ++i)
                {
                    // Values are read at the wrapped index while the weights use the unwrapped i,
                    // so a centroid near an edge can fall below 0 or beyond the length.
                    int vi = EnvelTools.GetIndex(i, e.Data.Length);
                    sum += e.Data[vi] * i;
                    sumN += e.Data[vi];
                }

                // The centroid is folded back into 0..length. For example, -0.5 in 36 bins becomes
                // 35.5.
                float vf = (float)(sum / sumN % e.Data.Length);
                if (vf < 0) vf += e.Data.Length;
                result.Add(vf);
            }

            return result;
        }

        /// <summary>
        /// Returns mean divided by RMS: 1 for constant data and smaller as energy concentrates.
        /// [1,1,1,1] gives 1 and [4,0,0,0] gives 0.5. All-zero or empty data gives NaN, which fails
        /// the &gt;= 0.98 test in ProcessEnvel.
        /// </summary>
        public static double AvgToRms(float[] data)
        {
            double avg = 0, rms = 0;

            for (int i = 0; i < data.Length; ++i)
            {
                avg += data[i];
                rms += data[i] * data[i];
            }

            avg /= data.Length;
            rms = Sqrt(rms / data.Length);

            return avg / rms;
        }

        /// <summary>
        /// Проверить пару сигналов на расхождение
        /// </summary>
        /// <param name="e">Энвелоп для проверки</param>
        /// <param name="pair">Фазы соответствияпар</param>
        /// <returns>Расхождение фаз в градусах</returns>
        public double Diff180(Envel e, EnvelPattern pair)
        {
            // The arm positions are converted to degrees and their direct difference is compared
            // with 180, without wrapping. With A = 5, B = 30 and a 10-degree window, |50 - 300| =
            // 250, so the result is 70.
            float realWindow = e.PhaseWindow;
            //Выравнивание шаблона ЧР
            return Abs(180 - Abs(pair.A * realWindow - pair.B * realWindow));
        }

        /// <summary>
        /// Наиболее полный анализ кабеля
        /// </summary>
        /// <param name="source">Набор данных по каналам</param>
        /// <param name="settings">Настройки</param>
        /// <param name="tripleShift">Группа для тройного сдвига. Список номером каналов</param>
        /// <param name="envelModelResult">Модельный результат</param>
        public static PdExpertResult AnalizeCable(
            IPdDevice<IComplexPulse> source,
            PdExpertSettings settings,
            IEnumerable<uint> tripleShift,
            out EnvelModelResult envelModelResult, 
            bool coronaFilter = false)
        {
            // The enabled entries of source.Matrix, ordered by Channel, are used when any exist;
            // otherwise the enabled device channels, ordered by Number. Because ?? binds tighter
            // than ?:, a null Matrix selects the second branch.
            var pdChannels = source.Matrix?.Any(i => i.IsEnabled) ?? false ?
                source.Matrix?.Where(o => o.IsEnabled).OrderBy(o => o.Channel).Select(e => EnvelTools.GetEnvel(e)).ToArray() :
                source.Where(o => o.IsEnabled).OrderBy(o => o.Number).Select(e => EnvelTools.GetEnvel(e)).ToArray();

            var envelModel = new EnvelModel{CoronaFilter = coronaFilter};
            // The call uses no formula and turns comparison off, so the returned Comparsion bag
            // stays empty and only per-sub Combs are produced.
            envelModelResult = envelModel.ProcessEnvel(null, pdChannels, EnvelModel.ENVELPARTS, false);

            return AnalizeCable(envelModelResult, settings, source, tripleShift);
        }

        /// <summary>
        /// Runs every pattern of every analysed sub through PdExpert and collects the domains it
        /// returns, stamped with that pattern's values.
        /// </summary>
        public static PdExpertResult AnalizeCable(EnvelModelResult result, PdExpertSettings settings, IPdDevice<IComplexPulse> source, IEnumerable<uint> tripleShift)
        {
            // The string serialization round trip yields an independent copy, which is edited
            // below.
            PdExpertSettings settingsClone = settings.StringSerializeAs<PdExpertSettings>().StringDeserializeAs<PdExpertSettings>();
            // This changes the clone only, so the caller's settings keep their original
            // polarities.
            foreach (PdDefectZone pdDefectZone in settingsClone.Defects.SelectMany(d => d.Zones).Where(c => c.Polarity != Polarity.Any))
                pdDefectZone.Polarity = Polarity.Any;

            // The triple-shift channel list is stored on the copy that the expert receives.
            settingsClone.TripeShiftChannels = tripleShift.ToList();

            // One PdExpert instance is shared by all parallel iterations.
            var expert = new PdExpert { Mode = ProcessingMode.MatrixSum };
            var finalResult = new PdExpertResult(settingsClone);

            Parallel.ForEach(result.All.SelectMany(i => i.ForAnalyze()), e =>
            {
                foreach (EnvelPattern env in e.Combs)
                {
                    // Patterns whose widest arm is under 25 are skipped.
                    if (env.MaxWidth < 25) continue;

                    //Проверка на одно плечо вместо двух
                    double minAmp = Min(env.AmpA, env.AmpB);
                    double maxAmp = Max(env.AmpA, env.AmpB);

                    // A pattern whose weaker arm is below half the stronger one is skipped;
                    // amplitudes 0.3 and 1.0 give a ratio of 0.3.
                    if ((minAmp / maxAmp) < 0.5) continue;

                    // The first attempt uses only the pattern's arms. The full matrix is tried
                    // only when the expert returns null.
                    for (int i = 0; i < 2; ++i)
                    {
                        //Cropping source matrix
                        bool useCompletePattern = i > 0;
                        // Attempt 0 passes only the arm windows; attempt 1 passes the complete
                        // matrix.
                        TransferMatrix cropped = Crop(e.Prpd, env, useCompletePattern);
                        
                        //Crop processing
                        double? expertValue = null;
                        PDDomain PDDomain = expert.AnalyseTransferMatrix(settingsClone, null, null,
                            source.FirstOrDefault(s => s.Number == e.Channel), cropped, true, ref expertValue, true, (ExpertUsage)0xFF, env.IsMadeFromOnePeak);

                        // When both attempts return null, the pattern contributes nothing.
                        if (PDDomain == null) continue;

                        // The lock serializes edits to the domain and additions to finalResult,
                        // since many subs run at once.
                        lock (finalResult)
                        {
                            // Each rule result receives the pattern's absolute amplitude, the
                            // phase group of the pattern with itself, and its relative power.
                            foreach (DefectDiagnosticResult.RuleDefectResult currentDefect in PDDomain.DefectDescription.SelectMany(d => d.Items))
                            {
                                currentDefect.ActualAmplitude = Abs(env.Amp);
                                currentDefect.PhaseGroup = EnvelPattern.PhaseGroup(env, env);
                                currentDefect.RelativePower = env.Power;
                            }

                            PDDomain.SourceTransferMatrix = cropped;
                            finalResult.AddDomain(e.Channel, PDDomain);

                            // The break leaves the attempt loop, so the full matrix is never tried
                            // after a cropped attempt succeeded.
                            break;
                        }
                    }

                }
            });

            return finalResult;
        }

        /// <summary>
        /// Adds every row of a band of columns centred on an arm into data. The centre goes from
        /// bins to degrees to column, and the width is capped at 120 degrees. With mx 360, a
        /// 10-degree window, centre 9 and width 60, cx = 90 and cc = 60, so columns 60..119 are
        /// used; columns wrap around mx.
        /// </summary>
        private static void AddHalf(TransferMatrix source, uint[,] data, int mx, int my, double center, double width, EnvelPattern p)
        {
            int cx = (int)Round(EnvelTools.Scale(center * p.Parent.PhaseWindow, 0, 360, 0, mx - 1));
            int cc = (int)Round(EnvelTools.Scale(Math.Min(width, 120), 0, 360, 0, mx - 1));
            for (int x = cx - cc / 2; x < cx + cc / 2; ++x)
            {
                int xx = x % mx;
                if (xx < 0) xx += mx;
                for (int y = 0; y < my; ++y)
                {
                    if (source.Matrix[xx, y] > 0)
                        data[xx, y] += source.Matrix[xx, y];
                }
            }
        }

        /// <summary>
        /// Reads the same band as AddHalf but writes it shift degrees further along, wrapped, so
        /// the arm's data also appears at that offset. Crop uses 180 to mirror a single peak to the
        /// opposite phase.
        /// </summary>
        private static void AddHalfShift(TransferMatrix source, uint[,] data, int mx, int my, double center, double width, EnvelPattern p, int shift)
        {
            int cx = (int)Round(EnvelTools.Scale(center * p.Parent.PhaseWindow, 0, 360, 0, mx - 1));
            int cc = (int)Round(EnvelTools.Scale(shift, 0, 360, 0, mx - 1));
            int w2 = (int)Round(EnvelTools.Scale(Math.Min(width, 120), 0, 360, 0, mx - 1));
            
            for (int x = cx - w2 / 2; x < cx + w2 / 2; ++x)
            {
                int xx = x % mx;
                if (xx < 0) xx += mx;
                for (int y = 0; y < my; ++y)
                {
                    if (source.Matrix[xx, y] > 0)
                        data[(xx + cc) % mx, y] += source.Matrix[xx, y];
                }
            }
        }

        private static TransferMatrix Crop(TransferMatrix source, EnvelPattern p, bool useCompletePattern)
        {
            int mx = source.Matrix.GetLength(0);
            int my = source.Matrix.GetLength(1);

            var data = new uint[mx, my];
            // The window width is the mean arm width doubled and capped at 180 degrees. Arms of 30
            // and 40 give 70.
            double width = ((p.WidthA + p.WidthB) / 2) * 2;
            if (width > 180) width = 180;

            TransferMatrix result = null;

            if (useCompletePattern)
            {
                // The complete attempt clones the source with its own matrix, so nothing is
                // masked.
                result = source.Clone(source, source.Matrix);
            }
            else
            {
                // A single-peak pattern uses a fixed 45-degree window at A plus its copy shifted
                // by 180, without reading B. Other patterns get windows at both arms.
                if (p.IsMadeFromOnePeak)
                {
                    AddHalf(source, data, mx, my, p.A, 45, p);
                    AddHalfShift(source, data, mx, my, p.A, 45, p, 180);
                }
                else
                {
                    AddHalf(source, data, mx, my, p.A, width, p);
                    AddHalf(source, data, mx, my, p.B, width, p);
                }

                result = source.Clone(source, data);
            }

            // Both arm phases and the width are recorded for both attempts, and IsPartialPattern
            // is set even when the full matrix is used.
            result.FoundPattern.Add(new PdPhaseRange(p.A * p.Parent.PhaseWindow, width));
            result.FoundPattern.Add(new PdPhaseRange(p.B * p.Parent.PhaseWindow, width));
            result.IsPartialPattern = true;

            result.Parent = source;

            return result;
        }


        /// <summary>
        /// Анализ результатов с заполнением модельных таблиц
        /// </summary>
        public static EnvelModelResultReference Analize(EnvelModelResult result, GeneralEquipmentType type)
        {
            var ret = new EnvelModelResultReference(result);
            var resultGroup = new List<Tuple<EnvelPattern, EnvelPattern, int, int>>();

            foreach (var ee in result.Comparsion)
            {
                for (int i = 0; i < ee.SimilarA.Count; ++i)
                {
                    EnvelPattern a = ee.SimilarA[i];
                    EnvelPattern b = ee.SimilarB[i];

                    // Each match becomes a tuple of both patterns, their phase group, and their
                    // ratio group, or -100 when that is null.
                    resultGroup.Add(new Tuple<EnvelPattern, EnvelPattern, int, int>(a, b, 
                        EnvelPattern.PhaseGroup(a, b), 
                        EnvelPattern.CombinedRatioGroup(a,b) ?? -100));
                }
            }

            // Matches are grouped by phase group in ascending order, and each group yields at most
            // one table.
            foreach (var similarGroup in resultGroup.GroupBy(i => i.Item3).OrderBy(i => i.Key))
            {
                //Список каналов по группе
                int[] channels = similarGroup.Select(p => p.Item1.Parent.Channel).Concat(similarGroup.Select(p => p.Item2.Parent.Channel))
                    .Distinct().OrderBy(c => c).ToArray();


                //Создание основы таблицы
                if (channels.Length == 0) continue;
                var table = new EnvelTable();
                table.PhaseGroup = similarGroup.Key;

                for (int i = 0; i < channels.Length; ++i)
                {
                    // Every row is built from all matches of the group and differs only by
                    // Channel.
                    var row = new EnvelRow(similarGroup.ToArray())
                    {
                        Channel = channels[i],
                        RatioGroup = similarGroup.Key,
                        PhaseGroup = similarGroup.Key
                    };

                    table.Rows.Add(row);
                }

                if (table.Rows.Count == 0) continue;

                //Подсчет кол-ва единиц
                int countOfAll = 0;
                // Non-null cells at indices 0 to 44 and at ID_UNK are counted over all rows; a
                // table with none is skipped.
                foreach (var u1 in table.Rows)
                {
                    for (int dd = 0; dd < 45; ++dd)
                    {
                        if (u1[dd] != null)
                            countOfAll++;
                    }

                    if (u1[ID_UNK] != null)
                        countOfAll++;
                }

                if (countOfAll == 0) continue;

                //Поиск максимального совпадения
                EnvelRow[] max = table.Rows.OrderByDescending(r => r[ID_UNK].Sum).ToArray();

                // Rows are ordered by their ID_UNK sum, descending, so max[0] is the strongest
                // channel.
                if (max.Length == 0) continue;

                // best is the top row's pattern for its channel. PowerFactor is that pattern's
                // power as a share of its parent's SumEnv.
                var best = max[0].ByChannel(max[0].Channel);
                table.PowerFactor = best.Power / best.Parent.SumEnv;

                // With a single channel, the table is kept as Other unless the best pattern comes
                // from a noise envel.
                if (max.Length == 1)
                {
                    if (best.Parent.Type == EnvelType.Noise)
                    {
                        continue;
                    }

                    table.Kind = EnvelResultDirection.Other;
                    table.Nearby = max[0].Channel;
                    table.Power = max[0][ID_UNK].Sum;
                    table.Matrix = best.Parent.Prpd;
                    table.MaxAmp = best.Amp;
                    table.RelatedPattern = best;

                    ret.Tables.Add(table);
                }
                else if (max.Length > 1)
                {
                    // The second-strongest channel decides the kind: if it is noise the table is
                    // Other, if it has the same Type as best it is Surface, and otherwise it is
                    // Internal. A best pattern from noise drops the table.
                    var secondPattern = max[1].ByChannel(max[1].Channel);

                    if (best == null || secondPattern == null)
                    {
                        continue;
                    }

                    if (best.Parent.Type == EnvelType.Noise)
                    {
                        continue;
                    }

                    if (secondPattern.Parent.Type == EnvelType.Noise)
                    {
                        table.Kind = EnvelResultDirection.Other;
                        table.Nearby = max[0].Channel;
                        table.Power = max[0][ID_UNK].Sum;
                        table.Matrix = best.Parent.Prpd;
                        table.RelatedPattern = best;
                        table.MaxAmp = best.Amp;
                    }
                    else
                    {
                        table.Nearby = max[0].Channel;
                        table.Power = max[0][ID_UNK].Sum;
                        table.Matrix = best.Parent.Prpd;
                        table.RelatedPattern = best;
                        table.MaxAmp = best.Amp;

                        if (best.Parent.Type == secondPattern.Parent.Type)
                            table.Kind = EnvelResultDirection.Surface;
                        else
                            table.Kind = EnvelResultDirection.Internal;
                    }


                    ret.Tables.Add(table);
                }
            }

            return ret;
        }

        private static PDDomain GetPdDomain(TransferMatrix tm, int channel, IPdChannel<IComplexPulse> source, EnvelPattern pattern)
        {
            // The matrix is converted to a PDMatrix, and the domain ties it to the channel, the
            // device channel and the pattern it came from.
            var matrix = PDMatrix.Convert(tm, null);
            var PDDomain = new PDDomain(channel, source, matrix) { SourcePattern = pattern };

            return PDDomain;
        }

        public static void PostProcessResultDescription(ResultDescription source, double corrT, double corrH, 
            PdExpertSettings settings, MotorLocationResult location, PDSensorPack locationSettings)
        {
            try
            {
                // Only results whose domain carries a source pattern are changed.
                var pattern = source?.Domain?.SourcePattern;
                if (pattern != null)
                {
                    // Without location data, the defect is chosen from the correlations. corrT
                    // above 0.3 gives internal; otherwise corrH below -0.5 with arm amplitudes
                    // within 5 gives surface; anything else gives general PD, always Dangerous.
                    // For example, corrT -0.2, corrH -0.6 and amplitudes 3 and 6 give surface.
                    if (locationSettings == null && location == null)
                    {
                        // This is true when the arm amplitudes differ by more than 5, which rules
                        // out the surface choice.
                        bool noAmpChangeSurface = Abs(pattern.AmpA - pattern.AmpB) > 5;
                        var notrod = corrT > 0 && Abs(corrT) > 0.3;
                        var tor = corrT < 0 && Abs(corrT) > 0.3;
                        var hfor = corrH > 0 && Abs(corrH) > 0.5;
                        var hfno = corrH < 0 && Abs(corrH) > 0.5;


                        if (notrod)
                            source.Defect = GetDefect(ID_INT, settings, PdDefectSeverity.Dangerous);
                        else if (hfno && !noAmpChangeSurface)
                            source.Defect = GetDefect(ID_SURF, settings, PdDefectSeverity.Dangerous);
                        else
                            source.Defect = GetDefect(ID_PD, settings, PdDefectSeverity.Dangerous);

                        return;
                    }

                    // A location result decides the defect: Winding gives surface, Inside gives
                    // internal, and any other type gives general PD at Light severity.
                    if (location != null)
                    {
                        switch (location.Type)
                        {
                            case MotorLocationResultType.Winding:
                                source.Defect = GetDefect(ID_SURF, settings, PdDefectSeverity.Dangerous);
                                break;

                            case MotorLocationResultType.Inside:
                                source.Defect = GetDefect(ID_INT, settings, PdDefectSeverity.Dangerous);
                                break;
                            
                            default:
                                source.Defect = GetDefect(ID_PD, settings, PdDefectSeverity.Light);
                                break;
                        }
                        
                        return;
                    }

                    // When location settings exist but no location result does, the unknown defect
                    // is used with the severity from settings.
                    source.Defect = GetDefect(ID_UNK, settings);
                }
            }
            catch (Exception e)
            {
                OutError(e);
            }
        }

        private static PdDefect GetDefect(int id, PdExpertSettings settings, PdDefectSeverity? severity = null)
        {
            // When a severity is given, it is written onto the object DefectById returned.
            var result = PdExpert.DefectById(settings, id);
            if (severity.HasValue)
                result.Severity = severity.Value;

            return result;
        }

        public static PdExpertResult Convert(EnvelModelResult envelResult, GeneralEquipmentType type, 
            IPdDevice<IComplexPulse> source, PdExpertSettings settings,
          out EnvelModelResultReference finalResult)
        {
            PdExpertResult result = new PdExpertResult(settings);
            // Tables are built first, and each one is reported before the leftover patterns.
            finalResult = Analize(envelResult, type);

            // Maps each channel to the phase groups already reported for it, so each channel and
            // phase group pair produces one domain.
            Dictionary<int, List<int>> registred = new Dictionary<int, List<int>>();

            foreach (EnvelTable table in finalResult.Tables)
            {
                PDDomain pdDomain = GetPdDomain(table.Matrix, table.Nearby,
                    source.FirstOrDefault(s => s.Number == table.Nearby), table.RelatedPattern);

                // id stays -1 if the table kind is none of the three handled here.
                int id = -1;
                switch (table.Kind)
                {
                    case EnvelResultDirection.Surface:
                        id = ID_SURF;
                        break;
                    case EnvelResultDirection.Internal:
                        id = ID_INT;
                        break;
                    case EnvelResultDirection.Other:
                        // The other kind is reported under the internal-discharge identifier.
                        id = ID_INT;
                        break;
                }

                //Перекрытие основных зон
                if (table.RelatedPattern != null)
                {
                    // The domain gets a copy of the table matrix marked with both arm ranges. The
                    // range width is the mean arm width times 1.5, so arms of 30 and 40 give 52.5.
                    pdDomain.SourceTransferMatrix = table.Matrix.Clone(table.Matrix, table.Matrix.Matrix);
                    double width = (table.RelatedPattern.WidthA + table.RelatedPattern.WidthB) / 2 * 1.5;
                    pdDomain.SourceTransferMatrix.FoundPattern.Add(new PdPhaseRange(
                        (table.RelatedPattern.A * table.RelatedPattern.Parent.PhaseWindow), width));
                    pdDomain.SourceTransferMatrix.FoundPattern.Add(new PdPhaseRange(
                        (table.RelatedPattern.B * table.RelatedPattern.Parent.PhaseWindow), width));
                }

                // One rule result at level 1 is attached to the domain; the returned object is not
                // needed here.
                GetResult(pdDomain, id, 1, settings, table.MaxAmp, table.PhaseGroup);

                result.AddDomain(table.Nearby, pdDomain);

                if (!registred.TryGetValue(table.Nearby, out var rr))
                {
                    rr = new List<int>();
                    registred.Add(table.Nearby, rr);
                }

                if (!rr.Contains(table.PhaseGroup))
                    rr.Add(table.PhaseGroup);
            }

            //Перекрытие остальных комбинаций
            foreach (var env in envelResult.All.SelectMany(e => e.ForAnalyze()).SelectMany(i => i.Combs).OrderByDescending(i => i.Amp))
            {
                // Leftover patterns are visited by descending amplitude, so for each channel and
                // phase group only the strongest unreported pattern becomes a domain and weaker
                // ones with the same group are skipped.
                int compPhaseGroup = EnvelPattern.PhaseGroup(env, env);
                if (env.Parent.Type == EnvelType.Noise) continue;
                if (registred.TryGetValue(env.Parent.Channel, out var reg) && reg.Contains(compPhaseGroup)) continue;

                PDDomain pdDomain = GetPdDomain(env.Parent.Prpd, env.Parent.Channel,
                    source.FirstOrDefault(s => s.Number == env.Parent.Channel), env);

                pdDomain.SourceTransferMatrix = env?.Parent?.Prpd?.FullClone(false);


                double width = (env.WidthA + env.WidthB) / 2 * 1.5;

                pdDomain.SourceTransferMatrix.FoundPattern.Add(new PdPhaseRange(
                    (env.A * env.Parent.PhaseWindow), width));
                pdDomain.SourceTransferMatrix.FoundPattern.Add(new PdPhaseRange(
                    (env.B * env.Parent.PhaseWindow), width));

                // Every leftover pattern is reported under the surface-discharge identifier.
                GetResult(pdDomain, ID_SURF, 1, settings, env.Amp, compPhaseGroup);

                result.AddDomain(env.Parent.Channel, pdDomain);

                if (!registred.TryGetValue(env.Parent.Channel, out reg))
                {
                    reg = new List<int>();
                    registred.Add(env.Parent.Channel, reg);
                }

                if (!reg.Contains(compPhaseGroup))
                    reg.Add(compPhaseGroup);
            }

            return result;
        }

        /// <summary>
        /// Builds one diagnostic result with four fixed phase zones and full power and reliability,
        /// and appends it to the domain.
        /// </summary>
        private static DefectDiagnosticResult GetResult(
            PDDomain domain, int id, int level, PdExpertSettings settings, double amp, int phaseGroup)
        {
            // Normalizes an angle into 0..360; -30 becomes 330.
            double GetPhase(double value)
            {
                double r = value % 360;
                if (r < 0) r += 360;
                return r;
            }

            // The zone centre is add + 90 - shift, normalized, with diff on each side. With shift
            // 0, add 0 gives 60..120 and 45..135, and add 180 gives 240..300 and 225..315.
            PdRange GetRange(double shift, double add, double diff)
            {
                double r = (-shift + add + 90) % 360;
                if (r < 0) r += 360;
                return new PdRange(GetPhase(r - diff), GetPhase(r + diff));
            }

            var ddResult = new DefectDiagnosticResult(domain);
            // The first settings defect with this id is used and its zones are overwritten in
            // place. Otherwise a new defect is made with its severity cast from level. Either way
            // Zones must hold at least four entries.
            PdDefect defect = settings.Defects.FirstOrDefault(d => d.Id == id);
            if (defect == null)
                defect = new PdDefect { Id = id, Severity = (PdDefectSeverity)level };

            defect.Zones[0].PhaseRange = GetRange(0, 0, 30);
            defect.Zones[1].PhaseRange = GetRange(0, 0, 45);

            defect.Zones[2].PhaseRange = GetRange(0, 180, 30);
            defect.Zones[3].PhaseRange = GetRange(0, 180, 45);

            ddResult.Items.Add(new DefectDiagnosticResult.RuleDefectResult( new PdDefectPair()
            {
                Calculation = defect,
                Description = defect
            }, new DefectParameters(defect) )
            {
                // The result is marked as a defect with power and reliability of 100 and an
                // undefined phase, carrying the given amplitude and phase group.
                PhaseGroup = phaseGroup,
                ActualAmplitude = amp,
                DefectPower = 100,
                DefectReliability = 100,
                IsDefect = true,
                IsPhaseUndefined = true
            });

            domain.DefectDescription.Add(ddResult);

            return ddResult;
        }




        /// <summary>
        /// Количество частей на которое разбивается Энвелоп
        /// </summary>
        private  const int ENVELPARTS = 9;
        
        /// <summary>
        /// Количество частей на которое разбивается кавелоп
        /// </summary>
        private const int ENVELPARTS_HF = 6;

        /// <summary>
        /// Идентификатор неопознанного дефекта
        /// </summary>
        private const int ID_UNK = int.MaxValue;

        /// <summary>
        /// Идентификатор дефекта "поверхностный разряд"
        /// </summary>
        private const int ID_SURF = 2008;

        /// <summary>
        /// Идентификатор дефекта "частичный разряд"
        /// </summary>
        private const int ID_PD = 2007;

        /// <summary>
        /// Идентификатор дефекта "внутренний разряд"
        /// </summary>
        private const int ID_INT = 17;
    }
}
