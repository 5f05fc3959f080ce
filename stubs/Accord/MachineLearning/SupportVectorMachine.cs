// Stands in for Accord.MachineLearning.VectorMachines.SupportVectorMachine<TKernel>: a binary kernel
// machine, score = sum of weight * K(support vector, x) + threshold, with Platt-calibrated probability.
using System;
using System.IO;
using Accord.IO;
using Accord.Statistics.Kernels;

namespace Accord.MachineLearning.VectorMachines
{
    public class SupportVectorMachine<TKernel> : IStandInModel where TKernel : IKernel
    {
        internal SupportVectorMachine() { }

        public SupportVectorMachine(TKernel kernel, double[][] supportVectors, double[] weights, double threshold)
        {
            Kernel = kernel;
            SupportVectors = supportVectors;
            Weights = weights;
            Threshold = threshold;
        }

        public TKernel Kernel { get; private set; }
        public double[][] SupportVectors { get; private set; }
        public double[] Weights { get; private set; }
        public double Threshold { get; private set; }
        /// <summary>Platt's sigmoid: P(+1 | score) = 1 / (1 + exp(A score + B)).</summary>
        public double A { get; internal set; }
        public double B { get; internal set; }

        public double Score(double[] input)
        {
            double sum = Threshold;
            for (int i = 0; i < SupportVectors.Length; i++) sum += Weights[i] * Kernel.Function(SupportVectors[i], input);
            return sum;
        }

        public double Probability(double[] input)
        {
            double z = A * Score(input) + B;
            return z >= 0 ? Math.Exp(-z) / (1 + Math.Exp(-z)) : 1 / (1 + Math.Exp(z));
        }

        void IStandInModel.Write(BinaryWriter writer)
        {
            writer.Write(Kernel.GetType().AssemblyQualifiedName);
            ((IStandInModel)Kernel).Write(writer);
            writer.Write(Threshold);
            writer.Write(A);
            writer.Write(B);
            writer.Write(SupportVectors.Length);
            for (int i = 0; i < SupportVectors.Length; i++)
            {
                writer.Write(Weights[i]);
                writer.Write(SupportVectors[i].Length);
                foreach (var v in SupportVectors[i]) writer.Write(v);
            }
        }

        void IStandInModel.Read(BinaryReader reader)
        {
            var kernel = (IStandInModel)Activator.CreateInstance(Type.GetType(reader.ReadString(), true));
            kernel.Read(reader);
            Kernel = (TKernel)kernel;
            Threshold = reader.ReadDouble();
            A = reader.ReadDouble();
            B = reader.ReadDouble();
            int count = reader.ReadInt32();
            SupportVectors = new double[count][];
            Weights = new double[count];
            for (int i = 0; i < count; i++)
            {
                Weights[i] = reader.ReadDouble();
                SupportVectors[i] = new double[reader.ReadInt32()];
                for (int k = 0; k < SupportVectors[i].Length; k++) SupportVectors[i][k] = reader.ReadDouble();
            }
        }
    }
}
