/*
 * Runs one controller step: it appends data, reads the smoothed offset from Diff and maps it onto
 * a frequency correction and a phase shift.
 */
namespace PDUnit.Communication.Controller;

using System.Runtime.CompilerServices;

public static class PhaseControllerTools {
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private static float Scale(float value, float min, float max, float minScale, float maxScale) => minScale + ((value - min) / (max - min) * (maxScale - minScale));

	public static void CalculatePhase<T>(this PhaseController<T> controller, T data, float freq, float fixedFreq, ref float settingsFreq, ref float currentShift) {
		controller.Append(data, freq);
		var delta = controller.Diff();
		// A delta in -32..32 maps to ±0.1 around fixedFreq and to ±90 degrees; delta 16 gives
		// +0.05 and 45, and a negative shift wraps into 270..360.
		settingsFreq = fixedFreq + Scale(delta, -32, 32, -0.1f, 0.1f);
		currentShift = Scale(delta, -32, 32, -90, 90);

		if (currentShift < 0) {
			currentShift += 360;
		}
	}
}
