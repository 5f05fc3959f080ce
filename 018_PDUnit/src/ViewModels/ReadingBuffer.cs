/*
 * Keeps a rolling average of the most recent readings in a fixed ring of floats, where NaN marks
 * empty slots. Value is the average of the filled slots. Clear resets the buffer to the all-NaN
 * state, and both Clear and the buffer write run under one lock.
 */
namespace PDUnit.ViewModels
{
    public class ReadingBuffer
    {
        private int _index;
        private readonly float[] _buffer;
        public double Value { get; private set; } = double.NaN;
        private readonly object _lock = new object();

        public ReadingBuffer(int count = 8)
        {
            _buffer = new float[count];
            // NaN slots are skipped by the average, so early readings are not diluted by empty
            // slots.
            for (int i = 0; i < _buffer.Length; i++)
                _buffer[i] = float.NaN;
        }

        public void Clear()
        {
            lock (_lock)
            {
                Value = double.NaN;
                for (int i = 0; i < _buffer.Length; i++)
                    _buffer[i] = float.NaN;
                _index = 0;
            }
        }

        public void Add(double value)
        {
            lock (_lock)
            {
                _buffer[_index] = (float)value;

                // Wraps at the end of the array. With the default 8 slots, the ninth reading
                // overwrites slot 0.
                _index++;
                if (_index >= _buffer.Length)
                    _index = 0;
            }

            float sum = 0;
            int count = 0;
            for (int i = 0; i < _buffer.Length; i++)
                if (!float.IsNaN(_buffer[i]))
                {
                    sum += _buffer[i];
                    count++;
                }

            // Zero filled slots happens only when every slot is NaN, such as a NaN added to an
            // empty buffer. Value then takes the input itself.
            if (count == 0)
            {
                Value = value;
            }
            else
            {
                // For example, readings 2 and 4 in an empty buffer give 6 / 2 = 3.
                Value = sum / count;
            }
        }

        public bool ValueExists => !double.IsNaN(Value);
    }
}
