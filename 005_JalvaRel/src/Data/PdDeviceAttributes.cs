/*
 * Groups per-device flags for a PD device: logarithmic scale preference, base RFM mode and its
 * data list, device id, acoustic PRPD and calculation mode. All of them are plain settable values.
 * The list starts empty and may be replaced as a whole.
 */
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public class PdDeviceAttributes
    {
        /// <summary>
        /// A byte-sized mode whose default value is Default, so new attributes start in that mode.
        /// </summary>
        public enum PDCalculationMode : byte
        {
            Default = 0,
            Window = 1,
        }
        private bool _preferLogarithmicScale;
        /// <summary>
        /// Starts as an empty list, so readers get a list, not null, until a caller assigns another
        /// value.
        /// </summary>
        private List<IBaseRfmData> _baseRfmData = new List<IBaseRfmData>();
        private bool _isBaseRfm;
        private long _deviceId;
        private bool _isAcousticPrpd;
        private PDCalculationMode _calculationMode;

        public bool PreferLogarithmicScale
        {
            get => _preferLogarithmicScale;
            set => _preferLogarithmicScale = value;
        }

        public List<IBaseRfmData> BaseRfmData
        {
            get => _baseRfmData;
            set => _baseRfmData = value;
        }

        public bool IsBaseRfm
        {
            get => _isBaseRfm;
            set => _isBaseRfm = value;
        }

        public long DeviceId
        {
            get => _deviceId;
            set => _deviceId = value;
        }

        public bool IsAcousticPrpd
        {
            get => _isAcousticPrpd;
            set => _isAcousticPrpd = value;
        }

        public PDCalculationMode CalculationMode
        {
            get => _calculationMode;
            set => _calculationMode = value;
        }
    }
}
