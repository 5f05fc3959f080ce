// Stands in for Accord.MachineLearning.VectorMachines.MultilabelSupportVectorMachine<TKernel> (and the
// non-generic one): one calibrated binary machine per class (one against the rest).
using System.IO;
using Accord.IO;
using Accord.Statistics.Kernels;

namespace Accord.MachineLearning.VectorMachines
{
    public class MultilabelSupportVectorMachine<TKernel> : IStandInModel where TKernel : IKernel
    {
        internal MultilabelSupportVectorMachine() { }

        public MultilabelSupportVectorMachine(SupportVectorMachine<TKernel>[] models)
        {
            Models = models;
        }

        public SupportVectorMachine<TKernel>[] Models { get; private set; }

        public int NumberOfClasses => Models.Length;

        /// <summary>Probability that the input belongs to the class.</summary>
        public double Probability(double[] input, int classIndex) => Models[classIndex].Probability(input);

        void IStandInModel.Write(BinaryWriter writer)
        {
            writer.Write(Models.Length);
            foreach (IStandInModel model in Models) model.Write(writer);
        }

        void IStandInModel.Read(BinaryReader reader)
        {
            Models = new SupportVectorMachine<TKernel>[reader.ReadInt32()];
            for (int i = 0; i < Models.Length; i++)
            {
                Models[i] = new SupportVectorMachine<TKernel>();
                ((IStandInModel)Models[i]).Read(reader);
            }
        }
    }

    public class MultilabelSupportVectorMachine : MultilabelSupportVectorMachine<IKernel>
    {
        internal MultilabelSupportVectorMachine() { }

        public MultilabelSupportVectorMachine(SupportVectorMachine<IKernel>[] models) : base(models) { }
    }
}
