/*
 * Classifies feature vectors through a chain of Accord.Neuro networks, one per CascadeSettings
 * stage, with each stage nested in the previous stage's Cascade property. When classifying, a
 * stage's winning output must exceed PROBABILITY_THRESHOLD. Depending on its CascadeClassInfo
 * flags, that winner then either ends the search with the matching CurrentMappings entry or hands
 * the same vector to the next stage; the final stage, which has no Cascade, reports every output.
 * Training builds the stage tree from CreateCascadeSettings and trains each stage in turn, on all
 * samples or only on its listed classes. It stores each network in the stage's Net and saves the
 * whole tree as the processor bytes, which Init loads and checks again.
 */
using Accord.Neuro;
using Accord.Neuro.Learning;
using JalvaRel.PdExpert;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.IO;

namespace Classification
{
    public class PDClassifierCascade : IPdClassifier
    {
        /// <summary>
        /// Virtual so a derived class can change the extractor; FeaturesForClass can further
        /// reshape the vector for each stage.
        /// </summary>
        internal virtual IFeatureExtracror FeatureExtracror { get; }  = new PDFeatureExtracror();
        public double[] CalculateVector(TransferMatrix matrix)
        {
            return FeatureExtracror.GetFeatures(matrix).GetVector(FeatureExtracror);
        }

        /// <summary>
        /// Global mappings from the training result, keyed by Class. GetTag translates stage-local
        /// output indices into these entries by name.
        /// </summary>
        public Dictionary<int, ClassMapping> CurrentMappings { get; } = new Dictionary<int, ClassMapping>();

        /// <summary>
        /// Root of the stage tree. Only Init sets it, and only when the processor type matches;
        /// otherwise GetClass has no stages to run.
        /// </summary>
        private CascadeSettings CascadeSettings { get; set; }
        public void Init(ClassifierSettings settings)
        {
            CurrentMappings.Clear();
            foreach (var mapping in settings.ClassNameMappings)
            {
                if (!CurrentMappings.ContainsKey(mapping.Class))
                {
                    CurrentMappings.Add(mapping.Class, mapping);
                }
            }

            // Only processor bytes saved under CascadeSettings' type name are loaded, and Check
            // runs on the loaded tree before any classification.
            if (typeof(CascadeSettings).FullName == settings.ProcessorType)
            {
                this.CascadeSettings = Classification.CascadeSettings.Load(settings.Processor);
                this.CascadeSettings.Check();
            }
        }

        /// <summary>
        /// A stage's top output must be strictly greater than this before any class is assigned;
        /// otherwise the result falls back to class -1. It is a public mutable field, so a caller
        /// can change it per instance.
        /// </summary>
        public double PROBABILITY_THRESHOLD = 0.5;

        private static double GetMax(double[] array)
        {
            double result = 0;
            for (int i = 0; i < array.Length; i++)
            {
                result = result > array[i] ? result : array[i];
            }

            return result;
        }

        public ClassificationResult PrpdClass(TransferMatrix matrix)
        {
            IFeatureExtracrorResult feature = FeatureExtracror.GetFeatures(matrix);
            // Returns null when the extractor finds no features.
            if (feature == null) return null;
            return GetClass(feature.GetVector(FeatureExtracror));
        }

        private ClassMapping GetTag(CascadeSettings settings, int classId)
        {
            // Matches names to translate a stage-local index into the global mapping. If a stage
            // maps name X to 1 and CurrentMappings holds X as 4, classId 1 returns the entry with
            // Class 4. An index whose name is absent from CurrentMappings gives null.
            var q = settings.ClassMappings.Values.Join(CurrentMappings.Values, a => a.Name, b => b.Name, (a, b) => new { a, b })
                .Where(a => a.a.Class == classId).Select(a => a.b).FirstOrDefault();
            return q;
        }

        public ClassificationResult GetClass(double[] inputVector)
        {
            var result = new ClassificationResult();
            // One result object is passed down through every stage, so only the stage that ends
            // the search writes to it.
            GetCascadeClass(this.CascadeSettings, inputVector, result);
            return result;
        }

        /// <summary>
        /// Hook for stage-specific input. The default passes the whole vector unchanged, and
        /// Cascade applies the same hook during training, so training and classification see the
        /// same input.
        /// </summary>
        protected virtual double[] FeaturesForClass(double[] source, CascadeSettings settings)
        {
            return source;
        }

