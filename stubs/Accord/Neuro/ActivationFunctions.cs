// Stands in for Accord.Neuro's IActivationFunction, SigmoidFunction and BipolarSigmoidFunction.
using System;

namespace Accord.Neuro
{
    public interface IActivationFunction
    {
        double Function(double x);
        /// <summary>Derivative given the function's output y.</summary>
        double Derivative2(double y);
    }

    /// <summary>1 / (1 + e^(-alpha x)), output in (0, 1).</summary>
    public class SigmoidFunction : IActivationFunction
    {
        public SigmoidFunction(double alpha = 2) { Alpha = alpha; }
        public double Alpha { get; set; }
        public double Function(double x) => 1 / (1 + Math.Exp(-Alpha * x));
        public double Derivative2(double y) => Alpha * y * (1 - y);
    }

    /// <summary>2 / (1 + e^(-alpha x)) - 1, output in (-1, 1).</summary>
    public class BipolarSigmoidFunction : IActivationFunction
    {
        public BipolarSigmoidFunction(double alpha = 2) { Alpha = alpha; }
        public double Alpha { get; set; }
        public double Function(double x) => 2 / (1 + Math.Exp(-Alpha * x)) - 1;
        public double Derivative2(double y) => Alpha * (1 - y * y) / 2;
    }
}
