/*
 * Classifies PRPD matrices with a multilabel Gaussian SVM loaded from settings. Init fills the
 * class-id-to-mapping table and deserializes the model. PrpdClass extracts a feature vector with
 * the configured extractor and hands it to GetClass, which scores every mapped class and picks the
 * strongest. The shown subclasses swap in another extractor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Accord.IO;
using Accord.MachineLearning.VectorMachines;
using Accord.Statistics.Kernels;
using JalvaRel.PdExpert;

namespace Classification
{
    public class SVMPDClassifier : IPdClassifier
    {
        /// <summary>
        /// This is virtual so that subclasses can supply another extractor; the loaded model has to
        /// match the vectors that extractor produces.
        /// </summary>
        internal virtual IFeatureExtracror FeatureExtracror { get; }
            = new PDFeatureExtracrorSRatioExtra();

        public double[] CalculateVector(TransferMatrix matrix)
        {
            var result = FeatureExtracror.GetFeatures(matrix);
            return result.GetVector(FeatureExtracror);
        }

        public Dictionary<int, ClassMapping> CurrentMappings { get; }
            = new Dictionary<int, ClassMapping>();
        public MultilabelSupportVectorMachine<Gaussian> Svm { get; private set; }
        public bool AutoComplexity { get; set; } = true;
        protected virtual int Complexity { get; } = 10000;

        public void Init(ClassifierSettings settings)
        {
            // Only the first mapping per class id is kept, and later duplicates are ignored.
            CurrentMappings.Clear();
            foreach (var map in settings.ClassNameMappings)
            {
                if (!CurrentMappings.ContainsKey(map.Class))
                {
                    CurrentMappings.Add(map.Class, map);
                }
            }
            // The model is loaded only when ProcessorType contains the text
            // MultilabelSupportVectorMachine; otherwise Svm keeps whatever it held before.
            if (settings.ProcessorType.Contains(nameof(MultilabelSupportVectorMachine)))
            {
                using (MemoryStream stream = new MemoryStream(settings.Processor))
                {
                    Svm = Serializer.Load<MultilabelSupportVectorMachine<Gaussian>>(stream);
                }
            }
        }

        public ClassificationResult PrpdClass(TransferMatrix matrix)
        {
            var f = FeatureExtracror.GetFeatures(matrix);
            if (f == null)
            {
                return null;
            }
            return GetClass(f.GetVector(FeatureExtracror));
        }

        private ClassMapping GetTag(int classId)
        {
            CurrentMappings.TryGetValue(classId, out var tag);
            return tag;
        }

        /// <summary>
        /// Returns null until a model is loaded. Each mapped class gets its probability from the
        /// SVM, and the entry with the largest absolute value becomes the result. A nonzero input
        /// therefore needs at least one mapping, or max is null.
        /// </summary>
        public ClassificationResult GetClass(double[] inputVector)
        {
            if (Svm == null)
            {
                return null;
            }
            ClassificationResult result = new ClassificationResult();
            foreach (var m in CurrentMappings)
            {
                double prob = Svm.Probability(inputVector, m.Key);
                result.AllClasses.Add(new ClassificationResult
                {
                    Mapping = GetTag(m.Key),
                    Value = prob
                });
            }

            var max = result.AllClasses.OrderByDescending(
                      r => Math.Abs(r.Value)).FirstOrDefault();
            // An all-zero or empty vector skips the scores and is reported as the external
            // disturbance class with value 1; Mapping is null if no mapping has that name.
            if (inputVector.All(i => i == 0))
            {
                result.Mapping = CurrentMappings.Select(i => i.Value).FirstOrDefault(m => m.Name == "6 - external disturbance");
                result.Value = 1;
            }
            else
            {
                result.Mapping = max.Mapping;
                result.Value = max.Value;
            }
            return result;
        }

        /// <summary>
        /// Builds one-hot rows: classes {2, 0} with count 3 give [0,0,1] and [1,0,0], so every
        /// class index must be below count.
        /// </summary>
        private static double[][] GetOutput(int[] classes, int count)
        {
            double[][] output = new double[classes.Length][];

            for (int i = 0; i < classes.Length; i++)
            {
                output[i] = new double[count];
                output[i][classes[i]] = 1;
            }
            return output;
        }

        public TrainingResult Training(ClassifierSettings currentSettings,
            IEnumerable<ClassInfo> result, ref bool abort, Action<double> errorInvoker, double eps)
        {
            return null;
        }

        public TestingResult Testing(TrainingResult trainingresult,
            IEnumerable<ClassInfo> classInfo)
        {
            return null;
        }
    }
}