        public void GetCascadeClass(CascadeSettings settings, double[] inputVector, ClassificationResult result)
        {
            double[] answer = settings.Instance.Compute(FeaturesForClass(inputVector, settings));

            int index;
            // The winning index is stage-local and is only meaningful with this stage's mappings.
            double maxValue = MaxTo(answer, out index);
            var mapping = GetTag(settings, index);
            double max = maxValue;
            // At or below the threshold nothing is assigned here, and the fallback at the end
            // marks the result unclassified.
            if (max > PROBABILITY_THRESHOLD)
            {
                if (settings.Cascade != null)
                {
                    ClassMapping cascadeMapping;
                    // The stage's own mapping for the winning index decides whether to descend. If
                    // either this mapping or a cascade class is missing, the result stays unset
                    // and ends in the fallback.
                    settings.ClassMappingsIndex.TryGetValue(index, out cascadeMapping);
                
                    // Only the first entry flagged IsCascadeClass is used.
                    var cascadeInfo = settings.CascadeClasses.FirstOrDefault(c => c.IsCascadeClass);

                    if (cascadeMapping != null && cascadeInfo != null)
                    {
                        var previosMapping = CurrentMappings.Values.FirstOrDefault(c => c.Name == cascadeMapping.Name);
                        // This parses as (winner name == cascade class) == CascadeCondition. With
                        // CascadeCondition false, as for every cascade class in
                        // CreateCascadeSettings, a winner other than the cascade class recurses
                        // into the next stage. The cascade class itself ends the search here.
                        if (cascadeMapping.Name == cascadeInfo.Class == cascadeInfo.CascadeCondition)
                        {
                            // The whole input vector is passed on, and each stage applies
                            // FeaturesForClass itself.
                            GetCascadeClass(settings.Cascade, inputVector, result);
                        }
                        else
                        {
                            // A winner whose name is missing from CurrentMappings leaves the
                            // result unset. A stage that ends the search on this path does not
                            // fill AllClasses.
                            if (previosMapping != null)
                            {
                                result.Mapping = new ClassMapping {Class = previosMapping.Class, Name = previosMapping.Name};
                                result.Value = max;
                            }
                        }
                    }
                

                }
                else
                {
                    // Only a stage without a further Cascade fills AllClasses, so those scores
                    // cover just that last stage's classes.
                    result.Mapping = mapping;
                    result.Value = max;

                    for (int i = 0; i < answer.Length; i++)
                    {
                        result.AllClasses.Add(new ClassificationResult { Mapping = GetTag(settings, i), Value = answer[i] });
                    }
                }
            

                
            }

            // Below-threshold scores and unresolved mappings end as Class -1 with an empty name
            // rather than a null Mapping.
            if (result.Mapping == null)
            {
                result.Mapping = new ClassMapping
                {
                    Class = -1,
                    Name = string.Empty
                };
            }
        }

