using System;
using System.Linq;
using JalvaRel.BLE;
using JalvaRel.BLE.Mapping;
using Xunit;

namespace EmbeddedRobotics.Tests.JalvaRelBle
{
    public class ThresholdStateTests
    {
        static ThresholdState StateOf(ushort raw, bool inverted = false, bool enabled = true, bool zeroUndefined = false)
        {
            var signal = new Signal { Address = 5, Title = "Level", IsThresholdsInverted = inverted };
            signal.Thresholds.Add(new Threshold { State = ThresholdState.Warning, Value = 10, IsEnabled = enabled });
            signal.Thresholds.Add(new Threshold { State = ThresholdState.Alarm, Value = 20, IsEnabled = enabled });
            var group = new SignalGroup { TemplateKey = "L", ZeroUndefined = zeroUndefined };
            group.Items.Add(signal);
            var device = new BleDevice { Template = group, SignalSet = new BleSignalSet() };
            device.SignalSet.Signals.Add(new BleSignal { Address = 5, Value = raw });
            device.UpdateValues();
            return device.Values.Single().State;
        }

        [Fact]
        public void ThresholdsGiveStatePerSignal()
        {
            Assert.Equal(ThresholdState.Ok, StateOf(9));
            Assert.Equal(ThresholdState.Warning, StateOf(10));
            Assert.Equal(ThresholdState.Alarm, StateOf(25));
            Assert.Equal(ThresholdState.Alarm, StateOf(5, inverted: true));
            Assert.Equal(ThresholdState.Ok, StateOf(25, inverted: true));
            Assert.Equal(ThresholdState.Undefined, StateOf(25, enabled: false));
            Assert.Equal(ThresholdState.Undefined, StateOf(0, zeroUndefined: true));
        }
    }
}
