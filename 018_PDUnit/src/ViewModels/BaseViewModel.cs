/*
 * Defines a bindable measured parameter with display limits and an averaging buffer, plus string
 * helpers that fit numbers into four or five characters. Readings are added with SetValue and
 * published with SetValueChanged, whose Text comes from RoundOneDigit. Min and Max start as NaN,
 * meaning no limit yet.
 */
using JalvaRel.SharedControls;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace PDUnit.ViewModels
{
    class CpmplexParameter : BaseViewModel
    {
        public double BufferMin { get; set; } = 1;
        private double _min = double.NaN;
        public double Min
        {
            get => _min;
            set => SetProperty(ref _min, value);
        }
        private double _max = double.NaN;
        public double Max
        {
            get => _max;
            set
            {
                // NaN never equals itself, so assigning NaN when Max is already NaN still raises
                // both notifications.
                if (_max == value)
                {
                    return;
                }
                _max = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(TMax));
            }
        }
        public string TMax => Round(_max).ToString();
        /// <summary>
        /// A magnitude below 1 keeps two decimals, above 10 none, and otherwise one. For example,
        /// 0.456 gives 0.46, 5.67 gives 5.7 and 12.6 gives 13.
        /// </summary>
        private double Round(double value)
        {
            if (Math.Abs(value) < 1)
            {
                return Math.Round(value, 2);
            }
            else if (Math.Abs(value) > 10)
            {
                return Math.Round(value);
            }
            return Math.Round(value, 1);
        }
        public double BufferMax { get; set; }
        /// <summary>
        /// Capacity is five times FeatureModeAccumulation, with a minimum of 2, read once at
        /// construction. For example, 3 gives 15 and 0 gives 2.
        /// </summary>
        private ReadingBuffer _value = new ReadingBuffer(Math.Max(2, AppSettings.Default.FeatureModeAccumulation * 5));
        public void CkearAverage()
        {
            _value.Clear();
        }
        public double Value => _value.Value;
        /// <summary>
        /// SetValue adds a reading without notifying, so call this afterwards to publish Value and
        /// refresh Text.
        /// </summary>
        public void SetValueChanged()
        {
            OnPropertyChanged(nameof(Value));
            Text = _value.Value.RoundOneDigit();
        }
        public void SetValue(double value)
        {
            _value.Add(value);
        }
        private string _text = "0";
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }
    }
    public static class RoundTools
    {
        /// <summary>
        /// Formats with five decimals, cuts the result to charCount characters, truncating rather
        /// than rounding, and drops a trailing separator in either culture's form. For example,
        /// 3.14159 gives 3.141 and 1234.5 gives 1234.
        /// </summary>
        public static string RoundLimit(this double value, int charCount = 5)
        {
            var text = value.ToString("0.00000");
            return text.Substring(0, Math.Min(text.Length, charCount)).TrimEnd('.').TrimEnd(',');
        }
        public static string SmartRoundFixed(this double value)
        {
            // From 100000 (or from -10000 when negative) five characters cannot hold the integer part.
            if (value >= 100000 || value <= -10000)
            {
                // The cast truncates toward zero, so 123456.9 gives 123456.
                return ((int)value).ToString();
            }
            return value.RoundLimit();
        }
        public static string SmartRoundFixedFour(this double value)
        {
            // From 10000 (or from -1000 when negative) the integer part is shown whole, because
            // four characters could not hold it.
            if (value >= 10000 || value <= -1000)
            {
                return ((int)value).ToString();
            }
            return value.RoundLimit(4);
        }
        public static string RoundOneDigit(this double value)
        {
            // Gives the same output as SmartRoundFixedFour. For example, 12.345 gives 12.3 and
            // 999.99 gives 999.
            return value.SmartRoundFixedFour();
        }
    }
}
