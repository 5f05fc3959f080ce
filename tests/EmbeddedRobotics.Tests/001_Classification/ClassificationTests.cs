using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Accord.IO;
using Accord.MachineLearning.VectorMachines;
using Accord.MachineLearning.VectorMachines.Learning;
using Accord.Statistics.Kernels;
using Classification;
using JalvaRel.Data;
using JalvaRel.PdExpert;
using Xunit;

namespace EmbeddedRobotics.Tests.Classification
{
    public class ClassificationTests
    {
        private static readonly string[] Classes =
        {
            "6 - external disturbance", "2 - floating potential", "4 - internal discharge",
            "5 - particle discharge", "1 - corona", "7 - repetitive discharge"
        };

        /// <summary>
        /// A UHF device matrix of class k: noise over the whole period for class 0, otherwise
        /// two clouds half a period apart, of a phase, width and height of the class's own, over
        /// a noise floor.
        /// </summary>
        private static DevicePdMatrix Pattern(MatrixCollection owner, int k, int seed)
        {
            var rnd = new Random(seed);
            var m = new DevicePdMatrix(owner)
            {
                Channel = 0, IsEnabled = true, Mx = 128, My = 64, MinAmp = -80, MaxAmp = -20,
                MeasurementLenght = 1, Freq = 50, IsHf = false, Amplitude = -30
            };
            if (k == 0)
            {
                for (var x = 0; x < 128; x++)
                    for (var y = 5; y < 15; y++)
                        m.Items.Add(new DevicePdMatrixItem { X = x, Y = y, Count = 1 + rnd.Next(3) });
                return m;
            }
            var centre = 10 * k + rnd.Next(-2, 3);
            foreach (var c in new[] { centre, centre + 64 })
                for (var x = c - 3 * k; x <= c + 3 * k; x++)
                    for (var y = 10; y < 10 + 8 * k; y++)
                        m.Items.Add(new DevicePdMatrixItem { X = (x + 128) % 128, Y = y, Count = 20 + rnd.Next(10) });
            for (var x = 0; x < 128; x++)
                m.Items.Add(new DevicePdMatrixItem { X = x, Y = 2 + rnd.Next(4), Count = 1 + rnd.Next(2) });
            return m;
        }

        private static TransferMatrix Tm(int k, int seed) => TransferMatrix.Convert(Pattern(null, k, seed), 256, 128, false);

        private static List<ClassInfo> Samples(IClassifier classifier, int classes, int first, int count) =>
            Enumerable.Range(0, classes).SelectMany(k => Enumerable.Range(first, count)
                .Select(s => new ClassInfo { ClassName = Classes[k], Features = classifier.CalculateVector(Tm(k, s)) })).ToList();

        [Fact]
        public void NeuralNetworkAndCascadeTrainSaveLoadAndClassify()
        {
            // The network stops at a summed error of 0.5, each cascade stage at 4 percent a sample.
            foreach (var (trainer, loaded, eps) in new (IPdClassifier, IPdClassifier, double)[]
            {
                (new PDClassifier(), new PDClassifier(), 0.5),
                (new PDClassifierCascade(), new PDClassifierCascade(), 4)
            })
            {
                var classes = Classes.Length;
                var abort = false;
                var training = trainer.Training(null, Samples(trainer, classes, 0, 2), ref abort, null, eps);

                loaded.Init(training.Settings);
                for (var k = 0; k < classes; k++)
                    Assert.Equal(Classes[k], loaded.PrpdClass(Tm(k, 100 + k)).Mapping.Name);

                var testing = trainer.Testing(training, Samples(trainer, classes, 50, 2));
                Assert.Equal(2 * classes, testing.DatasetCount);
                Assert.Equal(100, testing.PositiveRecognitionPercent);
            }
        }

        [Fact]
        public void SvmLoadsTheSavedMachineAndClassifies()
        {
            var svm = new SVMPDClassifier();
            var samples = Samples(svm, 3, 0, 4);
            var machine = new MultilabelSupportVectorLearning<Gaussian> { Kernel = new Gaussian(1), Complexity = 100 }
                .Learn(samples.Select(s => s.Features).ToArray(), samples.Select(s => Array.IndexOf(Classes, s.ClassName)).ToArray());
            var settings = new ClassifierSettings { ProcessorType = machine.GetType().FullName };
            settings.ClassNameMappings.AddRange(Enumerable.Range(0, 3).Select(k => new ClassMapping { Class = k, Name = Classes[k] }));
            using (var ms = new MemoryStream())
            {
                machine.Save(ms);
                settings.Processor = ms.ToArray();
            }

            svm.Init(settings);

            for (var k = 0; k < 3; k++)
                Assert.Equal(Classes[k], svm.PrpdClass(Tm(k, 200 + k)).Mapping.Name);
        }

        [Fact]
        public void PluginInitLoadsClassifierTypeAndAnalizeReportsMappedClass()
        {
            var trainer = new PDClassifier();
            var abort = false;
            var training = trainer.Training(null, Samples(trainer, 3, 0, 4), ref abort, null, 0.5);
            training.Settings.ClassifierType = typeof(PDClassifier).FullName;
            var settings = new PdExpertSettings
            {
                ClassifierSettings = training.Settings,
                ClassifierMappings = Classes.Take(3).Select((c, i) => new PatternTypeMapping { Id = 10 + i, Class = c, Name = "type " + i, Level = 1 }).ToList()
            };
            var plugin = new DefaultClassifierPlugin();

            plugin.Init(settings, true);
            Assert.True(plugin.IsInitialized);

            var device = new PdChannelCollection<IComplexPulse>();
            device.Add(0, new PdChannel<IComplexPulse>(0, device) { IsEnabled = true });
            device.Matrix.Add(Pattern(device.Matrix, 2, 300));
            var result = plugin.Analize(device, settings, ProcessingMode.MatrixSum, null, false);

            var defect = Assert.Single(Assert.Single(result.All).DefectDescription.SelectMany(d => d.Items));
            Assert.Equal(12, defect.Defect.Id);
            Assert.Equal("type 2", defect.Defect.Name);
        }

        [Fact]
        public void ContextListsPatternFilesOfTheFolder()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(dir, "sub"));
                foreach (var f in new[] { "a.ms", "sub/b.msrt", "sub/c.dat", "d.txt" })
                    File.WriteAllText(Path.Combine(dir, f), "");
                var context = new ClassInfoProviderContext(new PDClassifier(), ClassInfoProviderOption.AllData) { Path = dir };

                Assert.Equal(new[] { "a.ms", "b.msrt", "c.dat" }, context.GetPossibleFiles().Select(Path.GetFileName));

                context.IncludePdu = false;
                Assert.Equal(new[] { "a.ms", "c.dat" }, context.GetPossibleFiles().Select(Path.GetFileName));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LicenceCheckRefusesKeys()
        {
            var check = typeof(PDClassifier).Assembly.GetType("Classification.ProductCheck").GetMethod("Check");
            var signature = new byte[132];
            new Random(1).NextBytes(signature);

            Assert.False((bool)check.Invoke(null, new object[] { "" }));
            Assert.False((bool)check.Invoke(null, new object[] { "not base64" }));
            Assert.False((bool)check.Invoke(null, new object[] { Convert.ToBase64String(signature) }));
        }
    }
}
