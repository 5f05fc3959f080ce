// Stands in for Accord.Statistics.Kernels: IKernel and the Gaussian (RBF) kernel.
using System;
using System.IO;

namespace Accord.Statistics.Kernels
{
    public interface IKernel
    {
        double Function(double[] x, double[] y);
    }

    /// <summary>exp(-|x - y|^2 / (2 sigma^2)).</summary>
    public class Gaussian : IKernel, Accord.IO.IStandInModel
    {
        public Gaussian() : this(1) { }

        public Gaussian(double sigma) { Sigma = sigma; }

        public double Sigma { get; set; }

        public double Function(double[] x, double[] y)
        {
            double d = 0;
            for (int i = 0; i < x.Length; i++) d += (x[i] - y[i]) * (x[i] - y[i]);
            return Math.Exp(-d / (2 * Sigma * Sigma));
        }

        void Accord.IO.IStandInModel.Write(BinaryWriter writer) => writer.Write(Sigma);
        void Accord.IO.IStandInModel.Read(BinaryReader reader) => Sigma = reader.ReadDouble();
    }
}
