/*
 * Doubles the sampling density of a float or double array. Each neighbouring pair of input samples
 * yields two output points, placed one quarter and three quarters of the way between them, and the
 * tail is padded. Both overloads follow the same steps.
 */
namespace JalvaRel.Data
{
    public static class VirtualUpSample
    {
        /// <summary>
        /// Выполняет увеличение частоты дискретизации в два раза линейной интерполяцией.
        /// </summary>
        /// <param name="samples">Изначальная выборка</param>
        /// <returns>Увеличенная в два раза выборка</returns>
        public static float[] DoubleSample(this float[] samples)
        {
            var Upsample = new float[samples.Length * 2];
            var Last = Upsample.Length - 1;
            var SLast = samples.Length - 1;
            float FirstUp = 0;
            // The output pair i, i + 1 comes from inputs j = i / 2 and j + 1, weighted 3:1 and
            // 1:3. The last input has no right neighbour, so the loop leaves the final pair unset,
            // and FirstUp ends as the last even-index value written.
            for (var i = 0; i < Upsample.Length; i += 2)
            {
                var j = i / 2;
                if (j < SLast)
                {
                    Upsample[i] = (3.0F * samples[j] + 1.0F * samples[j + 1]) / 4.0F;
                    Upsample[i + 1] = (1.0F * samples[j] + 3.0F * samples[j + 1]) / 4.0F;
                    if (i < Last)
                    {
                        FirstUp = Upsample[i];
                    }
                }
            }
            // The last four outputs are overwritten with FirstUp: input [0, 4, 8] gives pairs (1,
            // 3) and (5, 7), then [1, 3, 5, 5, 5, 5]. Inputs with fewer than two samples make the
            // start index negative and throw IndexOutOfRangeException.
            for (var i = Upsample.Length - 4; i < Upsample.Length; i++)
            {
                Upsample[i] = FirstUp;
            }
            return Upsample;
        }

        /// <summary>
        /// Выполняет увеличение частоты дискретизации в два раза линейной интерполяцией.
        /// </summary>
        /// <param name="samples">Изначальная выборка</param>
        /// <returns>Увеличенная в два раза выборка</returns>
        public static double[] DoubleSample(this double[] samples)
        {
            var Upsample = new double[samples.Length * 2];
            var Last = Upsample.Length - 1;
            var SLast = samples.Length - 1;
            double FirstUp = 0;
            for (var i = 0; i < Upsample.Length; i += 2)
            {
                var j = i / 2;
                if (j < SLast)
                {
                    Upsample[i] = (3.0 * samples[j] + 1.0 * samples[j + 1]) / 4.0;
                    Upsample[i + 1] = (1.0 * samples[j] + 3.0 * samples[j + 1]) / 4.0;
                    if (i < Last)
                    {
                        FirstUp = Upsample[i];
                    }
                }
            }
            for (var i = Upsample.Length - 4; i < Upsample.Length; i++)
            {
                Upsample[i] = FirstUp;
            }
            return Upsample;
        }
    }
}
