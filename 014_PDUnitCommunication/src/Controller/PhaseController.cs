/*
 * Estimates a phase offset from pulse data held in a 64-by-50 grid of phase bins by frequency
 * columns, where NaN marks an empty cell. An adapter writes incoming data into the grid through
 * Append. Diff reads the grid, finds the mean bin of the strongest cells and smooths the result
 * through a small ring buffer. Errors in either step are swallowed, and Diff then falls back to
 * 32, the middle bin.
 */
namespace PDUnit.Communication.Controller;

using System.Runtime.CompilerServices;

public class PhaseController<T> {
	private const int MP = 64;
	private const int MC = 50;

	private readonly DBuffer                   _buffer;
	private          float[,]                  _data = new float[MP, MC];

	public float AmpThreshold { get; set; } = 0.5f;

	public PhaseController(IPhaseControllerAdapter<T> adapter, float ampThreshold = 0.5f, int bufferSize = 5) {
		Adapter = adapter;
		// MC and MP are handed to the adapter before any Append, so it can size its bin mapping to
		// this grid.
		adapter.MC = MC;
		adapter.MP = MP;
		_buffer = new DBuffer(bufferSize, 32f);
		AmpThreshold = ampThreshold;

		for (var i = 0; i < MP; i++) {
			for (var j = 0; j < MC; j++) {
				_data[i, j] = float.NaN;
			}
		}
	}

	public IPhaseControllerAdapter<T> Adapter { get; }

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	protected static float Scale(float value, float min, float max, float minScale, float maxScale) => minScale + ((value - min) / (max - min) * (maxScale - minScale));

	public void Append(T data, float freq) {
		try {
			Adapter.Append(data, _data, freq);
		}
		catch {
			// ignored
		}
	}

	/// <summary>
	/// The threshold is min plus AmpThreshold times the value range. Each column contributes the
	/// mean row index of its cells above the threshold, and 32 minus the mean of those values goes
	/// into the buffer. Example: min 0, max 10 and threshold 0.5 give 5. One column with cells
	/// above 5 at rows 10 and 14 gives 12, so 20 is added, and a fresh buffer of [20,32,32,32,32]
	/// returns 29.6.
	/// </summary>
	public float Diff() {
		try {
			var max = float.MinValue;
			var min = float.MaxValue;

			for (var i = 0; i < MP; i++) {
				for (var j = 0; j < MC; j++) {
					if (!float.IsNaN(_data[i, j])) {
						if (_data[i, j] > max) {
							max = _data[i, j];
						}

						if (_data[i, j] < min) {
							min = _data[i, j];
						}
					}
				}
			}

			var thres = min + (Math.Abs(max - min) * AmpThreshold);
			List<float> list = [];

			for (var j = 0; j < MC; j++) {
				float average = 0;
				var count = 0;

				for (var i = 0; i < MP; i++) {
					if (!float.IsNaN(_data[i, j]) && (_data[i, j] > thres)) {
						average += i;
						count++;
					}
				}

				if (count > 0) {
					average /= count;
					list.Add(average);
				}
			}

			// When no cell holds data, no column qualifies, so 32 is returned and the buffer is
			// left unchanged.
			if (list.Count > 0) {
				var avg = list.Average();
				_buffer.Add(32f - avg);

				return _buffer.Get();
			}

			return 32f;
		}
		catch {
			return 32f;
		}
	}

	/// <summary>
	/// A fixed-size ring buffer whose Get averages every slot, including slots that still hold the
	/// starting value.
	/// </summary>
	private class DBuffer {
		private int      _index;
		private readonly float[] _items;

		public DBuffer(int count, float dafault) {
			_items = new float[count];

			for (var i = 0; i < count; i++) {
				_items[i] = dafault;
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void Add(float value) {
			_items[_index] = value;

			if (++_index >= _items.Length) {
				_index = 0;
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public float Get() {
			float result = 0;

			for (var i = 0; i < _items.Length; i++) {
				result += _items[i];
			}

			return result / _items.Length;
		}
	}
}
