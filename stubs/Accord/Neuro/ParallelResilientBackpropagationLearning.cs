// Stands in for Accord.Neuro.Learning.ParallelResilientBackpropagationLearning: batch RPROP
// (iRprop-) on the squared error, gradients from back-propagation over all samples of an epoch.
using System;

namespace Accord.Neuro.Learning
{
    public class ParallelResilientBackpropagationLearning
    {
        private const double EtaPlus = 1.2, EtaMinus = 0.5, DeltaMax = 50, DeltaMin = 1e-6, InitialStep = 0.0125;
        private readonly ActivationNetwork _network;
        // Per weight (threshold last in each neuron): gradient, previous gradient, step size.
        private readonly double[][][] _gradient, _previous, _step;

        public ParallelResilientBackpropagationLearning(ActivationNetwork network)
        {
            _network = network;
            _gradient = Shape(network, 0);
            _previous = Shape(network, 0);
            _step = Shape(network, InitialStep);
        }

        private static double[][][] Shape(ActivationNetwork network, double value)
        {
            var result = new double[network.Weights.Length][][];
            for (int l = 0; l < result.Length; l++)
            {
                result[l] = new double[network.Weights[l].Length][];
                for (int n = 0; n < result[l].Length; n++)
                {
                    result[l][n] = new double[network.Weights[l][n].Length + 1];
                    for (int i = 0; i < result[l][n].Length; i++) result[l][n][i] = value;
                }
            }
            return result;
        }

        /// <summary>One epoch over all samples; returns the summed error, sum of (output - desired)^2 / 2.</summary>
        public double RunEpoch(double[][] input, double[][] output)
        {
            foreach (var layer in _gradient)
                foreach (var neuron in layer)
                    Array.Clear(neuron, 0, neuron.Length);

            var f = _network.ActivationFunction;
            int layers = _network.Weights.Length;
            double error = 0;
            for (int s = 0; s < input.Length; s++)
            {
                var outputs = _network.ComputeLayers(input[s]);
                var delta = new double[layers][];
                var last = outputs[layers];
                delta[layers - 1] = new double[last.Length];
                for (int n = 0; n < last.Length; n++)
                {
                    double e = last[n] - output[s][n];
                    error += e * e / 2;
                    delta[layers - 1][n] = e * f.Derivative2(last[n]);
                }
                for (int l = layers - 2; l >= 0; l--)
                {
                    delta[l] = new double[outputs[l + 1].Length];
                    for (int n = 0; n < delta[l].Length; n++)
                    {
                        double sum = 0;
                        for (int k = 0; k < delta[l + 1].Length; k++) sum += delta[l + 1][k] * _network.Weights[l + 1][k][n];
                        delta[l][n] = sum * f.Derivative2(outputs[l + 1][n]);
                    }
                }
                for (int l = 0; l < layers; l++)
                    for (int n = 0; n < delta[l].Length; n++)
                    {
                        var g = _gradient[l][n];
                        var x = outputs[l];
                        for (int i = 0; i < x.Length; i++) g[i] += delta[l][n] * x[i];
                        g[x.Length] += delta[l][n];
                    }
            }

            for (int l = 0; l < layers; l++)
                for (int n = 0; n < _network.Weights[l].Length; n++)
                {
                    var w = _network.Weights[l][n];
                    for (int i = 0; i <= w.Length; i++)
                    {
                        double g = _gradient[l][n][i], change = _previous[l][n][i] * g;
                        if (change > 0)
                            _step[l][n][i] = Math.Min(_step[l][n][i] * EtaPlus, DeltaMax);
                        else if (change < 0)
                        {
                            _step[l][n][i] = Math.Max(_step[l][n][i] * EtaMinus, DeltaMin);
                            _previous[l][n][i] = 0;
                            continue;
                        }
                        double move = -Math.Sign(g) * _step[l][n][i];
                        if (i < w.Length) w[i] += move;
                        else _network.Thresholds[l][n] += move;
                        _previous[l][n][i] = g;
                    }
                }
            return error;
        }
    }
}
