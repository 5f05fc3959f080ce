/*
 * Holds a matrix as a sparse list of cells, each an X/Y index with a count, together with
 * per-channel metadata such as amplitude range, sensitivity, phase and measurement type. Each
 * matrix is created for a MatrixCollection owner and keeps it for its lifetime. Clone copies the
 * metadata and either shares or filters the item list. Two properties derive values:
 * ChannelPhaseUser falls back to ChannelPhase on first read, and setting IsHf picks a measurement
 * type only while it is still DEFAULT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data.CommonDataModel;

namespace JalvaRel.Data
{
    /// <summary>
    /// One stored cell of the matrix; MatrixCollection.Join drops cells whose count is zero and
    /// indexes a dense array with X below Mx and Y below My.
    /// </summary>
    public struct DevicePdMatrixItem
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Count { get; set; }
    }

    public class DevicePdMatrix : IPdMatrix
    {
        /// <summary>
        /// The Items setter replaces this list wholesale, so a clone made with a null selector
        /// holds this very list instance.
        /// </summary>
        private List<DevicePdMatrixItem> _items = new List<DevicePdMatrixItem>();
        /// <summary>
        /// UNDEFINED means no user choice yet; the ChannelPhaseUser getter replaces it with
        /// ChannelPhase on first read.
        /// </summary>
        private ChannelPhase _channelPhaseUser = ChannelPhase.UNDEFINED;
        private MeasurementType _measurementType = MeasurementType.DEFAULT;
        private double _sens = 1d;
        private ChannelPhase _channelPhase;
        private bool _isHf;

        public FlyTimeMatrix FlyMap { get; set; }

        public float? ActualPulseCount { get; set; }

        public bool Reconstructed { get; set; }

        public ExpertUsage Usage { get; set; } = ExpertUsage.Undefined;

        /// <summary>
        /// Owner has a private setter and is set only here, so the matrix stays bound to this
        /// collection; Clone hands the same owner to the copy.
        /// </summary>
        public DevicePdMatrix(MatrixCollection owner)
        {
            Owner = owner;
        }

        public bool RearrangePrpdAtDisplay { get; set; }

        /// <summary>
        /// Grid size: Join sizes its dense array as Mx by My and maps amplitudes onto rows 0 to
        /// My-1.
        /// </summary>
        public int Mx { get; set; }
        public int My { get; set; }
        public List<DevicePdMatrixItem> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        public ChannelPhase ChannelPhase
        {
            get { return _channelPhase; }
            set { _channelPhase = value; }
        }
        public ChannelPhase ChannelPhaseUser
        {
            get
            {
                // Lazy fallback that sticks: after one read while unset, the current ChannelPhase
                // is stored, so a later change of ChannelPhase no longer shows here unless
                // UNDEFINED is assigned again.
                if (_channelPhaseUser == ChannelPhase.UNDEFINED)
                    _channelPhaseUser = _channelPhase;
                return _channelPhaseUser;
            }
            set
            {
                _channelPhaseUser = value;
            }
        }
        public double RatedVoltage { get; set; }
        public double Freq { get; set; }
        public int Channel { get; set; }
        public bool IsEnabled { get; set; }

        public double MeasurementLenght { get; set; }

        public bool IsHf
        {
            get
            {
                return _isHf;
            }
            set
            {
                _isHf = value;
                // The type is derived only while it is DEFAULT, so the first IsHf assignment picks
                // HF or UHF and later IsHf changes leave it alone; an explicit MeasurementType set
                // beforehand is kept.
                if (MeasurementType == MeasurementType.DEFAULT)
                {
                    if (_isHf)
                        _measurementType = MeasurementType.HF;
                    else
                        _measurementType = MeasurementType.UHF;
                }
            }
        }

        public double? NoiseLevelUser { get; set; }

        public MeasurementType MeasurementType
        {
            get
            {
                return _measurementType;
            }
            set
            {
                _measurementType = value;
            }
        }
        public double Q02mV { get; set; }

        public double PDI { get; set; }

        public double Amplitude { get; set; }

        public double Energy { get; set; }

        /// <summary>
        /// MinAmp and MaxAmp give the amplitude range spread over Y rows 0 to My-1; Join widens
        /// this range and rebins the cells.
        /// </summary>
        public double MinAmp { get; set; }

        public double MaxAmp { get; set; }

        public double Sens
        {
            get
            {
                return _sens;
            }
            set
            {
                _sens = value;
            }
        }

        public double ChannelShift { get; set; }

        public double? AdditionalShift { get; set; }

        public MatrixCollection Owner { get; private set; }

        public string Class { get; set; }

        public ExpertThreshold Threshold { get; set; }
        public TransportMatrix TransportMatrixSource { get; set; }
        public bool LogarithmicConversionApplied { get; set; }

        public IPdMatrix Clone(Func<DevicePdMatrixItem, bool> itemSelector)
        {
            // FlyMap and TransportMatrixSource are assigned by reference, so the copy shares those
            // objects. Reading ChannelPhaseUser here fixes an unset user phase to ChannelPhase on
            // the source as well. IsHf is set before MeasurementType, so the explicit type
            // assignment after it wins over the one IsHf derives.
            var clone = new DevicePdMatrix(Owner)
            {
                RearrangePrpdAtDisplay = RearrangePrpdAtDisplay,
                AdditionalShift = AdditionalShift,
                Amplitude = Amplitude,
                Channel = Channel,
                ChannelPhase = ChannelPhase,
                ChannelPhaseUser = ChannelPhaseUser,
                ChannelShift = ChannelShift,
                Energy = Energy,
                Freq = Freq,
                IsEnabled = IsEnabled,
                IsHf = IsHf,
                MaxAmp = MaxAmp,
                MeasurementLenght = MeasurementLenght,
                MeasurementType = MeasurementType,
                MinAmp = MinAmp,
                Mx = Mx,
                My = My,
                NoiseLevelUser = NoiseLevelUser,
                PDI = PDI,
                Q02mV = Q02mV,
                RatedVoltage = RatedVoltage,
                Sens = Sens,
                Usage = Usage,
                FlyMap = FlyMap,
                TransportMatrixSource = TransportMatrixSource,
                LogarithmicConversionApplied = LogarithmicConversionApplied
            };
            // A null selector shares the list itself, so later changes to either matrix's items,
            // such as Join's Clear and Add, show in both. A selector instead fills the clone's own
            // fresh list with the matching cells.
            if (itemSelector == null)
            {
                clone.Items = Items;
            }
            else
            {
                clone.Items.AddRange(Items.Where(itemSelector));
            }
            // The threshold is copied into a new object with all three values, so editing the
            // clone's threshold leaves the source unchanged; a null threshold stays null.
            if (Threshold != null)
            {
                clone.Threshold = new ExpertThreshold
                {
                    Amp = Threshold.Amp,
                    AmpExtra = Threshold.AmpExtra,
                    Count = Threshold.Count
                };
            }
            return clone;
        }
    }
}
