/*
 * Classifies PRPD feature vectors in two stages with a pair of Gaussian SVMs read from one
 * serialized SVMPDClassifierCascadeSettings. A two-class model first compares label 0 against
 * label 1, and label 1 is reported as external disturbance. Only when label 0 wins does the
 * multiclass model score the other mapped classes. Testing builds a fresh classifier from the
 * training settings and hands error counting to ClassifierTools.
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
    public class SVMPDClassifierCascade : IPdClassifier
    {
        internal virtual IFeatureExtracror FeatureExtracror { get; } = new PDFeatureExtracrorSRatioExtra();

        public double[] CalculateVector(TransferMatrix matrix)
        {
            var result = FeatureExtracror.GetFeatures(matrix);
            return result.GetVector(FeatureExtracror);
        }

        public Dictionary<int, ClassMapping> CurrentMappings { get; } = new Dictionary<int, ClassMapping>();
        public virtual int Complexity { get; } = 10000;
        public MultilabelSupportVectorMachine<Gaussian> Svm { get; private set; }
        public MultilabelSupportVectorMachine<Gaussian> Svm2Class { get; private set; }

        public void Init(ClassifierSettings settings)
        {
            // Only the first mapping per class id is kept, and duplicates are ignored.
            CurrentMappings.Clear();
            foreach (var map in settings.ClassNameMappings)
            {
                if (!CurrentMappings.ContainsKey(map.Class))
                {
                    CurrentMappings.Add(map.Class, map);
                }
            }
            // Processor holds both models, packed together by SVMPDClassifierCascadeSettings;
            // neither model is replaced if ProcessorType does not match.
            if (settings.ProcessorType.Contains(
                nameof(MultilabelSupportVectorMachine)))
            {
                var csettings = SVMPDClassifierCascadeSettings.FromByteArray(
                    settings.Processor);
                using (MemoryStream stream = new MemoryStream(csettings.Multiclass))
                {
                    Svm = Serializer.Load<MultilabelSupportVectorMachine<Gaussian>>(stream);
                }
                using (MemoryStream stream = new MemoryStream(csettings.TwoClass))
                {
                    Svm2Class = Serializer.Load<MultilabelSupportVectorMachine<Gaussian>>(stream);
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

        public ClassificationResult GetClass(double[] inputVector)
        {
            // Both models must be loaded, or the result is null.
            if (Svm == null || Svm2Class == null)
            {
                return null;
            }
            ClassificationResult result = new ClassificationResult();
            double op1 = Svm2Class.Probability(inputVector, 0);
            double op2 = Svm2Class.Probability(inputVector, 1);
            // For example, op1 0.7 and op2 0.3 take the multiclass branch, and a tie goes to the
            // disturbance branch. The disturbance mapping is excluded here, so at least one other
            // mapping must exist or max is null.
            if (op1 > op2)
            {
                foreach (var m in CurrentMappings.Where(
                    m => m.Value.Name != "6 - external disturbance"))
                {
                    double prob = Svm.Probability(inputVector, m.Key);
                    result.AllClasses.Add(new ClassificationResult
                    {
                        Mapping = GetTag(m.Key),
                        Value = prob
                    });
                }
            }
            else
            {
                // The only candidate is the mapping named external disturbance, scored with op2;
                // its Mapping is null if no mapping has that name.
                result.AllClasses.Add(new ClassificationResult
                {
                    Mapping = CurrentMappings.FirstOrDefault(
                        m => m.Value.Name == "6 - external disturbance").Value,
                    Value = op2
                });
            }
            // Picks the candidate with the largest absolute probability.
            var max = result.AllClasses.OrderByDescending(
                      r => Math.Abs(r.Value)).FirstOrDefault();
            result.Mapping = max.Mapping;
            result.Value = max.Value;
            return result;
        }

        /// <summary>
        /// Builds the same one-hot rows as the builder in SVMPDClassifier.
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

        private MultilabelSupportVectorMachine<Gaussian> TrainingOne(
            IEnumerable<ClassInfo> result, Dictionary<string, int>
            mappings, string special)
        {
            return null;
        }

        public TestingResult Testing(TrainingResult trainingresult,
            IEnumerable<ClassInfo> classInfo)
        {
            // A separate instance is initialised from the trained settings, so the models loaded
            // in this object are not used.
            SVMPDClassifierCascade classifier = new
            SVMPDClassifierCascade();
            classifier.Init(trainingresult.Settings);
            return ClassifierTools.CalculateTestErrors(classifier, trainingresult, classInfo, "6 - external disturbance");
        }
    }
}
