using System;
using JalvaRel.Data.TDM;
using PDUnit.Communication.Controller;
using Xunit;

namespace EmbeddedRobotics.Tests.PDUnitCommunication
{
    public class ControllerTests
    {
        [Fact]
        public void PidControllerDrivesAPlantToItsSetPointWithinTheOutputLimits()
        {
            var pid = new PidController(2, 1, 0.1, 10, -10) { SetPoint = 5 };
            double value = 0, maxOutput = 0;
            for (var i = 0; i < 400; i++)
            {
                pid.ProcessVariable = value;
                var output = pid.ControlVariable(TimeSpan.FromMilliseconds(50));
                maxOutput = Math.Max(maxOutput, output);
                value += (output - value) * 0.05;
            }
            Assert.Equal(5, value, 1);
            Assert.Equal(10, maxOutput);
        }

        [Fact]
        public void PhaseControllerFindsTheShiftOfThePulsePeak()
        {
            var controller = new PhaseController<MonitorData>(new PhaseControllerMonitorDataAdapter());
            float freq = 0, shift = 0;
            for (var n = 0; n < 5; n++)
            {
                var data = new MonitorData(0);
                for (ushort period = 0; period < 10; period++)
                {
                    data.Pulses.Add(new BriefPulse(data) { Phase = 45, Amp = 10, SinCount = period });
                    data.Pulses.Add(new BriefPulse(data) { Phase = 150, Amp = 1, SinCount = period });
                }
                controller.CalculatePhase(data, 50, 50, ref freq, ref shift);
            }
            Assert.Equal(45, shift, 1);
            Assert.Equal(50.05, freq, 3);
        }
    }
}
