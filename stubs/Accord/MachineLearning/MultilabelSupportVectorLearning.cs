// Stands in for Accord.MachineLearning.VectorMachines.Learning.MultilabelSupportVectorLearning<TKernel>
// with sequential minimal optimisation and probabilistic output calibration: each class is learnt
// against the rest by SMO (maximal violating pair, C-SVM dual), then Platt's sigmoid is fitted to the
// training scores (Lin, Lin and Weng's Newton method).
using System;
using System.Collections.Generic;
using System.Linq;
using Accord.Statistics.Kernels;

namespace Accord.MachineLearning.VectorMachines.Learning
{
    public class MultilabelSupportVectorLearning<TKernel> where TKernel : IKernel
    {
        public TKernel Kernel { get; set; }

        /// <summary>The cost C of a margin violation.</summary>
        public double Complexity { get; set; } = 1;

        public double Tolerance { get; set; } = 1e-3;

        /// <summary>Learns classes 0 .. max(outputs) from the labelled inputs.</summary>
        public MultilabelSupportVectorMachine<TKernel> Learn(double[][] inputs, int[] outputs)
        {
            int classes = outputs.Max() + 1;
            int n = inputs.Length;
            var k = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j <= i; j++)
                    k[i, j] = k[j, i] = Kernel.Function(inputs[i], inputs[j]);

            var models = new SupportVectorMachine<TKernel>[classes];
            for (int c = 0; c < classes; c++)
            {
                var y = outputs.Select(o => o == c ? 1 : -1).ToArray();
                models[c] = Smo(inputs, y, k);
                var scores = inputs.Select(models[c].Score).ToArray();
                Platt(scores, y, out double a, out double b);
                models[c].A = a;
                models[c].B = b;
            }
            return new MultilabelSupportVectorMachine<TKernel>(models);
        }

        private SupportVectorMachine<TKernel> Smo(double[][] x, int[] y, double[,] k)
        {
            int n = x.Length;
            double c = Complexity;
            var alpha = new double[n];
            var g = Enumerable.Repeat(-1.0, n).ToArray();   // gradient of 1/2 a'Qa - e'a
            for (int iteration = 0; iteration < 100000; iteration++)
            {
                int i = -1, j = -1;
                double gMax = double.NegativeInfinity, gMin = double.PositiveInfinity;
                for (int t = 0; t < n; t++)
                {
                    double v = -y[t] * g[t];
                    if ((y[t] > 0 && alpha[t] < c) || (y[t] < 0 && alpha[t] > 0))
                        if (v >= gMax) { gMax = v; i = t; }
                    if ((y[t] > 0 && alpha[t] > 0) || (y[t] < 0 && alpha[t] < c))
                        if (v <= gMin) { gMin = v; j = t; }
                }
                if (i < 0 || j < 0 || gMax - gMin < Tolerance) break;

                double oldI = alpha[i], oldJ = alpha[j];
                double qij = y[i] * y[j] * k[i, j];
                if (y[i] != y[j])
                {
                    double quad = Math.Max(k[i, i] + k[j, j] + 2 * qij, 1e-12);
                    double delta = (-g[i] - g[j]) / quad, diff = alpha[i] - alpha[j];
                    alpha[i] += delta; alpha[j] += delta;
                    if (diff > 0) { if (alpha[j] < 0) { alpha[j] = 0; alpha[i] = diff; } }
                    else if (alpha[i] < 0) { alpha[i] = 0; alpha[j] = -diff; }
                    if (diff > 0) { if (alpha[i] > c) { alpha[i] = c; alpha[j] = c - diff; } }
                    else if (alpha[j] > c) { alpha[j] = c; alpha[i] = c + diff; }
                }
                else
                {
                    double quad = Math.Max(k[i, i] + k[j, j] - 2 * qij, 1e-12);
                    double delta = (g[i] - g[j]) / quad, sum = alpha[i] + alpha[j];
                    alpha[i] -= delta; alpha[j] += delta;
                    if (sum > c) { if (alpha[i] > c) { alpha[i] = c; alpha[j] = sum - c; } }
                    else if (alpha[j] < 0) { alpha[j] = 0; alpha[i] = sum; }
                    if (sum > c) { if (alpha[j] > c) { alpha[j] = c; alpha[i] = sum - c; } }
                    else if (alpha[i] < 0) { alpha[i] = 0; alpha[j] = sum; }
                }
                double dI = alpha[i] - oldI, dJ = alpha[j] - oldJ;
                for (int t = 0; t < n; t++)
                    g[t] += y[t] * (y[i] * k[t, i] * dI + y[j] * k[t, j] * dJ);
            }

            // rho: mean of y*G over free vectors, else the middle of the feasible range.
            double free = 0, freeSum = 0, upper = double.PositiveInfinity, lower = double.NegativeInfinity;
            for (int t = 0; t < n; t++)
            {
                double yg = y[t] * g[t];
                if (alpha[t] > 0 && alpha[t] < c) { free++; freeSum += yg; }
                else if ((alpha[t] >= c) == (y[t] < 0)) upper = Math.Min(upper, yg);
                else lower = Math.Max(lower, yg);
            }
            double rho = free > 0 ? freeSum / free : (upper + lower) / 2;

            var vectors = new List<double[]>();
            var weights = new List<double>();
            for (int t = 0; t < n; t++)
                if (alpha[t] > 0)
                {
                    vectors.Add(x[t]);
                    weights.Add(alpha[t] * y[t]);
                }
            return new SupportVectorMachine<TKernel>(Kernel, vectors.ToArray(), weights.ToArray(), -rho);
        }

