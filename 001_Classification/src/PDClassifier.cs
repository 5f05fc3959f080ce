/*
 * Classifies feature vectors with one Accord.Neuro activation network and trains that network from
 * labelled samples. Training numbers class names in first-seen order, builds one-hot targets and
 * runs resilient backpropagation epochs until the error reaches eps or abort is set. It returns
 * the serialized network with its type name and the name-to-index mappings. Init reverses this by
 * rebuilding CurrentMappings and reloading the network. After that, PrpdClass or GetClass turn a
 * matrix or a vector into the best-scoring mapping plus a score for every output, and Testing
 * evaluates a fresh instance initialised from a training result.
 */
using Accord.Neuro;
using Accord.Neuro.Learning;
using JalvaRel.PdExpert;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Classification
{
    public class PDClassifier : IPdClassifier
    {
        /// <summary>
        /// Virtual so a derived classifier can supply a different extractor. The vectors it
        /// produces must have the length the loaded network was trained on.
        /// </summary>
        internal virtual IFeatureExtracror FeatureExtracror { get; } = new PDFeatureExtracrorUnsorted();

        


        /// <summary>
        /// Keyed by the network's output index and filled by Init.
        /// </summary>
        public Dictionary<int, ClassMapping> CurrentMappings { get; } = new Dictionary<int, ClassMapping>();

        /// <summary>
        /// Unlike PrpdClass, the extractor result is used without a null check.
        /// </summary>
        public double[] CalculateVector(TransferMatrix matrix)
        {
            return FeatureExtracror.GetFeatures(matrix).GetVector(FeatureExtracror);
        }

        public Network Network { get; private set; }

        public void Init(ClassifierSettings settings)
        {
            // Mappings are replaced, not merged; when two mappings share a Class id, the first one
            // wins.
            CurrentMappings.Clear();
            foreach (var mapping in settings.ClassNameMappings)
            {
                if (!CurrentMappings.ContainsKey(mapping.Class))
                {
                    CurrentMappings.Add(mapping.Class, mapping);
                }
            }

            // Only a processor saved under ActivationNetwork's type name is loaded. Any other type
            // leaves Network as it was, which is null on a new instance, and GetClass then has no
            // network to compute with.
            if (typeof(ActivationNetwork).FullName == settings.ProcessorType)
            {
                using (var ms = new MemoryStream(settings.Processor))
                {
                    Network = Accord.Neuro.Network.Load(ms);
                }
            }  
        }

        private static double[] GetAverageAnswer(ConcurrentBag<double[]> data)
        {
            double[] res = null;
            int count = data.Count;
            foreach (var item in data)
            {
                if (res == null)
                {
                    res = item;
                }
                else
                {
                    for (int i = 0; i < item.Length; i++)
                    {
                        res[i] += item[i];
                    }
                }
            }

            for (int i = 0; i < res.Length; i++)
            {
                res[i] /= count;
            }

            return res;
        }

        public ClassificationResult PrpdClass(TransferMatrix matrix)
        {
            IFeatureExtracrorResult feature = FeatureExtracror.GetFeatures(matrix);
            // Returns null when the extractor finds no features for the matrix.
            if (feature == null) return null;
            return GetClass(feature.GetVector(FeatureExtracror));
        }

        private ClassMapping GetTag(int classId)
        {
            ClassMapping result;
            CurrentMappings.TryGetValue(classId, out result);
            return result;
        }

        public ClassificationResult GetClass(double[] inputVector)
        {
            var res = new ClassificationResult();

            // Every output score is a candidate. For example, answers {0.1, 0.8, 0.8} give index
            // 1, because MaxTo keeps the first maximum.
            double[] answer = Network.Compute(inputVector);
            int index;
            double max = MaxTo(answer, out index);

            // GetTag yields null for an index with no mapping, so Mapping can be null both here
            // and in AllClasses.
            res.Mapping = GetTag(index);
            res.Value = max;

            for (int i = 0; i < answer.Length; i++)
            {
                res.AllClasses.Add(new ClassificationResult { Mapping = GetTag(i), Value = answer[i] });
            }

            return res;
        }

        private static double[][] GetOutput(int[] classes, int count)
        {
            // Builds one-hot target rows: classes {2, 0} with count 3 give {0,0,1} and {1,0,0}.
            // Each class id must be below count.
            double[][] res = new double[classes.Length][];
            for (int i = 0; i < classes.Length; i++)
            {
                res[i] = new double[count];
                res[i][classes[i]] = 1;

            }

            return res;
        }

        private static double MaxTo(double[] data, out int index)
        {
            index = 0;
            // Starting at double.MinValue with a strict comparison keeps the earliest index on
            // ties. An empty array returns index 0 and double.MinValue.
            double maxValue = double.MinValue;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] > maxValue)
                {
                    maxValue = data[i];
                    index = i;
                }
            }

            return maxValue;
        }

        public TrainingResult Training(ClassifierSettings currentSettings, IEnumerable<ClassInfo> result, ref bool abort, Action<double> errorInvoker, double eps)
        {
            TrainingResult trainingResult = new TrainingResult();

            // result is enumerated several times (Count, Distinct, GroupBy), so it must yield the
            // same items each time. An empty sequence fails at inputs[0] below.
            int sampleCount = result.Count();
            double[][] inputs = new double[sampleCount][];
            int[] outputs = new int[sampleCount];
            int sampleIndex = 0;

            Dictionary<string, int> classMapping = new Dictionary<string, int>();
            int k = 0;
            // Ids follow first appearance: names A, B, A, C give A=0, B=1, C=2. The ids are
            // therefore contiguous from zero, and their count equals classnumber below.
            foreach (var item in result.Select(r => r.ClassName).Distinct())
            {
                classMapping.Add(item, k);
                k++;
            }

            trainingResult.Settings.ClassNameMappings.AddRange(classMapping.Select(m => new ClassMapping { Class = m.Value, Name = m.Key }));

            // Grouping by name lays the samples out class by class. Each input row is the sample's
            // own Features array, not a copy.
            foreach (var t in result.GroupBy(r => r.ClassName))
            {
                int i = 0;
                foreach (var measure in t)
                {
                    int index;
                    classMapping.TryGetValue(measure.ClassName, out index);


                    inputs[sampleIndex] = measure.Features;
                    outputs[sampleIndex] = index;
                    sampleIndex++;
                    i++;
                }
            }

            // The first sample fixes the network's input width, and every other Features array is
            // fed at that width.
            int vectorLength = inputs[0].Length;

            int classnumber = outputs.Distinct().Count();


            double[][] outputs2 = GetOutput(outputs, classnumber);

            var function = GetActivationFunction();
            var network = GetNetwork(vectorLength, classnumber, function);
            new NguyenWidrow(network).Randomize();

            var teacher = new ParallelResilientBackpropagationLearning(network);

            // Starting at 100 runs at least one epoch whenever eps is below 100.
            double error = 100;


            // The stop test uses the raw epoch error, while the callback receives it divided by
            // the sample count and scaled by 100. Because abort is a ref, a change the caller
            // makes to its variable is seen after the current epoch.
            while (error > eps)
            {
                error = teacher.RunEpoch(inputs, outputs2);

                if (errorInvoker != null)
                {
                    errorInvoker(error / inputs.Length * 100);
                }
                if (abort) break;
            }


            int erCounter = 0;
            for (int i = 0; i < inputs.Length; i++)
            {
                var answer = network.Compute(inputs[i]);
                int output = outputs[i];
                int index;
                MaxTo(answer, out index);
                if (index != output)
                {
                    erCounter++;
                }
            }

            // The saved bytes and the runtime type name are what Init later checks and loads.
            using (var ms = new MemoryStream())
            {
                network.Save(ms);
                trainingResult.Settings.Processor = ms.ToArray();
                trainingResult.Settings.ProcessorType = network.GetType().FullName;
               
            }

            return trainingResult;
        }

        protected virtual IActivationFunction GetActivationFunction()
        {
            return new BipolarSigmoidFunction();
        }

        protected virtual ActivationNetwork GetNetwork(int vlen, int classcount, IActivationFunction function)
        {
            // Layer sizes follow the input width: vlen 20 with 7 classes gives hidden layers 30,
            // 32, 16, 16 and 16, and an output layer of 7.
            return new ActivationNetwork(function, vlen, new int[] { vlen + 10, 32, 16,16,16, classcount });
        }

        public TestingResult Testing(TrainingResult trainingresult, IEnumerable<ClassInfo> classInfo)
        {
            // A new instance is initialised from the serialized settings, so the test measures the
            // stored network rather than this object's state.
            var pd = new PDClassifier();
            pd.Init(trainingresult.Settings);

            return ClassifierTools.CalculateTestErrors(pd, trainingresult, classInfo, "6 - external disturbance");
        }
    }
}
