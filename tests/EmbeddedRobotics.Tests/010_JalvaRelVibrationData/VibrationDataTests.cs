using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Vibration.Data;
using JalvaRel.Vibration.Data.Api;
using JalvaRel.Vibration.Data.Utils;
using VibrationApi;
using Xunit;

namespace EmbeddedRobotics.Tests.VibrationData
{
    public class VibrationDataTests
    {
        private static VibrationApiData Sample()
        {
            var data = new VibrationApiData();
            data.Users.Add(new VibrationApiUser { User = "ivan", Password = "secret", Role = "user" });
            var pump = new VNodeJson { Id = 2, Name = "pump" };
            pump.Datasources.Add(new VDatasourceJson { Id = 20, Name = "api-data-source", Tags = { new VTagJson { Id = 200, Key = "rms" } } });
            var plant = new VNodeJson { Id = 1, Name = "plant", Children = { pump, new VNodeJson { Id = 3, Name = "empty" } } };
            data.Nodes.Add(plant);
            data.Schematics.Add(new VShematicJson { FolderId = 2, Width = 100, Height = 50, Bitmap = Convert.ToBase64String(new byte[] { 1, 2 }),
                Sensors = { new VSensorJson { Id = 5, X = 40, Y = 20, R = 10 } } });
            return data;
        }

        [Fact]
        public async Task VApiClient_TalksToTheServiceWithSha256Auth()
        {
            using var server = new VibrationApiServer(Sample());
            var client = new VApiClient(server.Address, "ivan", "secret");

            Assert.True(await client.IsUp());

            var tree = await client.RequestTreeNodes(null, true);
            Assert.Equal("user", tree.Role);
            Assert.Equal(new long[] { 1, 2 }, tree.AllNodes().Select(n => n.Id));
            Assert.Equal("rms", tree.Find(2, out var parent).Datasources[0].Tags[0].Key);
            Assert.Equal(1, parent.Id);

            var schematic = await client.GetSchematic(2, 200, 100);
            Assert.Equal(new byte[] { 1, 2 }, schematic.GetImageData());
            Assert.Equal(80, schematic.Sensors[0].X);
            Assert.Null(await client.GetSchematic(3, 200, 100));

            var request = new VUploadRequestJson();
            request.AddDataset(new DateTime(2026, 1, 2), 20, 2).Values.Add(new VValueJson { TagId = 200, Value = Convert.ToBase64String(BitConverter.GetBytes(1.5f)) });
            await client.UploadDatasets(request);
            await client.Calculate(2);
            Assert.Equal(1, server.Data.Calculated[2]);
            Assert.Equal(200, server.Data.Uploaded.Single().Values.Single().TagId);
        }

        [Fact]
        public void VSpectrum_PacksAndUnpacks()
        {
            var s = VSpectrum.Parse(new VSpectrum(new[] { 0.5f, 1f, 4f }, 2.5f, VDirection.P).Save());
            Assert.Equal(VDirection.P, s.Direction);
            Assert.Equal(2.5f, s.Step);
            Assert.Equal(new[] { 0.5f, 1f, 4f }, s.Data);
        }

        [Fact]
        public void TagDescription_ThresholdsComeFromTheTagOrItsBaseChain()
        {
            var collection = new TagDescriptionCollection();
            var a = new TagDescription { Key = "a" };
            a.Settings.Thresholds.Add(new Threshold { State = 2, Value = 7.1, Sign = 1 });
            collection.Items.Add(new TagDescription { Key = "b", BasedOn = "a" });
            collection.Items.Add(a);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + TagDescriptionCollection.EXT);
            collection.SaveFile(path);
            var defaults = TagDescriptionCollection.FromFile(path).ToDictionary();
            File.Delete(path);

            Assert.Equal(7.1, new TagInfo { Key = "b" }.GetThresholds(defaults).Single().Value);
            var own = new TagInfo { Key = "b" };
            own.Settings.Thresholds.Add(new Threshold { Value = 3 });
            Assert.Equal(3, own.GetThresholds(defaults).Single().Value);
            Assert.False(new TagInfo { Key = "c" }.HasThresholds(defaults));
        }

        private class TrendValue : IVTrendValue
        {
            public double Value { get; set; }
            public DateTime Time { get; set; }
        }

        [Fact]
        public async Task LinearTrendCalculator_ProjectsWhenAValueIsReached()
        {
            var t0 = new DateTime(2026, 1, 1);
            var calc = new LinearTrendCalculator();
            await calc.InitAsync(Enumerable.Range(0, 11).Select(d => (IVTrendValue)new TrendValue { Time = t0.AddDays(d), Value = 1 + 0.5 * d }).ToList());
            Assert.Equal(t0.AddDays(20), calc.GetTimeByValue(11).Value, TimeSpan.FromMinutes(1));

            var shortSpan = new LinearTrendCalculator();
            await shortSpan.InitAsync(new List<IVTrendValue> { new TrendValue { Time = t0, Value = 1 }, new TrendValue { Time = t0.AddDays(3), Value = 2 } });
            Assert.Null(shortSpan.GetTimeByValue(5));
        }
    }
}
