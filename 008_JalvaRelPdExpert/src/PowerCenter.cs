/*
 * Holds one amplitude/phase centre with its range bounds and power figures, and formats it as
 * labelled text.
 */
using System.Linq;
using JalvaRel.Data;
using JalvaRel.PdExpert.Properties;

namespace JalvaRel.PdExpert
{
    public struct PowerCenter
    {
        public const double RANGE = 0.15;

        public double ActualAmpValue;
        public double Power;
        public double PowerInRange;
        public double From;
        public double To;
        public double Amp;
        public double Phase;

        public PowerCenter(double amp, double phase, double from, double to, double powerInRange, double power, double actualAmpValue)
        {
            this.ActualAmpValue = actualAmpValue;
            this.Power = power;
            this.PowerInRange = powerInRange;
            this.Amp = amp;
            this.Phase = phase;
            this.From = from;
            this.To = to;
        }
        
        public override string ToString()
        {
            // Phase gets one decimal, ActualAmpValue three and Amp five, From and To use default
            // formatting, and the two powers get three decimals, all in the current culture;
            // ToShortString below leaves out the powers.
            return string.Format("Ф: {0:0.0};\tА: {1:0.000} ({2:0.00000}) ({3} - {4});\tМощность четверти: P={5:0.000};\tP15={6:0.000}",
                Phase, ActualAmpValue, Amp, From, To, Power, PowerInRange);
            
        }

        public string ToShortString() {
            return string.Format("Ф: {0:0.0};\tА: {1:0.000} ({2:0.00000}) ({3} - {4});",
                Phase, ActualAmpValue, Amp, From, To);
        }
    }
}
