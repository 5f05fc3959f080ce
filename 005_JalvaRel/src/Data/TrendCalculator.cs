/*
 * Keeps smoothed trend statistics for one series, one call per new point. AvgTrendCalc folds the
 * point into a short running value Avg1 and into four longer averages whose windows grow with
 * elapsed X up to the MaxLimit caps. It keeps a running deviation in Sigma, then derives ratios
 * between the averages. All state lives in the caller's ref variables, so the same set must be
 * passed on every call; PrevXValue and PrevYValue are only read, never updated. dBScale selects
 * plain or decibel ratios.
 */
using System;
using JalvaRel.Data.VMD10;
using static JalvaRel.Data.TrendCalculator.DefineConstants;

namespace JalvaRel.Data
{
    public static class TrendCalculator
    {
        /// <summary>
        /// Returns 1 when the point was folded in and 0 when it was skipped. A point is skipped
        /// when the value and all averages are near zero, or when it is an isolated spike. A skip
        /// leaves Sigma, cnt365 and the averages as they were, but the k ratios are still
        /// recomputed from them.
        /// </summary>
        public static uint AvgTrendCalc(
        ref double XStart,
        ref double XValue,
        ref double YValue,
        ref double PrevXValue,
        ref double PrevYValue,
        ref double Avg1,
        ref double Avg3,
        ref double Avg10,
        ref double Avg30,
        ref double Avg365,
        ref double k1030,
        ref double k10365,
        ref double k30365,
        ref double k110,
        ref double k330,
        ref double Sigma,
        ref uint cnt1,
        ref uint cnt365,
        uint dBScale,
        double ZeroValue = 0.0001)
        {
            double u, v, w, s;
            uint lim0, lim1, lim2, lim3;
            uint valid_val = 0;
            uint fl10, skp10;
            uint skp10_curr = 0;
            uint skp10_prev = 0;
            // w starts as the Avg1 from before this call, so the longer averages are fed the
            // previous smoothed value rather than the raw YValue and trail Avg1 by one update;
            // k110 uses whatever w holds at the end.
            w = Avg1;

            if ((System.Math.Abs(YValue) > ZeroValue) || (Avg1 > ZeroValue) || (Avg3 > ZeroValue)
            || (Avg10 > ZeroValue) || (Avg30 > ZeroValue) || (Avg365 > ZeroValue))
            {
                valid_val = 1;
                if (cnt365 == 0)
                {
                    Sigma = YValue;
                };
                // Running deviation: the old variance times the old count, plus the squared
                // distance of the new point from Avg365, divided by the new count. For cnt365 = 3,
                // Sigma = 2, YValue = 10 and Avg365 = 6 this is (4*3 + 16) / 4 = 7, so v is about
                // 2.646.
                v = Sigma * Sigma * cnt365;
                u = YValue - Avg365;
                v += u * u;
                v = v / (cnt365 + 1);
                v = System.Math.Pow(v, 0.5);
                // s keeps the unclamped value that becomes Sigma; the 0.1 floor only feeds the 3v
                // spike threshold.
                s = v;
                if (v < 0.1)
                {
                    v = 0.1f;
                };
                // Counts whole X units since XStart, with 0 counted as 1. Each lim is min(elapsed,
                // MaxLimitN), so at elapsed = 5, lim0 = 3 and the other three are 5.
                var elapsed = (int)XValue - (int)XStart;
                if (elapsed == 0) elapsed = 1;
                if (elapsed < MaxLimit0) lim0 = (uint)elapsed;
                else lim0 = MaxLimit0;
                if (elapsed < MaxLimit1)
                {
                    lim1 = (uint)elapsed;
                    fl10 = 0;
                }
                else
                {
                    // From elapsed = MaxLimit1 on, a point counts as a spike when it is at most
                    // one X unit after the previous point and exceeds Avg10 + 3v; PrevYValue gets
                    // the same test.
                    lim1 = MaxLimit1;
                    fl10 = 1;
                    if ((((int)XValue - (int)PrevXValue) <= 1) && (PrevYValue > (Avg10 + 3 * v)))
                    {
                        skp10_prev = 1;
                    }
                    else
                    {
                        skp10_prev = 0;
                    }
                    if ((((int)XValue - (int)PrevXValue) <= 1) && (YValue > (Avg10 + 3 * v)))
                    {
                        skp10_curr = 1;
                    }
                    else
                    {
                        skp10_curr = 0;
                    }
                }
                if (elapsed < MaxLimit2) lim2 = (uint)elapsed;
                else lim2 = MaxLimit2;
                if (elapsed < MaxLimit3) lim3 = (uint)elapsed;
                else lim3 = MaxLimit3;
                if (cnt365 != 0)
                {
                    // Only a spike that follows a non-spike is rejected; a second spike in a row
                    // is accepted, so a lasting jump enters the averages after one skipped point.
                    if ((fl10 != 0) && (skp10_curr != 0) && (skp10_prev == 0))
                    {
                        valid_val = 0;
                    }
                    else
                    {
                        // Capped running mean: lim = 5, Avg365 = 6 and w = 12 give (30 + 12) / 6 =
                        // 7. Once lim sits at its cap, the weight of w stays at 1/(cap+1).
                        Avg3 = (Avg3 * lim0 + w) / (lim0 + 1);
                        Avg10 = (Avg10 * lim1 + w) / (lim1 + 1);
                        Avg30 = (Avg30 * lim2 + w) / (lim2 + 1);
                        Avg365 = (Avg365 * lim3 + w) / (lim3 + 1);
                        // This re-tests the raw X difference, so the 0-to-1 substitution above
                        // does not apply. From one whole unit on, Avg1 = (Avg1 + 3*YValue) / 4, so
                        // 4 and 8 give 7, and cnt1 restarts at 1. Before that, Avg1 is the plain
                        // mean of the points: a mean of 4 over 2 points plus 7 gives 5.
                        if (((int)XValue - (int)XStart) >= 1)
                        {
                            Avg1 = (Avg1 + YValue * 3) / 4;
                            cnt1 = 1;
                        }
                        else
                        {
                            Avg1 = Avg1 * cnt1 + YValue;
                            cnt1 += 1;
                            Avg1 = Avg1 / cnt1;
                        };
                        w = Avg1;
                    };
                }
                else
                {
                    // The first accepted point seeds every average with YValue, so all ratios
                    // start at 1.
                    Avg1 = YValue;
                    Avg3 = YValue;
                    Avg10 = YValue;
                    Avg30 = YValue;
                    Avg365 = YValue;
                    cnt1 = 1;
                    w = Avg1;
                };
                // Only accepted points advance Sigma and cnt365, so a rejected spike does not
                // widen the next threshold.
                if (valid_val != 0)
                {
                    Sigma = s;
                    cnt365 += 1;
                };
            };
            // With dBScale == 1 the averages are treated as decibels and a difference becomes a
            // power ratio, so a 3 dB gap gives 10^0.3, about 1.995. Otherwise the ratio is a plain
            // quotient. A denominator within ZeroValue of zero gives 0.
            if (System.Math.Abs(Avg10) > ZeroValue)
            {
                if (dBScale == 1)
                {
                    k110 = System.Math.Pow(10, (w - Avg10) / 10);
                }
                else
                {
                    k110 = w / Avg10;
                }
            }
            else
            {
                k110 = 0;
            };
            if (System.Math.Abs(Avg30) > ZeroValue)
            {
                if (dBScale == 1)
                {
                    k330 = System.Math.Pow(10, (Avg3 - Avg30) / 10);
                    k1030 = System.Math.Pow(10, (Avg10 - Avg30) / 10);
                }
                else
                {
                    k330 = Avg3 / Avg30;
                    k1030 = Avg10 / Avg30;
                }
            }
            else
            {
                k1030 = 0;
            };
            if (System.Math.Abs(Avg365) > ZeroValue)
            {
                if (dBScale == 1)
                {
                    k10365 = System.Math.Pow(10, (Avg10 - Avg365) / 10);
                    k30365 = System.Math.Pow(10, (Avg30 - Avg365) / 10);
                }
                else
                {
                    k10365 = Avg10 / Avg365;
                    k30365 = Avg30 / Avg365;
                }
            }
            else
            {
                k10365 = 0;
                k30365 = 0;
            };


            return valid_val;
        }

