using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using JalvaRel.BLE;
using JalvaRel.BLE.Mapping;
using netExtensionLib.Xml;
using Xunit;

namespace EmbeddedRobotics.Tests.JalvaRelBle
{
    public class BleAdvertisementTests
    {
        internal const string TemplatesXml = @"<SignalGroupCollection><Items><SignalGroup>
  <TemplateKey>TH1</TemplateKey><Name>Thermo</Name><IsEncrypted>{0}</IsEncrypted>
  <Items>
    <Signal><Address>0</Address><Title>Temperature</Title><DataType>Int16</DataType><A>0.1</A><Units>C</Units>
      <Thresholds><Threshold><State>Warning</State><IsEnabled>true</IsEnabled><Value>40</Value></Threshold>
                  <Threshold><State>Alarm</State><IsEnabled>true</IsEnabled><Value>60</Value></Threshold></Thresholds></Signal>
    <Signal><Address>1</Address><Title>Pressure</Title><DataType>Float</DataType></Signal>
    <Signal><Address>3</Address><Title>Status</Title>
      <Enum><SignalEnum><Bit>true</Bit><Value>0</Value><Text>Door</Text></SignalEnum>
            <SignalEnum><Bit>true</Bit><Value>2</Value><Text>Fault</Text></SignalEnum></Enum></Signal>
  </Items></SignalGroup></Items></SignalGroupCollection>";

        internal static SignalGroup Template(bool encrypted) =>
            string.Format(TemplatesXml, encrypted ? "true" : "false").StringDeserializeAs<SignalGroupCollection>().Items[0];

        static readonly byte[] Key = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

        /// <summary>Manufacturer data: kind 0, serial, then count and (address, UInt16) entries.</summary>
        static byte[] Payload(uint serial, byte[] key, params (byte addr, ushort value)[] registers)
        {
            var block = new List<byte>();
            if (key != null) block.AddRange(BitConverter.GetBytes(serial));
            block.Add((byte)registers.Length);
            foreach (var r in registers) { block.Add(r.addr); block.AddRange(BitConverter.GetBytes(r.value)); }
            byte[] body = block.ToArray();
            if (key != null)
            {
                Array.Resize(ref body, (body.Length + 15) / 16 * 16);
                using var aes = Aes.Create();
                aes.Key = key;
                body = aes.EncryptEcb(body, PaddingMode.None);
            }
            return new byte[] { 0 }.Concat(BitConverter.GetBytes(serial)).Concat(body).ToArray();
        }

        static (byte, ushort)[] Registers(short temperatureRaw, float pressure, ushort status)
        {
            int bits = BitConverter.SingleToInt32Bits(pressure);
            return new (byte, ushort)[] { (0, (ushort)temperatureRaw), (1, (ushort)bits), (2, (ushort)(bits >> 16)), (3, status) };
        }

        static void Receive(BleDevice device, BleData data, BleAesKey key, DateTime time)
        {
            device.SignalSet = BleSignalSet.Create(data, device.Template, key);
            device.Updated = time;
            device.Rssi = data.Rssi;
            device.UpdateValues();
        }

        [Fact]
        public void PlainAdvertisementUpdatesDeviceThroughTemplate()
        {
            var device = new BleDevice { Template = Template(false) };
            var t0 = new DateTime(2026, 1, 1, 12, 0, 0);
            Receive(device, new BleData { Rssi = -50, Payload = Payload(77, null, Registers(-50, 1.5f, 5)) }, null, t0);

            Assert.Equal(3, device.Values.Count);
            var temperature = device.Values.Single(v => v.SourceSignal.Title == "Temperature");
            Assert.Equal(-5.0, temperature.Value, 6);
            Assert.Equal(ThresholdState.Ok, temperature.State);
            Assert.Equal(1.5, device.Values.Single(v => v.SourceSignal.Title == "Pressure").Value);
            Assert.Equal("Door; Fault", device.Values.Single(v => v.SourceSignal.Title == "Status").DisplayValue);

            Receive(device, new BleData { Rssi = -50, Payload = Payload(77, null, (0, 450)) }, null, t0.AddSeconds(1));
            Assert.Equal(3, device.Values.Count);
            Assert.Same(temperature, device.Values.Single(v => v.SourceSignal.Title == "Temperature"));
            Assert.Equal(ThresholdState.Warning, temperature.State);
            Assert.Equal(t0.AddSeconds(1), temperature.Time);
            Assert.Equal(1.5, device.Values.Single(v => v.SourceSignal.Title == "Pressure").Value);

            // RSSI average starts at -70: (-70 + -50) / 2 = -60, then (-60 * 2 + -50) / 3.
            Assert.Equal(-170.0 / 3, device.RssiAverage.Value, 6);

            device.SetOpacity(t0.AddSeconds(11));
            Assert.Equal(1.0, device.Opacity);
            device.SetOpacity(t0.AddSeconds(12));
            Assert.Equal(0.6, device.Opacity);
        }

        [Fact]
        public void EncryptedAdvertisementNeedsTheRightKey()
        {
            var device = new BleDevice { Template = Template(true) };
            var data = new BleData { Rssi = -60, Payload = Payload(0x01020304, Key, Registers(650, 2.25f, 0)) };

            Receive(device, data, new BleAesKey { Key = Key }, DateTime.Now);
            Assert.Equal(0x01020304u, device.SignalSet.Serial);
            Assert.Equal(65.0, device.Values.Single(v => v.SourceSignal.Title == "Temperature").Value, 6);
            Assert.Equal(ThresholdState.Alarm, device.Values.Max(v => v.State));
            Assert.Equal(2.25, device.Values.Single(v => v.SourceSignal.Title == "Pressure").Value);

            var wrong = Key.Reverse().ToArray();
            Assert.Throws<CryptographicException>(() => BleSignalSet.Create(data, device.Template, new BleAesKey { Key = wrong }));
            Assert.Throws<CryptographicException>(() => BleSignalSet.Create(data, device.Template, null));
        }
    }
}