        private static double[][] GetOutput(int[] classes, int count)
        {
            // One-hot targets: classes {1, 0} with count 2 give {0,1} and {1,0}. In Cascade the
            // ids come from the stage's ClassMappings, so each id must be below that mapping
            // count.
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
            // A strict comparison from double.MinValue keeps the earliest index on ties. An empty
            // array gives index 0.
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

        public TestingResult Testing(TrainingResult trainingresult, IEnumerable<ClassInfo> classInfo)
        {
            // Evaluates a fresh instance loaded from the stored settings rather than this object.
            var pd = new PDClassifierCascade();
            pd.Init(trainingresult.Settings);
            var testingResult = ClassifierTools.CalculateTestErrors(pd, trainingresult, classInfo, "6 - external disturbance");
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Cascade level settings:");
            // The description is built from a new CreateCascadeSettings tree, not from the tree
            // stored in trainingresult.
            this.CreateCascadeSettings().GetDescription(sb, 1);

            testingResult.Description = sb.ToString();

            return testingResult;
        }

        public TrainingResult Training(ClassifierSettings currentSettings, IEnumerable<ClassInfo> result, ref bool abort, Action<double> errorInvoker, double eps)
        {
            TrainingResult trainingResult = new TrainingResult();

            Dictionary<string, int> classMapping = new Dictionary<string, int>();
            int k = 0;
            // Global ids follow the first appearance of each class name. They go into
            // ClassNameMappings, which Init turns into CurrentMappings.
            foreach (var item in result.Select(r => r.ClassName).Distinct())
            {
                classMapping.Add(item, k);
                k++;
            }

            trainingResult.Settings.ClassNameMappings.AddRange(classMapping.Select(m => new ClassMapping { Class = m.Value, Name = m.Key }));


            // A fresh default tree is created for each training run, and Cascade prunes and fills
            // it in place.
            CascadeSettings cascadeSettings = CreateCascadeSettings();
            // This counts all samples; a filtering stage replaces the count with its own.
            int count = result.Count();
            Cascade(cascadeSettings, result, ref abort, errorInvoker, eps, classMapping, count);

            // The whole tree, including each stage's Net, is serialized. ProcessorType records
            // CascadeSettings' type name so that Init accepts it.
            trainingResult.Settings.Processor = cascadeSettings.Save();
            trainingResult.Settings.ProcessorType = cascadeSettings.GetType().FullName;

            return trainingResult;
        }

        public void Cascade(CascadeSettings settings, IEnumerable<ClassInfo> allClassInfo, ref bool abort, Action<double> errorInvoker, double eps, Dictionary<string, int> mappings, int samplesCount)
        {
            IEnumerable<ClassInfo> classInfos = allClassInfo;
            // A stage with AllSampleTraining off and more than one listed class trains only on
            // samples whose class it lists. Its sample count then replaces samplesCount.
            if (!settings.AllSampleTraining && settings.CascadeClasses.Count > 1)
            {
                // The join yields one entry per matching pair, so a class listed twice in
                // CascadeClasses would make its samples appear twice.
                var ci = allClassInfo.Join(settings.CascadeClasses, a => a.ClassName, b => b.Class, (a, b) => a).ToArray();
                string[] removedClasses =
                    ci.Select(i => i.ClassName).Distinct().ToArray();
                // Listed classes with no samples are removed from the stage in place, which also
                // changes the tree that Training later saves.
                foreach (var d in settings.CascadeClasses.ToArray())
                {
                    if (!removedClasses.Contains(d.Class))
                    {
                        settings.CascadeClasses.Remove(d);
                    }
                }
                samplesCount = ci.Length;
                classInfos = ci;
               
            }
            double[][] inputs = new double[samplesCount][];
            int[] outputs = new int[samplesCount];
            int sampleIndex = 0;


            // If the stage maps #NOCLASS, that entry takes the samples whose class the stage does
            // not map. Without such an entry, def is null and any such sample throws at the
            // assignment below.
            var def = settings.ClassMappings.Values.FirstOrDefault(v => v.Name == "#NOCLASS");
            foreach (var item in classInfos)
            {
                ClassMapping classMapping;
                settings.ClassMappings.TryGetValue(item.ClassName, out classMapping);
                inputs[sampleIndex] = FeaturesForClass(item.Features, settings);
                if (classMapping != null)
                {
                    outputs[sampleIndex] = classMapping.Class;
                }
                else
                {
                    outputs[sampleIndex] = def.Class;
                }

                sampleIndex++;
            }

            // The first sample fixes the input width, and zero samples fail here.
            int vectorLength = inputs[0].Length;

            // The output width is the stage's mapping count, not the number of classes present, so
            // unused outputs always get targets of zero.
            int classnumber = settings.ClassMappings.Count;


            double[][] outputs2 = GetOutput(outputs, classnumber);

            var function = new BipolarSigmoidFunction();
            var network = GetNetwork(vectorLength, classnumber, function, settings);
            new NguyenWidrow(network).Randomize();

            var teacher = new ParallelResilientBackpropagationLearning(network);

            double error = 100;


            // Here the scaled error (per sample, times 100) is both compared with eps and
            // reported. abort is read after each epoch.
            while (error > eps)
            {
                error = teacher.RunEpoch(inputs, outputs2);
                error = (error / inputs.Length) * 100;

                if (errorInvoker != null)
                {
                    errorInvoker(error);
                }
                if (abort) break;
            }

            // Each stage keeps its trained network as bytes in Net, which are saved with the tree.
            using (var ms = new MemoryStream())
            {
                network.Save(ms);
                settings.Net = ms.ToArray();
            }

            if (settings.Cascade != null)
            {
                // abort is cleared before descending. A set abort therefore only cuts the current
                // stage's epoch loop, and the deeper stages still train.
                abort = false;
                // Deeper stages receive the full sample set and filter it themselves, together
                // with this stage's possibly reduced count.
                Cascade(settings.Cascade, allClassInfo, ref abort, errorInvoker, eps, mappings, samplesCount);
            }


        }

        protected virtual ActivationNetwork GetNetwork(int vlen, int classcount, BipolarSigmoidFunction function, CascadeSettings settings)
        {
            // Two hidden layers follow the input width: vlen 20 with 6 classes gives 40, 20 and 6.
            // settings is unused here but is available to overrides.
            return new ActivationNetwork(function, vlen, new int[] { vlen * 2, vlen, classcount });
        }

        /// <summary>
        /// Default five-stage tree, with each stage nested in the previous Cascade. The first stage
        /// uses all samples and splits off external disturbance. The next three stages split off
        /// floating potential, corona and particle discharge in turn from the remaining listed
        /// classes. The last stage, which has no further stage, separates internal from repetitive
        /// discharge.
        /// </summary>
        public virtual CascadeSettings CreateCascadeSettings()
        {
            return new CascadeSettings
            {
                CascadeClasses = new List<CascadeClassInfo>
                {
                    new CascadeClassInfo
                    {
                        Class = "6 - external disturbance",
                        IsCascadeClass = true,
                        CascadeCondition = false
                    }
                },
                AllSampleTraining = true,
                Cascade = new CascadeSettings
                {
                    AllSampleTraining = false,
                    CascadeClasses = new List<CascadeClassInfo>
                    {
                        new CascadeClassInfo
                        {
                            Class = "2 - floating potential",
                            IsCascadeClass = true,
                            CascadeCondition = false
                        },
                        new CascadeClassInfo
                        {
                            Class = "4 - internal discharge"
                        },
                        new CascadeClassInfo
                        {
                            Class = "5 - particle discharge"
                        },
                        new CascadeClassInfo
                        {
                            Class = "1 - corona"
                        },
                        new CascadeClassInfo
                        {
                            Class = "7 - repetitive discharge"
                        },

                    },
                    Cascade = new CascadeSettings
                    {
                        AllSampleTraining = false,
                        CascadeClasses = new List<CascadeClassInfo>
                        {
                            new CascadeClassInfo
                            {
                                Class = "1 - corona",
                                IsCascadeClass = true,
                                CascadeCondition = false
                            },
                            new CascadeClassInfo
                            {
                                Class = "4 - internal discharge"
                            },
                            new CascadeClassInfo
                            {
                                Class = "5 - particle discharge"
                            },
                            new CascadeClassInfo
                            {
                                Class = "7 - repetitive discharge"
                            },


                        },
                        Cascade = new CascadeSettings
                        {
                            AllSampleTraining = false,
                            CascadeClasses = new List<CascadeClassInfo>
                            {
                                new CascadeClassInfo
                                {
                                    Class = "5 - particle discharge",
                                    IsCascadeClass = true,
                                    CascadeCondition = false
                                },
                                new CascadeClassInfo
                                {
                                    Class = "4 - internal discharge"
                                },
                                new CascadeClassInfo
                                {
                                    Class = "7 - repetitive discharge"
                                },



                            },
                            Cascade = new CascadeSettings
                            {
                                AllSampleTraining = false,
                                CascadeClasses = new List<CascadeClassInfo>
                                {
                                    new CascadeClassInfo
                                    {
                                        Class = "4 - internal discharge"
                                    },
                                    new CascadeClassInfo
                                    {
                                        Class = "7 - repetitive discharge"
                                    },



                                }
                            }
                        }
                    }
                }
            };
        }
    }


    /// <summary>
    /// One class entry of a stage. IsCascadeClass marks the entry that GetCascadeClass compares the
    /// winner against, and CascadeCondition is the value that comparison must equal for the search
    /// to descend.
    /// </summary>
    public class CascadeClassInfo
    {
        public string Class { get; set; }

        public bool CascadeCondition { get; set; }
        public bool IsCascadeClass { get; set; }

        public override string ToString()
        {
            if (IsCascadeClass)
            {
                // Marks the cascade class when the entry is shown as text.
                return Class + " (next stage)";
            }
            return Class;
        }
    }
}
