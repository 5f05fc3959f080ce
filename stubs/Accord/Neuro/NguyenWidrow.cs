// Stands in for Accord.Neuro.NguyenWidrow: Nguyen-Widrow initialisation of a network's weights.
using System;

namespace Accord.Neuro
{
    public class NguyenWidrow
    {
        private readonly ActivationNetwork _network;
        // Seeded, so a training run can be repeated.
        private readonly Random _random = new Random(0);

        public NguyenWidrow(ActivationNetwork network)
        {
            _network = network;
        }

        /// <summary>
        /// Random weights in (-0.5, 0.5), each neuron's weights scaled to length beta = 0.7 * H^(1/N)
        /// (H neurons in the layer, N network inputs), thresholds in (-beta, beta).
        /// </summary>
        public void Randomize()
        {
            for (int layer = 0; layer < _network.Weights.Length; layer++)
            {
                var neurons = _network.Weights[layer];
                double beta = 0.7 * Math.Pow(neurons.Length, 1.0 / _network.InputsCount);
                for (int n = 0; n < neurons.Length; n++)
                {
                    var w = neurons[n];
                    double norm = 0;
                    for (int i = 0; i < w.Length; i++)
                    {
                        w[i] = _random.NextDouble() - 0.5;
                        norm += w[i] * w[i];
                    }
                    norm = Math.Sqrt(norm);
                    if (norm > 0)
                        for (int i = 0; i < w.Length; i++) w[i] = beta * w[i] / norm;
                    _network.Thresholds[layer][n] = (_random.NextDouble() * 2 - 1) * beta;
                }
            }
        }
    }
}