        private static void Platt(double[] f, int[] y, out double a, out double b)
        {
            double prior1 = y.Count(v => v > 0), prior0 = y.Length - prior1;
            double hi = (prior1 + 1) / (prior1 + 2), lo = 1 / (prior0 + 2);
            var t = y.Select(v => v > 0 ? hi : lo).ToArray();
            a = 0;
            b = Math.Log((prior0 + 1) / (prior1 + 1));
            double fval = Objective(f, t, a, b);
            for (int it = 0; it < 100; it++)
            {
                double h11 = 1e-12, h22 = 1e-12, h21 = 0, g1 = 0, g2 = 0;
                for (int i = 0; i < f.Length; i++)
                {
                    double z = f[i] * a + b, p, q;
                    if (z >= 0) { p = Math.Exp(-z) / (1 + Math.Exp(-z)); q = 1 / (1 + Math.Exp(-z)); }
                    else { p = 1 / (1 + Math.Exp(z)); q = Math.Exp(z) / (1 + Math.Exp(z)); }
                    double d2 = p * q;
                    h11 += f[i] * f[i] * d2; h22 += d2; h21 += f[i] * d2;
                    double d1 = t[i] - p;
                    g1 += f[i] * d1; g2 += d1;
                }
                if (Math.Abs(g1) < 1e-5 && Math.Abs(g2) < 1e-5) break;
                double det = h11 * h22 - h21 * h21;
                double dA = -(h22 * g1 - h21 * g2) / det, dB = -(-h21 * g1 + h11 * g2) / det;
                double gd = g1 * dA + g2 * dB, step = 1;
                while (step >= 1e-10)
                {
                    double newA = a + step * dA, newB = b + step * dB, newF = Objective(f, t, newA, newB);
                    if (newF < fval + 1e-4 * step * gd) { a = newA; b = newB; fval = newF; break; }
                    step /= 2;
                }
                if (step < 1e-10) break;
            }
        }

        private static double Objective(double[] f, double[] t, double a, double b)
        {
            double sum = 0;
            for (int i = 0; i < f.Length; i++)
            {
                double z = f[i] * a + b;
                sum += z >= 0 ? t[i] * z + Math.Log(1 + Math.Exp(-z)) : (t[i] - 1) * z + Math.Log(1 + Math.Exp(z));
            }
            return sum;
        }
    }
}
