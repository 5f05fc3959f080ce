/*
 * Writes MonitorData pulses into the phase controller's grid, using one frequency column per
 * distinct SinCount and keeping the largest amplitude seen in each phase bin.
 */
namespace PDUnit.Communication.Controller;

using JalvaRel.Data.TDM;

using System.Linq;

public class PhaseControllerMonitorDataAdapter : IPhaseControllerAdapter<MonitorData> {
	private int mP;

	public PhaseControllerMonitorDataAdapter() { }

	/// <inheritdoc />
	public int MC { get; set; }

	/// <summary>Ширина фазового сектора</summary>
	public float PW { get; private set; }

	/// <inheritdoc />
	public int MP {
		get => mP;
		// PW, the phase-bin width in degrees, follows MP, so MP must be set before Append; 64 bins
		// give 2.8125.
		set {
			mP = value;
			PW = 180f / mP;
		}
	}

	public bool IsBipolar { get; set; }

	protected static float Scale(float value, float min, float max, float minScale, float maxScale) => minScale + ((value - min) / (max - min) * (maxScale - minScale));

	public void Append(MonitorData data, float[,] localData, float freq) {
		foreach (var group in data.Pulses.GroupBy(i => i.SinCount)) {
			// SinCount is mapped from 0..freq onto columns 0..MC-1 and clamped; with freq 50 and
			// MC 50, SinCount 25 lands in column 24.
			var maxFreq = (int)Scale(group.Key, 0, freq, 0, MC - 1);

			if (maxFreq < 0) {
				maxFreq = 0;
			}

			if (maxFreq >= MC) {
				maxFreq = MC - 1;
			}

			// The column is cleared first, so it holds only the latest group for that SinCount.
			for (var i = 0; i < MP; i++) {
				localData[i, maxFreq] = float.NaN;
			}

			foreach (var item in group) {
				// Phase is folded by modulo 180 and divided by PW, capped at the last bin; 100
				// degrees gives bin 35.
				int phase =
					(int)Math.Min(MP - 1, (item.Phase % 180) / PW);

				if (float.IsNaN(localData[phase, maxFreq])) {
					localData[phase, maxFreq] = item.ActualAmplitude;
				}
				else {
					localData[phase, maxFreq] = Math.Max(item.ActualAmplitude, localData[phase, maxFreq]);
				}
			}
		}
	}
}
