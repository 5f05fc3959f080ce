// Stands in for Accord.Neuro.Network and ActivationNetwork: a layered feed-forward network
// (each neuron: f(sum of weight * input + threshold)), saved to and loaded from a stream.
using System;
using System.IO;

namespace Accord.Neuro
{
    public abstract class Network
    {
        public int InputsCount { get; protected set; }

        public abstract double[] Compute(double[] input);

        public abstract void Save(Stream stream);

        /// <summary>Loads a network that Save wrote.</summary>
        public static Network Load(Stream stream) => ActivationNetwork.Read(stream);
    }

    public class ActivationNetwork : Network
    {
        private const string Magic = "AccordStandIn.ActivationNetwork.1";

        public ActivationNetwork(IActivationFunction function, int inputsCount, params int[] neuronsCount)
        {
            ActivationFunction = function;
            InputsCount = inputsCount;
            Weights = new double[neuronsCount.Length][][];
            Thresholds = new double[neuronsCount.Length][];
            for (int layer = 0; layer < neuronsCount.Length; layer++)
            {
                int inputs = layer == 0 ? inputsCount : neuronsCount[layer - 1];
                Weights[layer] = new double[neuronsCount[layer]][];
                Thresholds[layer] = new double[neuronsCount[layer]];
                for (int n = 0; n < neuronsCount[layer]; n++)
                    Weights[layer][n] = new double[inputs];
            }
        }

        public IActivationFunction ActivationFunction { get; }

        /// <summary>[layer][neuron][input]</summary>
        internal double[][][] Weights { get; }

        /// <summary>[layer][neuron]</summary>
        internal double[][] Thresholds { get; }

        public override double[] Compute(double[] input) => ComputeLayers(input)[Weights.Length];

        /// <summary>The input followed by each layer's outputs.</summary>
        internal double[][] ComputeLayers(double[] input)
        {
            if (input.Length != InputsCount)
                throw new ArgumentException($"Network takes {InputsCount} inputs, got {input.Length}.");
            var outputs = new double[Weights.Length + 1][];
            outputs[0] = input;
            for (int layer = 0; layer < Weights.Length; layer++)
            {
                var previous = outputs[layer];
                var current = new double[Weights[layer].Length];
                for (int n = 0; n < current.Length; n++)
                {
                    double sum = Thresholds[layer][n];
                    var w = Weights[layer][n];
                    for (int i = 0; i < w.Length; i++) sum += w[i] * previous[i];
                    current[n] = ActivationFunction.Function(sum);
                }
                outputs[layer + 1] = current;
            }
            return outputs;
        }

        public override void Save(Stream stream)
        {
            using var writer = new BinaryWriter(stream, System.Text.Encoding.UTF8, true);
            writer.Write(Magic);
            writer.Write(ActivationFunction.GetType().FullName);
            writer.Write(ActivationFunction is SigmoidFunction s ? s.Alpha : ((BipolarSigmoidFunction)ActivationFunction).Alpha);
            writer.Write(InputsCount);
            writer.Write(Weights.Length);
            foreach (var layer in Weights) writer.Write(layer.Length);
            for (int layer = 0; layer < Weights.Length; layer++)
                for (int n = 0; n < Weights[layer].Length; n++)
                {
                    foreach (var w in Weights[layer][n]) writer.Write(w);
                    writer.Write(Thresholds[layer][n]);
                }
        }

        internal static ActivationNetwork Read(Stream stream)
        {
            using var reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true);
            if (reader.ReadString() != Magic) throw new InvalidDataException("Not a saved ActivationNetwork.");
            string functionType = reader.ReadString();
            double alpha = reader.ReadDouble();
            IActivationFunction function = functionType == typeof(SigmoidFunction).FullName
                ? new SigmoidFunction(alpha)
                : functionType == typeof(BipolarSigmoidFunction).FullName
                    ? new BipolarSigmoidFunction(alpha)
                    : throw new InvalidDataException("Unknown activation function " + functionType);
            int inputs = reader.ReadInt32();
            var neurons = new int[reader.ReadInt32()];
            for (int i = 0; i < neurons.Length; i++) neurons[i] = reader.ReadInt32();
            var network = new ActivationNetwork(function, inputs, neurons);
            for (int layer = 0; layer < neurons.Length; layer++)
                for (int n = 0; n < neurons[layer]; n++)
                {
                    var w = network.Weights[layer][n];
                    for (int i = 0; i < w.Length; i++) w[i] = reader.ReadDouble();
                    network.Thresholds[layer][n] = reader.ReadDouble();
                }
            return network;
        }
    }
}