		/// <summary>
		/// Imported by the static using at the top; AvgTrendCalc reads MaxLimit0 to MaxLimit3 from
		/// here.
		/// </summary>
		internal static class DefineConstants
		{
			//hard constants
			/*-------------------------------------*/
			public const int LIBUSB_PATH_MAX = 512;
            public const int USB_CLASS_PER_INTERFACE = 0; /* For DeviceClass, InterfaceClass and the bDeviceClass of the device descriptor*/
            public const int USB_CLASS_AUDIO = 1;
            public const int USB_CLASS_COMM = 2;
            public const int USB_CLASS_HID = 3;
            public const int USB_CLASS_PRINTER = 7;
            public const int USB_CLASS_MASS_STORAGE = 8;
            public const int USB_CLASS_HUB = 9;
            public const int USB_CLASS_DATA = 10;
            public const int USB_CLASS_VENDOR_SPEC = 255;
            /* Descriptors*/
            public const int USB_DT_DEVICE = 0x01;
            public const int USB_DT_CONFIG = 0x02;
            public const int USB_DT_STRING = 0x03;
            public const int USB_DT_INTERFACE = 0x04;
            public const int USB_DT_ENDPOINT = 0x05;

            public const int USB_DT_HID = 0x21;
            public const int USB_DT_REPORT = 0x22;
            public const int USB_DT_PHYSICAL = 0x23;
            public const int USB_DT_HUB = 0x29;

