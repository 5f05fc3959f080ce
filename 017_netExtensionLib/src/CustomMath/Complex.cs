namespace netExtensionLib.CustomMath
{
    /// <summary>
    /// A complex number for the FFT: real and imaginary parts and the magnitude.
    /// </summary>
    public struct Complex
    {
        public double Re;
        public double Im;

        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }

        public double Magnitude => System.Math.Sqrt(Re * Re + Im * Im);
    }
}
