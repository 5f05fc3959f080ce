namespace netExtensionLib.CustomMath
{
    /// <summary>
    /// In-place radix-2 fast Fourier transform. The length must be a power of two. Forward divides
    /// by the length, as its callers' amplitude scaling takes it, so Forward then Backward gives the input back.
    /// </summary>
    public static class FourierTransform
    {
        public enum Direction
        {
            Forward = 1,
            Backward = -1
        }

        public static void FFT(Complex[] data, Direction direction)
        {
            var n = data.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                var bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    var t = data[i];
                    data[i] = data[j];
                    data[j] = t;
                }
            }
            var sign = direction == Direction.Forward ? -1.0 : 1.0;
            for (var len = 2; len <= n; len <<= 1)
            {
                var angle = sign * 2 * System.Math.PI / len;
                for (var start = 0; start < n; start += len)
                {
                    for (var k = 0; k < len / 2; k++)
                    {
                        var wr = System.Math.Cos(angle * k);
                        var wi = System.Math.Sin(angle * k);
                        var a = data[start + k];
                        var b = data[start + k + len / 2];
                        var br = b.Re * wr - b.Im * wi;
                        var bi = b.Re * wi + b.Im * wr;
                        data[start + k] = new Complex(a.Re + br, a.Im + bi);
                        data[start + k + len / 2] = new Complex(a.Re - br, a.Im - bi);
                    }
                }
            }
            if (direction == Direction.Forward)
                for (var i = 0; i < n; i++)
                    data[i] = new Complex(data[i].Re / n, data[i].Im / n);
        }
    }
}
