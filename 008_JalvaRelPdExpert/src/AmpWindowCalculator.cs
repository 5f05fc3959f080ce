namespace JalvaRel.PdExpert
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using JalvaRel.Data;

	/// <summary>
	/// Класс рассчета окна амплитуд
	/// </summary>
	public static class AmpWindowCalculator
	{
		/// <summary>
		/// Максимальное число используемых каналов АЦП
		/// </summary>
		private const byte MaxVolts = (byte)32;

		#region Методы

		#region Public
		/// <summary>
		/// Расчет показателя интенсивности
		/// </summary>
		/// <param name="pulses">Импульсы</param>
		/// <param name="returnTotal">Если true, возвращается суммарный показатель для всего времени работы, иначе -- за ед. времени</param>
		/// <returns>Показатель</returns>
		public static double CalculatePulseCount(this IEnumerable<IComplexPulse> pulses, bool returnTotal = true) 
		{
			// Any exception, including a null Owner chain, makes the count 0 instead of
			// propagating.
			try
			{
				var first = pulses.FirstOrDefault();
				if (first == null) return 0;
				if (first.Owner != null)
				{
					// A stored pulse count takes precedence; it is a per-unit-time rate, so the
					// total multiplies it by MeasureLength.
					if (first.Owner.ActualPulseCount.HasValue)
						return returnTotal ? first.Owner.ActualPulseCount.Value * first.Owner.MeasureLength : first.Owner.ActualPulseCount.Value;
				}
				// Reached when first.Owner is null too, which throws here and falls to the catch
				// returning 0.
				if (first.Owner.Owner.Attributes.CalculationMode == PdDeviceAttributes.PDCalculationMode.Window)
				{
					var noiseLevel = first.Owner.NoiseLevelWindow;
					// A noise window of 0 means no noise cut: all 32 windows count.
					if (noiseLevel == 0) noiseLevel = AmpWindowCalculator.MaxVolts;
					// Only windows strictly below the noise level count, and pulses that are not
					// IPulseWindow are skipped.
					var windowCount = pulses.OfType<IPulseWindow>().Count(p => p.AmpWindow < noiseLevel);
					return returnTotal ? windowCount : (double)windowCount / first.Owner.MeasureLength;
				}
				var totalCount = pulses.Count();
				return returnTotal ? totalCount : (double)totalCount / first.Owner.MeasureLength;
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Расчет показателя Q_02 в милливольтах. (поиск перегиба на графике: окно - число сигналов (ось Y - линейная))
		/// </summary>
		/// <param name="pulsesToCount">Число сигналов в окне (например, pNi/100)</param>
		/// <param name="pulses">Сигналы</param>
		public static double CalculateQ02WindowMv(double pulsesToCount, IEnumerable<IComplexPulse> pulses)
		{			
			#region Локальные переменные
			byte i;
			uint currentZoneCount;
			uint pulseCount = 0;
			double res;
			uint[] countByZones = new uint[MaxVolts];
			#endregion

			// Distinct drops repeated pulses so none is counted twice; AmpWindow must lie in 0..31
			// or indexing throws.
			foreach (var pulse in pulses.Distinct().OfType<IPulseWindow>())
				countByZones[(int)pulse.AmpWindow]++;

			// поиск перегиба
			for (i = 0; i < MaxVolts; i++)
			{
				currentZoneCount = countByZones[i];
				pulseCount += currentZoneCount;

				// Windows are walked from index 0 and summed until the running count first reaches
				// pulsesToCount.
				if (pulseCount >= pulsesToCount)
				{
					res = 0;
					// Interpolates inside window i by how far the running sum overshoots, dividing
					// by this window's count, which is non-zero because the sum just grew.
					if (i > 0)
						res = ZoneToDownmV[i] + (pulseCount - pulsesToCount) * (ZoneToDownmV[i - 1] - ZoneToDownmV[i]) / currentZoneCount;
					else
						res = AmpWindowCalculator.ZoneTomV[i];
					return res;
				}
			}
			
			// Returned when all pulses together stay below pulsesToCount, including empty input.
			return 0;
		}

		/// <summary>
		/// Расчет показателя параметра мощности
		/// </summary>
		/// <param name="channel">Канал</param>
		/// <param name="pulses">Сигналы</param>
		/// <returns>Параметр мощности</returns>
		public static double Power(IPdChannel<IComplexPulse> channel, IEnumerable<IComplexPulse> pulses)
		{
			double result = 0;
			uint currentZoneCount;
			uint[] countByZones = new uint[MaxVolts];

			var noiseLevel = channel.NoiseLevelWindow;
			// Zero noise window means all 32 windows contribute.
			if (noiseLevel == 0) noiseLevel = AmpWindowCalculator.MaxVolts;
			
			foreach (var pulse in pulses.OfType<IPulseWindow>())
				countByZones[(int)pulse.AmpWindow]++;

			for (byte i = 0; i < noiseLevel; i++)
			{
				currentZoneCount = countByZones[i];
				// Each pulse adds its window's mid amplitude in volts.
				result += currentZoneCount * (ZoneTomV[i] / 1000);
			}

			// Scaled by rated voltage and sensitivity and divided by sqrt(3); MeasureLength must
			// be non-zero or the result is infinite or NaN.
			result *= channel.RatedVoltage * channel.Sens * 0.001 / Math.Sqrt(3);
			result /= channel.MeasureLength;
			
			return result;
		}
		#endregion

		#region Private
		/// <summary>
		/// Window i lies 2.2 dB below window i-1: Base volts times 10^(-2.2*i/20), in millivolts;
		/// i=0 gives 10000 mV, i=1 about 7762 mV.
		/// </summary>
		private static double GetmVZoneValue(double Base, int i)
		{
			return Base * Math.Exp(Math.Log(10) * (i * (-1 * 2.2f)) / 20) * 1000;
		}

		private static double[] GetArrZoneDownmV()
		{
			double[] rsl = new double[32];
			for (int i = 0; i < 32; i++)
			{
				rsl[i] = GetmVZoneValue(10, i + 1);
			}

			return rsl;
		}

		private static double[] GetArrZoneTomV()
		{
			double[] rsl = new double[32];
			for (int i = 0; i < 32; i++)
			{
				// Mid value averages the window's upper edge (i) and lower edge (i+1).
				rsl[i] = (GetmVZoneValue(10, i) + AmpWindowCalculator.ZoneToDownmV[i]) / 2;
			}

			return rsl;
		}
		#endregion

		#endregion

		#region Закрытые поля
		/// <summary>
		/// Значения амплитуд в конце окна
		/// </summary>
		private static double[] ZoneToDownmV = AmpWindowCalculator.GetArrZoneDownmV();

		/// <summary>
		/// Значения амплитуд в середине окна
		/// </summary>
		private static double[] ZoneTomV = AmpWindowCalculator.GetArrZoneTomV();
		#endregion
	};


}