            /* Descriptor sizes per descriptor type*/
            public const int USB_DT_DEVICE_SIZE = 18;
            public const int USB_DT_CONFIG_SIZE = 9;
            public const int USB_DT_INTERFACE_SIZE = 9;
            public const int USB_DT_ENDPOINT_SIZE = 7;
            public const int USB_DT_ENDPOINT_AUDIO_SIZE = 9;
            public const int USB_DT_HUB_NONVAR_SIZE = 7;

            public const int USB_MAXENDPOINTS = 32;
            /* ... and endpoint addressing byte */
            public const int USB_ENDPOINT_ADDRESS_MASK = 0x0f;
            public const int USB_ENDPOINT_DIR_MASK = 0x80;
            /* ... and endpoint type*/
            public const int USB_ENDPOINT_TYPE_MASK = 0x03;
            public const int USB_ENDPOINT_TYPE_CONTROL = 0x00;
            public const int USB_ENDPOINT_TYPE_ISOCHRONOUS = 0x01;
            public const int USB_ENDPOINT_TYPE_BULK = 0x02;
            public const int USB_ENDPOINT_TYPE_INTERRUPT = 0x03;

            /* Interfaces*/
            public const int USB_MAXINTERFACES = 32;
            public const int USB_MAXALTSETTING = 128;    /* Hard limit*/

            public const int USB_MAXCONFIG = 8;
            public const int USB_REQ_GET_STATUS = 0x00;
            public const int USB_REQ_CLEAR_FEATURE = 0x01;
            public const int USB_REQ_SET_FEATURE = 0x03;
            public const int USB_REQ_SET_ADDRESS = 0x05;
            public const int USB_REQ_GET_DESCRIPTOR = 0x06;
            public const int USB_REQ_SET_DESCRIPTOR = 0x07;
            public const int USB_REQ_GET_CONFIGURATION = 0x08;
            public const int USB_REQ_SET_CONFIGURATION = 0x09;
            public const int USB_REQ_GET_INTERFACE = 0x0A;
            public const int USB_REQ_SET_INTERFACE = 0x0B;
            public const int USB_REQ_SYNCH_FRAME = 0x0C;
            public const int USB_RECIP_DEVICE = 0x00;
            public const int USB_RECIP_INTERFACE = 0x01;
            public const int USB_RECIP_ENDPOINT = 0x02;
            public const int USB_RECIP_OTHER = 0x03;
            public const int USB_ENDPOINT_IN = 0x80;
            public const int USB_ENDPOINT_OUT = 0x00;

            public const int USB_ERROR_BEGIN = 500000;
            public const int LIBUSB_HAS_INSTALL_SERVICE_NP = 1;
            public const int LIBUSB_HAS_UNINSTALL_SERVICE_NP = 1;
            public const int LIBUSB_HAS_INSTALL_DRIVER_NP = 1;
            public const int LIBUSB_HAS_TOUCH_INF_FILE_NP = 1;
            public const int LIBUSB_HAS_INSTALL_NEEDS_RESTART_NP = 1;
            public const int LIBUSB_HAS_INSTALL_NP = 1;
			/*--------------------------------------------------------- */

			public const int MaxBackDays = 90;  //Max delta количество хранимых дней (если в DB раньше, берётся 1/4 значение
			public const int DeltaValue = 3;    //(k,k^2) SquareNormalDistribution.png
			public const int SkipMark = -10000; //Метка пропуска - если наблюдений нет или не учитывалось
			public const int MinPoints = 6;     //min количество точек для расчетов
			public const double MinAveragedValue = 0.2; //Min усредненное текущее значение деления
			/// <summary>
			/// Window caps: Avg3, Avg10, Avg30 and Avg365 weight their old value by at most 3, 10,
			/// 30 and 365; MaxLimit1 also switches the spike test on.
			/// </summary>
			public const int MaxLimit0 = 3;
			public const int MaxLimit1 = 10;  //Skip 10min if YValue greater than (Xi-1) более 3 сигма
			public const int MaxLimit2 = 30;
			public const int MaxLimit3 = 365;
		}
    }
}
