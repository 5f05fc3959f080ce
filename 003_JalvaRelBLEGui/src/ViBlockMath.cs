/*
 * Turns raw vibration channel samples into scaled spectra. ProcessMany runs Process on every
 * signal in parallel, giving each the full set so that the optional Filter can subtract the other
 * channels' local average. Process then removes the mean, applies a 2048-point Hamming window,
 * runs a forward FFT and writes Spectrum and SpectrumStep back onto the signal. Velocity folds a
 * spectrum into one RMS figure over the 8–1005 Hz band.
 */
using JalvaRel.BLE.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using OxyPlot;
using JalvaRel.BLE;
using JalvaRel.Vibration.Client;
using System.Threading.Tasks;
using JalvaRel.Lora;
using OxyPlot.Xamarin.Forms.Skia;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace JalvaRel.BLE.Gui
{
    public static class ViBlockMath
    {
        public static void ProcessMany(IEnumerable<ViBlockSignal> signals, bool filter)
        {
            // The array is one shared snapshot passed to every parallel call, so Filter can read
            // the other channels while each call writes only its own signal's spectrum.
            var all = signals.ToArray();
            Parallel.ForEach(signals, s =>
            {
                ViBlockMath.Process(s, all, filter);
            });
        }

        /// <summary>
        /// Built once with 2048 entries; Process indexes it by sample position, so a source may
        /// have at most 2048 samples.
        /// </summary>
        private static float[] Window { get; } = HammingWindow(2048);

        private const double WA0 = 0.53836;
        private const double WA1 = (1 - WA0);
        private const double WINDOWFACTOR = 1.8574931272754291; // 1/windowFactor
        private static double SQRT2 = Math.Sqrt(2);
        private static float[] HammingWindow(int len)
        {
            float[] wndFactors = new float[len];

            for (int i = 0; i < wndFactors.Length; ++i)
            {
                // For example, i = 0 gives 0.53836 − 0.46164 = 0.07672, and i = len/2 gives
                // 0.53836 + 0.46164 = 1.0.
                wndFactors[i] = (float)(WA0 - (WA1 * Math.Cos(2 * Math.PI * i / wndFactors.Length)));
            }
            return wndFactors;
        }



        /// <summary>
        /// Subtracts each channel's own mean in place, so {1, 2, 3} becomes {-1, 0, 1}; an empty
        /// SourceSignal makes Average throw.
        /// </summary>
        public static void ToZero(List<ViBlockSignal> signals)
        {
            for (int i = 0; i < signals.Count; i++)
            {
                var avg = signals[i].SourceSignal.Average();
                for (int j = 0; j < signals[i].SourceSignal.Length; j++)
                {
                    signals[i].SourceSignal[j] -= avg;
                }
            }
        }

        public static double[] Filter(ViBlockSignal[] signals, ViBlockSignal source)
        {
            double[] filtered = new double[source.SourceSignal.Length];
            for (int i = 0; i < source.SourceSignal.Length; i++)
            {
                // Because AvgOn treats its upper bound as exclusive, the window is samples i−2
                // through i+1, clamped at both ends.
                var v = AvgOn(signals, source, i - 2, i + 2);
                filtered[i] = source.SourceSignal[i] - v;
                if (double.IsNaN(filtered[i]))
                {
                    filtered[i] = 0;
                }
            }
            filtered[0] = 0;
            return filtered;
        }

        private static double AvgOn(ViBlockSignal[] signals, ViBlockSignal main, int from, int to)
        {
            from = Math.Max(0, from);
            // The other signals must be at least as long as signals[0].
            to = Math.Min(signals[0].SourceSignal.Length, to);
            double avg = 0;
            double count = 0;
            for (int i = from; i < to; i++)
            {
                double fourierAvg = 0;
                for (int j = 0; j < signals.Length; j++)
                {
                    // main is excluded by reference, not by value.
                    if (signals[j] != main)
                    {
                        fourierAvg += signals[j].SourceSignal[i];
                    }
                }
                // Dividing by 2 gives the mean of the other channels only when signals holds main
                // plus exactly two others.
                fourierAvg /= 2;

                avg += fourierAvg;
                count++;
            }

            return avg / count;
        }

        public static void Process(ViBlockSignal signal, ViBlockSignal[] all, bool filter)
        {
            var source = signal.SourceSignal;
            if (filter)
            {
                source = ViBlockMath.Filter(all, signal);
            }
            var avg = source.Average();
            var procData = new netExtensionLib.CustomMath.Complex[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                procData[i] = new netExtensionLib.CustomMath.Complex((source[i] - avg) * Window[i], 0);
            }

            netExtensionLib.CustomMath.FourierTransform.FFT(procData, netExtensionLib.CustomMath.FourierTransform.Direction.Forward);

            // spectrum
            signal.Spectrum = new double[source.Length];
            // With the defaults, 3200 / 2048 = 1.5625 Hz per bin.
            signal.SpectrumStep = signal.Freq / source.Length;
            for (int i = 0; i < source.Length; i++)
            {
                // Divides by the angular frequency 2πf; at bin 100 (156.25 Hz) the divisor is
                // about 981.7. Bin 0 has a zero divisor, so it becomes infinite or NaN.
                signal.Spectrum[i] = procData[i].Magnitude * 2 * WINDOWFACTOR * 1000 / ((2 * Math.PI) * (signal.SpectrumStep * i));
            }
        }

        static double RMS(double[] source)
        {
            var num = new double[source.Length];

            for (int i = 0; i < source.Length; i++)
            {
                num[i] = source[i];
            }

            var avg = num.Average();
            for (int i = 0; i < source.Length; i++)
            {
                num[i] -= avg;
            }

            var sum = 0.0;
            for (int i = 0; i < num.Length; i++)
            {
                sum += Math.Pow(num[i], 2);
            }
            // Removes the mean before squaring, and the result passes through float, so it keeps
            // only float precision; empty input makes Average throw.
            return (float)Math.Sqrt(sum / num.Length);
        }

        public static double Velocity(double[] spec, double step)
        {
            var sum = 0.0;
            var count = 0;
            for (int i = 0; i < spec.Length; i++)
            {
                var hz = i * step;
                // With a 1.5625 Hz step this takes bins 6 (9.375 Hz) through 643 (1004.6875 Hz).
                if ((hz >= 8) && (hz <= 1005))
                {
                    sum += Math.Pow(spec[i], 2);
                    count++;
                }
            }
            // Each bin holds a peak amplitude, and halving the sum of squares turns those peaks
            // into a combined RMS value.
            return Math.Sqrt(sum / 2);
        }
    }
}
