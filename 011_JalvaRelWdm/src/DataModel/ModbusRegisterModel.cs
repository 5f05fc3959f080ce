/*
 * Maps a signal template onto a block of Modbus register addresses and holds each register's live
 * value for display. GetModbusRegisters builds one model per template signal at startAddress plus
 * that signal's offset. It then appends one more register at offset 99, titled by the shared
 * static TimeoutRegister. ReadGroup sorts each register into Unavailable, Regular or Additinal,
 * using IsAvailable and that offset. The Value setter raises change notifications and stamps
 * LastChange, which JustUpdated compares against the clock.
 */
using JalvaRel.BLE.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Wdm.DataModel
{
    public class ModbusRegisterModel : BaseModel
    {
        /// <summary>
        /// Shared by every instance. GetModbusRegisters reads it as the title of the appended
        /// offset-99 register, so it must be set before any register list is built.
        /// </summary>
        public static string TimeoutRegister { get; set; }

        private double _value;
        private bool _valueVisisble;
        private bool _isAvailable = true;

        public DateTime LastChange { get; set; } = DateTime.MinValue;

        public ModbusRegisterModel(Signal source, int address, int startAddress)
        {
            StartAddress = startAddress;
            Source = source;
            Address = address;
        }

        public int StartAddress { get; }

        /// <summary>
        /// False only for the register whose address is exactly StartAddress + 99, which is the one
        /// GetModbusRegisters appends. With start 10000 it is false at 10099 and true at 10003.
        /// </summary>
        public bool IsTemplateAddress
        {
            get
            {
                return Address != StartAddress + 99;
            }
        }

        public ModbusReadGroup ReadGroup
        {
            get
            {
                // Availability is tested before the address, so a disabled offset-99 register
                // reports Unavailable rather than Additinal.
                if (!IsAvailable)
                    return ModbusReadGroup.Unavailable;

                if (IsTemplateAddress)
                    return ModbusReadGroup.Regular;

                return ModbusReadGroup.Additinal;
            }
        }

        public static List<ModbusRegisterModel> GetModbusRegisters(SignalGroup template, int startAddress)
        {
            List<ModbusRegisterModel> result = new List<ModbusRegisterModel>();
            // Ordering by signal offset makes the list run in ascending register address. With
            // startAddress 10000, a signal at offset 3 lands at 10003.
            foreach (var signal in template.Items.OrderBy(i => i.Address))
            {
                var regModel = new ModbusRegisterModel(signal, startAddress + signal.Address, startAddress);
                result.Add(regModel);
            }

            ushort onlineAddress = (ushort)(startAddress + 99);

            result.Add(new ModbusRegisterModel(new Signal() { Title = ModbusRegisterModel.TimeoutRegister, Address = 99 }, onlineAddress, startAddress));

            return result;
        }

        public int NumberOfRegisters
        {
            get
            {
                // Float, UInt32 and Int32 span two 16-bit registers; 16-bit types and any other
                // type span one.
                switch (Source.DataType)
                {
                    case SignalDataType.Float:
                    case SignalDataType.UInt32:
                    case SignalDataType.Int32:
                        return 2;
                    case SignalDataType.UInt16:
                    case SignalDataType.Int16:
                    default:
                        return 1;
                }
            }
        }

        public UInt16 SourceAddress
        {
            get
            {
                return Source.Address;
            }
        }

        public Signal Source { get; }

        public string Name
        {
            get
            {
                return Source.Title;
            }
        }

        public int Address { get; }

        public int DisplayAddress
        {
            get
            {
                // One-based form of the zero-based Address, so 10003 is shown as 10004.
                return Address + 1;
            }
        }

        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                _isAvailable = value;
                OnPropertyChanged(nameof(IsAvailable));
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                ValueVisisble = true;

                // Setting an equal value still makes the value visible and raises JustUpdated, but
                // it leaves LastChange alone, so the two-second window is not renewed.
                if (_value == value)
                {
                    OnPropertyChanged(nameof(JustUpdated));
                    return;
                }
                _value = value;

                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(DisplayValue));
                LastChange = DateTime.Now;
                OnPropertyChanged(nameof(JustUpdated));
            }
        }

        public bool ValueVisisble
        {
            get
            {
                return _valueVisisble;
            }
            set
            {
                if (_valueVisisble == value)
                    return;
                _valueVisisble = value;
                OnPropertyChanged(nameof(ValueVisisble));
            }
        }

        public bool JustUpdated
        {
            get
            {
                // True for two seconds after the last real change. Because LastChange starts at
                // DateTime.MinValue, this stays false until a first differing value arrives.
                return (DateTime.Now - LastChange).TotalSeconds < 2;
            }
        }

        public string DisplayValue
        {
            get
            {
                if (!string.IsNullOrEmpty(Source.Units))
                    return string.Format("{0} {1}", Value, Source.Units);
                else
                    return string.Format("{0}", Value);
            }
        }

        public override string ToString()
        {
            return $"{Name}: {Value:0.000}";
        }

        /// <summary>
        /// The scale factor is rounded to six decimal places; B is passed through unrounded.
        /// </summary>
        public double A => Math.Round(Source.A, 6);

        public double B => Source.B;

        public string Type => Source.DataType.ToString().ToUpperInvariant();
    }
}
