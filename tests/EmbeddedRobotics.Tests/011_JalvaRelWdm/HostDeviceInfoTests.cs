using System.IO;
using System.Linq;
using EmbeddedRobotics.Tests.JalvaRelBle;
using JalvaRel.BLE.Mapping;
using JalvaRel.Wdm.DataModel;
using JalvaRel.Wdm.Plugins;
using netExtensionLib.Dataset;
using Xunit;

namespace EmbeddedRobotics.Tests.JalvaRelWdm
{
    public class HostDeviceInfoTests
    {
        const string InfoXml = @"<HostDeviceInfoList><Items>
  <HostDeviceInfo type=""WDM"" name=""Hub"" maxSlaves=""8"" typesThreshold=""TH1; TH2"">
    <ThresholdTemplates><SlaveThresholdTemplate name=""Default"" type=""TH1""><Groups>
      <SlaveThresholdGroup name=""Hot"" more=""false"" less=""true"" state=""1"" threshold=""45.5"">
        <Items><SlaveThresholdGroupItem name=""T"" index=""0"" types=""TH1; ;TH2"" address=""0"" /></Items>
      </SlaveThresholdGroup></Groups></SlaveThresholdTemplate></ThresholdTemplates>
  </HostDeviceInfo></Items></HostDeviceInfoList>";

        static void AddSlave(MultipurposeDataset dataset, ushort channel, uint serial, ushort start, ushort rawValue)
        {
            var ch = dataset.GetOrCreate(channel);
            ch.AddUInt("S", serial);
            ch.AddUShort("Mi", start);
            ch.AddByteArray("Mc", new byte[] { 1, 2, 3, 4, 5, (byte)channel });
            ch.AddByteArray("Dt", SlaveDevice.GetNameBytes(9, "TH1"));
            ch.AddByte("At", 0);
            ch.AddUShort("Vt", rawValue);
        }

        [Fact]
        public void SlavesAndThresholdsFromHostDeviceInfo()
        {
            var path = Path.Combine(Path.GetTempPath(), "host-device-info-" + System.Guid.NewGuid() + ".xml");
            File.WriteAllText(path, InfoXml);
            var info = HostDevicePluginManager.FromFileOrDefault(path);
            File.Delete(path);
            var templates = new SignalGroupCollection();
            templates.Items.Add(BleAdvertisementTests.Template(false));
            WDMPluginTools.Init(templates, info);

            var hub = info.Items.Single();
            Assert.Equal(new[] { "TH1", "TH2" }, hub.EnumerateTypesThreshold());
            var group = hub.ThresholdTemplates.Single().Groups.Single();
            Assert.Equal(ThresholdViewModelSign.Less, group.Sign);
            Assert.Equal(ThresholdViewModelLevel.Warning, group.Level);
            Assert.Equal(new[] { "TH1", "TH2" }, group.Items.Single().EnumerateTypes());

            var dataset = new MultipurposeDataset();
            AddSlave(dataset, 0, 1001, 10000, 250);
            AddSlave(dataset, 1, 0, 10200, 0);
            AddSlave(dataset, 2, 1002, 10050, 700);
            var host = new HostDeviceBase { Type = "WDM" };
            host.CurrentSettings = dataset;

            Assert.Equal(new uint[] { 1001, 1002 }, host.Slaves.Select(s => s.Serial));
            Assert.All(host.Slaves, s => Assert.True(s.IsInvalidSettings));
            Assert.False(host.HasSettingsChanges);
            var slave = host.Slaves[0];
            Assert.Equal("Thermo", slave.DisplayType);
            slave.UpdateSingleValueText();
            Assert.Equal((25.0).ToString() + " C", slave.SingleValueText);

            host.Slaves[1].StartAddressModbus = 10100;
            Assert.All(host.Slaves, s => Assert.False(s.IsInvalidSettings));
            Assert.True(host.HasSettingsChanges);
        }
    }
}
