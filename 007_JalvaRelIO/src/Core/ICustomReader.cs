using System;
using System.Collections.Generic;
using Modbus.Device;

namespace JalvaRel.IO.Core
{
    public interface ICustomReader
    {
        /// <summary>
        /// Возвращает, или задает приоритет считывателя
        /// </summary>
        int Priority { get; set; }

        event ReaderErrorEventHandler Error;

        /// <summary>
        /// Each call targets one slave through the given master. Results and failures are also
        /// reported through the Result and Error events.
        /// </summary>
        ExecutionState Execute(byte slaveAddress, IExecutionContext context, ModbusMaster master);

        event ReaderResultEventHandler Result;
    }

    public interface ICustomReader<Tc, Tr> : ICustomReader
        where Tc : IExecutionContext where Tr : IExecutionResult
    {
        /// <summary>
        /// The typed overload narrows the context to Tc. Tr constrains the result type but appears
        /// in no member here.
        /// </summary>
        ExecutionState Execute(byte slaveAddress, Tc context, ModbusMaster master);
    }

    public interface IIgnoreByRegister
    {
        string[] SupportedTypes { get; }

        /// <summary>
        /// Возвращает адрес регистра, значение которого - индикатор игнорирования, либо 0
        /// </summary>
        ushort IgnoreRegister { get; }

        /// <summary>
        /// Возвращает список игнорируемых регистров
        /// </summary>
        /// <param name="ignoreRegisterValue">Занчение регистра игнорирования</param>
        IEnumerable<ushort> GetIgnoreList(ushort ignoreRegisterValue);
    }

    /// <summary>
    /// A struct, so a property set on a copy, such as one returned from a method, leaves the
    /// original untouched. The default value has GotResult false, DataSize 0 and Time equal to
    /// default(DateTime).
    /// </summary>
    public struct ExecutionState
    {
        /// <summary>
        /// Уже получен результат
        /// </summary>
        public bool GotResult { get; set; }
        private int _dataSize;
        /// <summary>
        /// Размер данных, в байтах
        /// </summary>
        public int DataSize { get => _dataSize; set => _dataSize = value; }

        private bool _isResultNew;
        /// <summary>
        /// Новый результат
        /// </summary>
        public bool IsResultNew { get => _isResultNew; set => _isResultNew = value; }
        private DateTime _time;
        /// <summary>
        /// Время исполнения команды
        /// </summary>
        public DateTime Time { get => _time; set => _time = value; }
        private F73.Function73ResultBlocks _blockResult;
        public F73.Function73ResultBlocks BlockResult { get => _blockResult; set => _blockResult = value; }
        private int _totalCount;
        public int TotalCount { get => _totalCount; set => _totalCount = value; }
    }

    public enum ModbusDefaultFunction
    {
        /// <summary>
        /// Holding registers, r/w
        /// </summary>
        HoldingRegisters,
        /// <summary>
        /// Input registers, r
        /// </summary>
        InputRegisters,
        /// <summary>
        /// Coils, r/w
        /// </summary>
        Coils,
        /// <summary>
        /// Discrete inputs, r
        /// </summary>
        DiscreteInputs
    }

    /// <summary>
    /// Режим состояния устройства
    /// </summary>
    public enum DeviceConditionMode
    {
        /// <summary>
        /// Все ОК
        /// </summary>
        Good,
        /// <summary>
        /// Есть ошибки
        /// </summary>
        GotErrors
    }

    /// <summary>
    /// Состояние устройства
    /// </summary>
    public struct DeviceCondition
    {
        /// <summary>
        /// Mode and Description can be set only here. Key stays writable, but as a struct field it
        /// changes only the copy being written.
        /// </summary>
        public DeviceCondition(DeviceConditionMode mode, string description, int key)
        {
            this._mode = mode;
            this._description = description;
            this._key = key;
        }

        private int _key;
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }

        private DeviceConditionMode _mode;
        public DeviceConditionMode Mode { get { return this._mode; } }

        string _description;
        public string Description { get { return this._description; } }

        public override string ToString()
        {
            // Formats as "5: text (GotErrors)".
            return string.Format("{0}: {1} ({2})", _key, _description, Mode);
        }
    }

    public class ReaderResultEventArgs : EventArgs
    {
        public ReaderResultEventArgs(IExecutionResult result)
        {
            Result = result;
        }

        public IExecutionResult Result { get; private set; }
    }

    public class ReaderErrorEventArgs
    {
        public ReaderErrorEventArgs(Exception exc)
        {
            Exception = exc;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// A delegate with the same name is also declared in JalvaRel.IO.F73. Code importing both
    /// namespaces must qualify it.
    /// </summary>
    public delegate void ReaderErrorEventHandler(object sender, ReaderErrorEventArgs e);
    public delegate void ReaderResultEventHandler(object sender, ReaderResultEventArgs e);
}
