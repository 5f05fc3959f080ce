using System;
using System.Collections.ObjectModel;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.PdExpert;
using Xunit;

namespace EmbeddedRobotics.Tests.PdExpert
{
    public class PdExpertTests
    {
        /// <summary>
        /// A UHF device matrix (dBm rows) with a discharge cloud at 45 and 225 degrees.
        /// </summary>
        internal static DevicePdMatrix AddMatrix(PdChannelCollection<IComplexPulse> device, int channel, int shift = 0)
        {
            var m = new DevicePdMatrix(device.Matrix)
            {
                Channel = channel, IsEnabled = true, Mx = 128, My = 64, MinAmp = -80, MaxAmp = -20,
                MeasurementLenght = 1, Freq = 50, IsHf = false, RatedVoltage = 110
            };
            foreach (var centre in new[] { 16 + shift, 80 + shift })
                for (var x = centre - 6; x <= centre + 6; x++)
                    for (var y = 20; y < 44; y++)
                        m.Items.Add(new DevicePdMatrixItem { X = x, Y = y, Count = 40 - Math.Abs(x - centre) * 3 - Math.Abs(y - 32) });
            device.Matrix.Add(m);
            return m;
        }

        internal static PdChannelCollection<IComplexPulse> Device(params int[] channels)
        {
            var device = new PdChannelCollection<IComplexPulse> { Period = 20 };
            foreach (var n in channels)
            {
                device.Add(n, new PdChannel<IComplexPulse>(n, device) { IsEnabled = true, IsHF = false, ScaleBase = -80, ScaleFactor = 1 });
                AddMatrix(device, n);
            }
            return device;
        }

        private static VariableVariant Const(double v) => new VariableVariant { Value = v };

        private static Rule CountOver(double minCount) =>
            new Rule { Left = new VariableVariant { Parameter = ParameterType.Count, Zone = 0 }, Threshold = Const(minCount) };

        private static PdExpertSettings Settings(double minCount, params RuleGroup[] more)
        {
            var groups = new ObservableCollection<RuleGroup> { new RuleGroup { Rules = { CountOver(minCount) } } };
            foreach (var g in more)
                groups.Add(g);
            return new PdExpertSettings
            {
                Defects =
                {
                    new PdDefect
                    {
                        Id = 1, Name = "cavity", Severity = PdDefectSeverity.Dangerous, Use50HzCheck = false, Use100HzCheck = false,
                        DefectPower = new DefectPower { V0 = Const(70) },
                        DefectReliability = new DefectPower { V0 = Const(150) },
                        RuleGroups = groups
                    }
                }
            };
        }

        private static bool IsCavity(PdExpertSettings settings) =>
            new global::JalvaRel.PdExpert.PdExpert { Mode = ProcessingMode.MatrixSum }.Analize(Device(0), settings).All
                .SelectMany(d => d.DefectDescription).SelectMany(d => d.Items).Single(i => i.Defect.Id == 1).IsDefect;

        [Fact]
        public void OrGroupNeedsOneRuleAndAndGroupAll()
        {
            Assert.True(IsCavity(Settings(100, new RuleGroup { Relation = RuleGroupRelation.Or, Rules = { CountOver(1e9), CountOver(100) } })));
            Assert.False(IsCavity(Settings(100, new RuleGroup { Relation = RuleGroupRelation.Or, Rules = { CountOver(1e9), CountOver(1e9) } })));
            Assert.False(IsCavity(Settings(100, new RuleGroup { Rules = { CountOver(100), CountOver(1e9) } })));
        }

        [Fact]
        public void AnalizeFindsRuleDefectInMatrixAndRepetitiveDischargeOtherwise()
        {
            var device = Device(0);
            var expert = new global::JalvaRel.PdExpert.PdExpert { Mode = ProcessingMode.MatrixSum };

            var domain = Assert.Single(expert.Analize(device, Settings(100)).All);
            var hit = domain.DefectDescription.SelectMany(d => d.Items).Single(i => i.Defect.Id == 1);
            Assert.True(hit.IsDefect);
            Assert.Equal(70, hit.DefectPower);
            Assert.Equal(100, hit.DefectReliability);

            // A rule that misses leaves the generic discharge check, which sees the two clouds
            // 180 degrees apart.
            domain = Assert.Single(expert.Analize(device, Settings(1e9)).All);
            var items = domain.DefectDescription.SelectMany(d => d.Items).ToList();
            Assert.False(items.Single(i => i.Defect.Id == 1).IsDefect);
            Assert.Equal("Новый дефект", items.Single(i => i.Defect.Id == int.MaxValue && i.IsDefect).Defect.Name);
        }

        [Fact]
        public void ProcessChannelSplitsPulsesOfTwoShapesIntoDomains()
        {
            var device = new PdChannelCollection<IComplexPulse> { Period = 20 };
            var channel = new PdChannel<IComplexPulse>(0, device) { IsEnabled = true, IsHF = false, ScaleBase = -80, ScaleFactor = 1 };
            device.Add(0, channel);
            for (var i = 0; i < 400; i++)
            {
                var wide = i % 2 == 0;
                var pulse = new stShortPulse { Amp = (short)(30 + i % 7), Polarity = 1, Duration = wide ? 900 : 100, Freq = wide ? 20 : 200 };
                channel.Add(new TdmPulse(pulse, i * 0.37, channel, 50));
            }

            var domains = global::JalvaRel.PdExpert.PdExpert.ProcessChannel(channel, new PdExpertSettings(), false);

            Assert.Equal(2, domains.Count);
            Assert.Equal(400, domains.Sum(d => d.Count()));
        }

        [Fact]
        public void EnvelModelPairsTheCloudsAndComparesChannels()
        {
            var device = Device(0, 1);
            var envels = device.Matrix.Select(m => m.GetEnvel()).ToArray();
            Assert.Equal(128, envels[0].Data.Length);

            var model = new EnvelModel { AmpSplittingAllowed = false };
            var result = model.ProcessEnvel(null, envels);

            var pattern = result.All[0].Combs.OrderByDescending(c => c.Power).First();
            var phases = new[] { pattern.A, pattern.B }.Select(p => p * result.All[0].PhaseWindow).OrderBy(p => p).ToArray();
            Assert.InRange(phases[0], 35, 55);
            Assert.InRange(phases[1], 215, 235);

            var reference = EnvelModel.Analize(result, GeneralEquipmentType.Cable);
            var table = Assert.Single(reference.Tables);
            Assert.Equal(EnvelResultDirection.Surface, table.Kind);
        }
    }
}
