/*
 * Extension helpers for complex pulses and the devices that hold them. Filter helpers set or test
 * each pulse's FilterState, treating Void as never usable and Native as left alone. Phase helpers
 * rotate an angle back by a shift, wrap it into 0 to 360, and can also convert between channel
 * phase labels using fixed offsets. GetCycleNumber and GetFrequency derive values from a pulse's
 * arrival time, owner period and polarity.
 */
using System;
using System.Linq;

namespace JalvaRel.Data
{
	public static class ComplexPulseTools
	{
		public static double GetPhaseShift(this IPdDevice<IComplexPulse> source)
		{
			if (source.PhaseShiftCustom != null)
				return (source.PhaseShiftCustom.Value);
			else
				return (source.PhaseShift);
		}

		public static void UnBlockAllFilters(this IPdDevice<IComplexPulse> pulses)
		{
			foreach (var p in pulses.SelectMany(j => j))
			{
				// Void and Native pulses keep their state; every other pulse is passed unless bit
				// 256 is set in either trigger delay, in which case it is blocked.
				if (p.FilterState != FilterState.Void && p.FilterState != FilterState.Native)
				{
					p.FilterState = FilterState.Pass;
					if ((p.TriggerDelayUHF & 256) > 0 || (p.TriggerDelayHF & 256) > 0)
					{
						p.FilterState = FilterState.Block;
					}
				}

			}
		}

		public static void ResetFilters(this IPdDevice<IComplexPulse> pulses)
		{
			foreach (var p in pulses.SelectMany(j => j))
				p.FilterState = FilterState.Undefined;
		}


		public static bool CanUsePulseWithFilterConfition(this IComplexPulse pulse, bool filteredOnly)
		{
			if (pulse == null)
				return (false);
			// With filteredOnly, Block and Void pulses are rejected; without it only Void pulses
			// are rejected.
			if (filteredOnly)
			{
				if (pulse.FilterState == FilterState.Block||
					pulse.FilterState==FilterState.Void)
					return (false);
				return (true);
			}
			return (pulse.FilterState != FilterState.Void);
		}

		public static bool CanUsePulse(this IComplexPulse pulse)
			=> pulse.CanUsePulseWithFilterConfition(true);

		public static double GetCycleNumber(this IComplexPulse complexPulse)
			=> (complexPulse.ActualTimeOfArrival / 1000.0 / complexPulse.Owner.Owner.Period);


		public static bool IsNotBlocked(this IComplexPulse pulse)
		{
			if (pulse == null)
				return (false);

			if (pulse.FilterState == FilterState.Void)
				return (false);
			// Unlike UnBlockAllFilters, these checks compare the whole delay value with 256 rather
			// than testing the bit.
			if (pulse.TriggerDelayHF == 256)
				return (false);
			if (pulse.TriggerDelayUHF == 256)
				return (false);
			return (true);
		}

		public static double ShiftPhase(this IComplexPulse pulse, double phase, double shift)
		{
			var phaseShifted = ShiftPhase(phase, shift);
			// A second shift is applied only when the pulse has an owning channel whose user phase
			// differs from its source phase.
			if (pulse.Owner !=null && pulse.Owner.ChannelPhaseUser!=pulse.Owner.ChannelPhase)
			{
				phaseShifted = ShiftPhase(phaseShifted, pulse.Owner.ChannelPhase, pulse.Owner.ChannelPhaseUser);
			}
			return phaseShifted;
		}

		public static double ShiftPhase(this double phase,ChannelPhase sourcePhase, ChannelPhase userPhase )
		{
			if (userPhase == ChannelPhase.UNDEFINED || sourcePhase == userPhase)
				return phase;
			// For example, user phase B (120) and source A (0) give a difference of 120, so phase
			// 30 becomes 270.
			return ShiftPhase(phase, GetDiff(userPhase, sourcePhase));
		}

		public static double ShiftPhase(this double phase, double shift)
		{
			// A zero shift returns the input as is, so it is not wrapped into 0 to 360.
			if (shift == 0)
				return phase;
			// The C# remainder keeps the sign of the dividend, so a negative result is moved into
			// range below; for example 30 minus 120 gives -90, then 270.
			var phaseShifted = (phase - shift) % 360;
			if (phaseShifted < 0)
			{
				phaseShifted = 360 + phaseShifted;
			}
			return (phaseShifted);
		}

		public static float ShiftPhase(this float phase, float shift)
		{
			if (shift == 0)
				return phase;
			var phaseShifted = (phase - shift) % 360;
			if (phaseShifted < 0)
			{
				phaseShifted = 360 + phaseShifted;
			}
			return (phaseShifted);
		}

		public static double GetDiff(this ChannelPhase phase, ChannelPhase other)
			=> (ToShift(phase).ShiftPhase(ToShift(other)));


		public static double ToShift(this ChannelPhase phase)
		{
			switch (phase)
			{
				case ChannelPhase.A: return (0);
				case ChannelPhase.B: return (120);
				case ChannelPhase.C: return (240);
				case ChannelPhase.AB: return (60);
				case ChannelPhase.AC: return (180);
				case ChannelPhase.BC: return (300);
			}
			// Any label not listed, including UNDEFINED, maps to an offset of 0.
			return (0);
		}


		public static double GetFrequency(this IComplexPulse pulse)
			=> pulse.Polarity > 0 ? pulse.PosFreq : pulse.NegFreq;
	}
}
