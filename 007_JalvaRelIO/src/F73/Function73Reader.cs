/*
 * Reads and writes device data over Modbus with a custom function-73 message, combined with plain
 * holding-register reads and writes that select records and report readiness. Execute first reads
 * four status registers at 32000. A status of 1 runs the register-driven path (ReadCRC,
 * ReadComplexConfig, ReadComplexSignal), a status of 2 runs F73V2Handler, and the condition's
 * command picks settings (1) or data (4). Each chunked read or write made in this class goes
 * through the private ExecuteCommand overloads, which set offset, record number and requested size
 * on a clone of an F73Data context and send it as an F73Command. Results and progress leave
 * through OnResult, OnError and the ProgressChanged event. _lastSucess, the retry flag and
 * ReconnectHandler last for one call only, and Execute clears them in its finally block.
 */
using JalvaRel.Data;
using JalvaRel.IO.Core;
using JalvaRel.IO.F73V2;
using Modbus.Custom;
using Modbus.Device;
using Modbus.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JalvaRel.IO.Readers;

namespace JalvaRel.IO.F73
{
    /// <summary>
    /// Модбас функция 73 = 0x49
    /// </summary>
    public sealed class Function73Reader : BaseReader<F73ExecutionCondition, Function73Result>
    {
        /// <summary>
        /// Через этот мастер протокол читает данные (если необходимо отправить внеочередной запрос)
        /// </summary>
        public ModbusMaster CurrentMaster { get; set; }

        /// <summary>
        /// Количество байт, запрашиваемых за 1 итерацию
        /// Если null - то ограничено длиной буфера
        /// </summary>
        public static int? ForceBlockSize { get; set; }

        /// <summary>
        /// Основной метод чтения через протокол Modbus функция F73
        /// </summary>
        /// <param name="slaveAddress">Адрес слейва</param>
        /// <param name="condition">Условия выполнения</param>
        /// <param name="master">Modbus мастер</param>
        /// <returns>Состояние выполнения</returns>
        public override ExecutionState Execute(byte slaveAddress, F73ExecutionCondition condition, ModbusMaster master)
        {
            // Execute sets CurrentMaster before any I/O, and a reconnect replaces it later. A null
            // condition returns the fresh ExecutionState without touching the device, but the
            // finally block still clears the per-call retry state.
            var result = new ExecutionState();
            CurrentMaster = master;

            try
            {
                if (condition == null)
                    return result;

                // contextData is the template for every request in this call; ExecuteCommand sets
                // Offset, RecNum and RecvSize on a clone of it for each request.
                var contextData = new F73Data(condition.Command73, 0, 0, 0, condition.SendData);
                // The four registers read from 32000 are used again later: [0] is the status that
                // picks the protocol path, [2] is the configuration length that ReadComplexConfig
                // uses, and [3] is the highest record number that ReadComplexSignal reads up to. A
                // short reply ends the call with the default result.
                var readData = master.ReadHoldingRegisters(slaveAddress, 32000, 4);
                if (readData.Length != 4)
                {
                    return result;
                }
                var status = readData[0];
                // Only statuses 1 and 2 are handled; any other value returns result unchanged and
                // raises no error.
                switch (status)
                {
                    case 1:
                        {
                            result.GotResult = true;
                            // Command 1 reads settings and command 4 reads data records; any other
                            // command only leaves GotResult set.
                            switch (contextData.Command)
                            {
                                case 1://Настройки
                                    {
                                        // прочитать CRC конфигурации
                                        int configCrc = ReadCRC(slaveAddress, master);

                                        // The config is downloaded only when the device CRC
                                        // differs from the caller's ConfigCrc. An equal CRC leaves
                                        // IsResultNew unset and publishes nothing, so passing back
                                        // the ConfigCrc of an earlier Function73Result skips an
                                        // unchanged config.
                                        if (configCrc != condition.ConfigCrc)
                                        {
                                            // readData is the status block read above, and its [2]
                                            // sets how many bytes are fetched. ReadComplexConfig
                                            // returns an empty array when a chunk fails three
                                            // times; that is treated like null and nothing is
                                            // published.
                                            var config = ReadComplexConfig(slaveAddress, master, contextData, readData);
                                            if (config != null && config.Length > 0)
                                            {
                                                result.IsResultNew = true;
                                                // The published result carries the CRC just read, so
                                                // a later call that passes it back as ConfigCrc gets
                                                // a match.
                                                OnResult(new Function73Result()
                                                {
                                                    Master = master,
                                                    Tag = condition.Tag,
                                                    ConfigCrc = configCrc,
                                                    Config = config
                                                });
                                            }
                                        }
                                    }
                                    break;
                                case 4://Данные
                                    {
                                        // Seeding _lastSucess with the requested start gives a
                                        // resume point even when a failure comes before any record
                                        // is published; ReadComplexSignal moves it forward after
                                        // each published record.
                                        _lastSucess = condition.From;

                                        int attempt = 0;

                                        // The first read uses the caller's From; only an exception
                                        // leads into the reconnect loop below.
                                        try
                                        { 
                                            result = ReadComplexSignal(slaveAddress, condition.From, condition.ReadSignalCase, out var _, master, contextData, readData, condition.Tag);
                                        }
                                        catch
                                        {
                                            // attempt counts failures since the last successful
                                            // read; the first failure makes it 1.
                                            attempt++;

                                            // attStart marks the first failure, and the three-hour
                                            // limit below is measured from it, not from the latest
                                            // attempt.
                                            DateTime attStart = DateTime.Now;

                                            // Reconnect retries need all three conditions:
                                            // InfiniteRetries set for this call, a
                                            // ReconnectHandler, and a resume time. Otherwise the
                                            // exception is rethrown to the outer catch, which
                                            // reports it through OnError and returns the default
                                            // result.
                                            if (_infiniteRetries && ReconnectHandler != null && _lastSucess != null)
                                            {
                                                // The loop ends on success, on a Break reaction,
                                                // after more than three hours of failures, or when
                                                // IsAborted is set.
                                                while (!_isAborted)
                                                {
                                                    try
                                                    {
                                                        // The old master is disposed first, and a one-second
                                                        // pause separates it from asking for a new one.
                                                        DisposeMaster(master);

                                                        Thread.Sleep(1000);

                                                        // ReconnectHandler supplies the replacement master;
                                                        // if it throws, the catch below counts the failure
                                                        // and tries again after a second.
                                                        master = ReconnectHandler();

                                                        CurrentMaster = master;

                                                        ErrorHandlerAction reaction = ErrorHandlerAction.None;

                                                        // ReadErrorHandler is static, so one handler serves
                                                        // every reader, and it is asked only when attempt
                                                        // exceeds 3. Traced: the first failure sets attempt
                                                        // to 1, and each failed pass adds 1, so the fourth
                                                        // reconnect pass is the first to ask it.
                                                        if (ReadErrorHandler != null && attempt > 3)
                                                        {
                                                            reaction = ReadErrorHandler();
                                                        }

                                                        // Break returns the current result, and the finally
                                                        // block still clears the retry state.
                                                        if (reaction == ErrorHandlerAction.Break)
                                                        {
                                                            return result;
                                                        }
                                                        else
                                                        {
                                                            // off becomes ReadComplexSignal's startoffset. Skip
                                                            // adds 1 to the first record number the device
                                                            // reports, so that record is passed over; None and
                                                            // any other reaction start at the reported record.
                                                            ushort off = 0;

                                                            if (reaction == ErrorHandlerAction.Skip)
                                                                off = 1;

                                                            // Reading resumes from _lastSucess, the time of the
                                                            // last published record, and the original From is no
                                                            // longer used.
                                                            result = ReadComplexSignal(slaveAddress, _lastSucess.Value,
                                                                                     condition.ReadSignalCase, out var _, master, contextData, readData, condition.Tag, off);

                                                            // After a successful resumed read, attempt goes back
                                                            // to 0.
                                                            attempt = 0;

                                                            // Unless KeepMasterAliveOnReconnect is set, the
                                                            // reconnected master is disposed once the resumed
                                                            // read finishes.
                                                            if (!_keepMasterAliveOnReconnect)
                                                                DisposeMaster(master);
                                                        }
                                                        break;
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // Failures counted here include a throwing
                                                        // ReconnectHandler, a throwing ReadErrorHandler or a
                                                        // failed resumed read; each is reported through
                                                        // OnError before the time check.
                                                        attempt++;

                                                        OnError(ex);

                                                        //Дольше 3х часов - нет связи - сдаёмся
                                                        if ((DateTime.Now - attStart).TotalHours > 3)
                                                            break;
                                                        else
                                                            Thread.Sleep(1000);
                                                    }
                                                }
                                            }
                                            else
                                                throw;
                                        }
                                    }
                                    break;
                            }
                        }
                        break;
                    // Status 2 transfers through F73V2Handler instead of the register-driven
                    // chunks, but it reads the CRC the same way and compares it with ConfigCrc.
                    case 2:
                        {
                            switch (contextData.Command)
                            {
                                case 1://Настройки
                                    {
                                        // прочитать CRC конфигурации
                                        int configCrc = ReadCRC(slaveAddress, master);

                                        if (configCrc != condition.ConfigCrc)
                                        {
                                            // F73V2Handler.ReadConfig takes the place of
                                            // ReadComplexConfig here, and only a null config is
                                            // rejected, so an empty array would still be
                                            // published.
                                            var config = F73V2Handler.ReadConfig(slaveAddress, master);
                                            if (config != null)
                                            {
                                                result.IsResultNew = true;
                                                OnResult(new Function73Result()
                                                {
                                                    Master = master,
                                                    Tag = condition.Tag,
                                                    ConfigCrc = configCrc,
                                                    Config = config
                                                });
                                            }
                                        }
                                    }
                                    break;
                                case 4://Данные
                                    {
                                        // Only ReadSignalCase.ALL asks the handler for every
                                        // record. No reconnect loop wraps this path, so an
                                        // exception goes straight to the outer catch.
                                        result = HandleF73V2(slaveAddress, master, condition.From,
                                                            condition.ReadSignalCase == ReadSignalCase.ALL,
                                                            condition.Tag);
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception not handled above, including a rethrow from the data path, is
                // reported through OnError, and Execute still returns result as it stood.
                OnError(ex);
            }
            finally
            {
                // The resume point and retry settings last for one call. InfiniteRetries and
                // ReconnectHandler must be set again before each Execute, while
                // KeepMasterAliveOnReconnect and IsAborted are left as they are.
                _lastSucess = null;
                _infiniteRetries = false;
                this.ReconnectHandler = null;
            }

            return result;
        }

        public ExecutionState HandleF73V2(byte slaveAddress, ModbusMaster master, DateTime from,
                                          bool readAllData, object tag = null)
        {
            // GotResult starts true, and the group callback below fills in the rest as groups
            // arrive during ReadFrom.
            ExecutionState state = new ExecutionState()
            {
                GotResult = true
            };

            // The handler reports progress straight through OnProgressChanged and hands each
            // completed group to the lambda. The using block disposes the handler once ReadFrom
            // returns or throws.
            using (F73V2Handler handler = new F73V2Handler(null,
                                                            p => OnProgressChanged(p),
                                                            group =>
                                                            {
                                                                // ConvertF73V2Blocks always returns an object, so
                                                                // every group updates state and is published through
                                                                // OnResult.
                                                                var resultBlocks = ConvertF73V2Blocks(group, tag, master);

                                                                if (resultBlocks != null)
                                                                {
                                                                    // BlockResult and Time end up describing the last
                                                                    // group, while DataSize adds up the bytes of all
                                                                    // groups; groups of 100 and 250 bytes leave it at
                                                                    // 350.
                                                                    state.BlockResult = resultBlocks;
                                                                    state.IsResultNew = true;
                                                                    state.Time = resultBlocks.Time;
                                                                    state.DataSize += resultBlocks.Blocks.Sum(b => b.Data.Length);
                                                                }

                                                                OnResult(resultBlocks);

                                                            }))
            {
                // readAllData comes from ReadSignalCase.ALL in Execute. The state returned after
                // ReadFrom holds whatever the callbacks set.
                handler.ReadFrom(slaveAddress, master, from, readAllData, false);
            }

            return state;
        }

        private static Function73ResultBlocks ConvertF73V2Blocks(List<Tuple<stF73BlockInfo, byte[]>> group, object tag, ModbusMaster master)
        {
            // An empty group yields an object with no blocks and a default Time.
            var dtTotal = new Function73ResultBlocks()
            {
                Tag = tag,
                Master = master,
            };

            foreach (var dt in group)
            {
                // Time is overwritten for each tuple, so the result takes the time of the last
                // tuple, while each block keeps its own SaveTime. A nonzero BlockArchived marks
                // the block as archived.
                dtTotal.Time = dt.Item1.Time;
                dtTotal.Blocks.Add(
                    new F73Block(dt.Item2, dt.Item1.BlockId, dt.Item1.BlockArchived > 0)
                    {
                        SaveTime = dt.Item1.Time
                    });
            }

            return dtTotal;
        }

        /// <summary>
        /// Автоматическое переподключение
        /// </summary>
        public Func<ModbusMaster> ReconnectHandler { get; set; } = null;

        /// <summary>
        /// Обработчик ошибок чтения (retry, skip, break)
        /// </summary>
        public static Func<ErrorHandlerAction> ReadErrorHandler { get; set; }

        /// <summary>
        /// Бесконечные попытки прочитать данные при обрыве связи
        /// </summary>
        public bool InfiniteRetries
        {
            get => _infiniteRetries;
            set => _infiniteRetries = value;
        }

        /// <summary>
        /// В случае переподключения не пересоздавать интерфейс, а использовать старый
        /// </summary>
        public bool KeepMasterAliveOnReconnect
        {
            get => _keepMasterAliveOnReconnect;
            set => _keepMasterAliveOnReconnect = value;
        }

        /// <summary>
        /// Errors from Dispose are swallowed, so disposing a broken master during a reconnect
        /// cannot throw out of Execute's retry loop.
        /// </summary>
        private static void DisposeMaster(ModbusMaster master)
        {
            try
            {
                master.Dispose();
            }
            catch
            {

            }
        }

        /// <summary>
        /// _lastSucess is the resume point for reconnects. Execute seeds it with From,
        /// ReadComplexSignal sets it to each published record's time, and Execute's finally block
        /// resets it to null.
        /// </summary>
        private DateTime? _lastSucess;
        /// <summary>
        /// _infiniteRetries is cleared by Execute's finally block and whenever IsAborted is set.
        /// </summary>
        private bool _infiniteRetries;
        /// <summary>
        /// _keepMasterAliveOnReconnect is checked only after a successful resumed read in Execute,
        /// and nothing in this class resets it.
        /// </summary>
        private bool _keepMasterAliveOnReconnect;

        /// <summary>
        /// Считать CRC конфигурации
        /// </summary>
        /// <param name="slaveAddress">Адрес слейва</param>
        /// <param name="master">Modbus мастер</param>
        /// <returns>CRC</returns>
        public int ReadCRC(byte slaveAddress, ModbusMaster master)
        {
            // One register at 32004 holds the configuration CRC.
            var data = master.ReadHoldingRegisters(slaveAddress, 32004, 1);
            if (data.Length >= 1)
            {
                // The register value is raised by 0x10000, so results lie between 65536 and
                // 131071. A register of 0x1234 gives 0x11234, and a ConfigCrc outside that range,
                // such as 0, never matches, so Execute downloads the config.
                return data[0] + 0x10000;
            }
            // An empty reply throws; in Execute the outer catch reports it.
            throw new Exception("Invalid setup CRC!");
        }

        /// <summary>
        /// Тэг данного чтения (вернётся в Function73Result)
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Основной метод чтения конфигурации
        /// </summary>
        /// <param name="deviceAddr">Адрес slave'а</param>
        /// <param name="master">Мастер</param>
        /// <param name="context">Контекст, переменная Modbus_F73_Data (так как вычисляются длины из дочерних методов)</param>
        /// <param name="data">Данные, прочитанные из регистров после команды</param>
        /// <param name="progressHandler">Для отображения прогресса</param>
        public static byte[] ReadComplexConfig(byte deviceAddr,
                                               ModbusMaster master,
                                               F73Data context,
                                               ushort[] data,
                                               Action<double> progressHandler = null)
        {
            // With no positive ForceBlockSize, the requested size stays 0 and is passed on as
            // RecvSize. Unlike ReadComplexSignal, this method does not consult the transport's
            // FrameLimit.
            uint blockSize = 0;
            if (ForceBlockSize != null && ForceBlockSize > 0)
            {
                blockSize = (uint)ForceBlockSize;
            }

            // data[2] from the 32000 block gives the config length in bytes, at most 65535. A
            // length of 0 skips the loop and returns an empty buffer.
            ushort configLength = data[2];
            byte[] buffer = new byte[configLength];

            uint currentOffset = 0;
            // В результате должно получиться configLength считанных байт
            while (currentOffset < configLength)
            {
                byte[] readData = new byte[0];
                // A reply ends the attempts early only when it has no errors, echoes the requested
                // offset and carries bytes. Otherwise the request repeats after 100 ms, up to
                // three times.
                for (int i = 0; i < 3; i++)//Три попытки
                {
                    var result = ExecuteCommand(deviceAddr, master, context, 0, currentOffset, blockSize);

                    bool err = result.Data.Errors > 0;

                    readData = result.Data.Senddata;

                    if (!err && currentOffset == result.Data.Offset && readData.Length > 0)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }

                // After the attempts only emptiness is checked: a non-empty reply from the last
                // attempt is copied as it is, and an empty one abandons the config with an empty
                // array.
                if (readData.Length == 0)
                {
                    return new byte[] { };
                }

                // The last chunk may run past configLength, so the copy is clipped while
                // currentOffset still advances by the full reply. For 500 bytes read in 200-byte
                // replies the offsets are 0, 200 and 400; the third copy takes 100 bytes,
                // currentOffset reaches 600 and the loop ends.
                uint copyLength = (uint)readData.Length;
                if ((currentOffset + readData.Length) > configLength)
                {
                    copyLength = configLength - currentOffset;
                }

                Array.Copy(readData, 0, buffer, currentOffset, copyLength);
                currentOffset += (uint)readData.Length;

                // Progress is currentOffset divided by configLength, reported after each chunk.
                progressHandler?.Invoke((double)currentOffset / configLength);
            }
            // В буфере должна лежать конфигурация
            return buffer;
        }

        public static byte[] CustomCommandOffset(byte deviceAddr, ModbusMaster master, uint parameter, uint offset, uint lenght, uint command, Func<bool> readAllowed = null)
        {
            // This context carries no payload, and each request passes parameter as the record
            // number.
            F73Data context = new F73Data(command, parameter, 0, lenght, new byte[] { });

            // rem is the number of bytes still wanted and is sent as the requested size, so each
            // request asks for the remainder.
            uint rem = lenght;

            using (var ms = new System.IO.MemoryStream())
            {
                // The stream length decides when to stop. A reply longer than requested is written
                // whole, so the result can be longer than lenght.
                while (ms.Length < lenght)
                {
                    // readAllowed is checked before each chunk, and false ends the read with null,
                    // dropping what was read so far.
                    if (readAllowed != null && !readAllowed())
                        return null;

                    byte[] readData = new byte[0];
                    for (int i = 0; i < 3; i++)//Три попытки
                    {
                        var result = ExecuteCommand(deviceAddr, master, context, parameter, offset, rem);

                        bool err = result.Data.Errors > 0;

                        readData = result.Data.Senddata;

                        // Any non-empty reply is accepted, whatever its error count. When all
                        // three attempts come back empty, nothing is written, offset and rem stay
                        // the same, and the outer loop sends the same request again.
                        if (readData.Length != 0)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    ms.Write(readData, 0, readData.Length);

                    offset += (uint)readData.Length;
                    rem -= (uint)readData.Length;
                }

                return ms.ToArray();
            }
        }

        public static byte[] CustomCommand(byte deviceAddr, ModbusMaster master, uint parameter, uint offset, uint lenght, uint command, Func<bool> readAllowed = null)
        {
            F73Data context = new F73Data(command, parameter, 0, lenght, new byte[] { });
            
            uint totalLength = lenght;

            byte[] buffer = new byte[totalLength];

            // В результате должно получиться totalLength считанных байт
            offset = 0;
            // The offset argument was reset to 0 above, so reading always starts at the beginning,
            // and each request asks for the full lenght rather than the remainder.
            while (offset < totalLength)
            {
                // A false readAllowed returns null, while three empty replies return an empty
                // array, so a cancelled read and a failed one give different results.
                if( readAllowed != null && !readAllowed())
                    return null;
                
                byte[] readData = new byte[0];
                for (int i = 0; i < 3; i++)//Три попытки
                {
                    var result = ExecuteCommand(deviceAddr, master, context, parameter, offset, lenght);

                    bool err = result.Data.Errors > 0;

                    readData = result.Data.Senddata;

                    if (readData.Length > 0)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }

                if (readData.Length == 0)
                {
                    return new byte[] { };
                }

                // A reply past totalLength is clipped when copied, and offset advances by the
                // whole reply, which ends the loop. Reading 300 bytes in 256-byte replies copies
                // 256 bytes and then 44.
                uint copyLength = (uint)readData.Length;
                if ((offset + readData.Length) > totalLength)
                {
                    copyLength = totalLength - offset;
                }

                Array.Copy(readData, 0, buffer, offset, copyLength);
                offset += (uint)readData.Length;
            }
            return buffer;
        }

        /// <summary>
        /// Применить конфигурацию
        /// </summary>
        public static bool ApplyComplexConfig(byte deviceAddr, ModbusMaster master, uint ID, uint password, bool throwError = false, uint command = 3)
        {
            // The status block at 32000 must return four registers with status 1; otherwise
            // nothing is sent and false is returned, so a device reporting status 2 is refused
            // here.
            var readData = master.ReadHoldingRegisters(deviceAddr, 32000, 4);
            if (readData.Length != 4)
            {
                return false;
            }

            var status = readData[0];
            if (status != 1)
            {
                return false;
            }

            return ApplyComplexConfigNoReg(deviceAddr, master, ID, throwError, command);
        }

        public static bool ApplyComplexConfigNoReg(byte deviceAddr, ModbusMaster master, uint ID, bool throwError = false, uint command = 3)
        {
            // There are up to five attempts one second apart, and the first reply without errors
            // counts as applied.
            bool applied = false;
            for (int i = 0; i < 5; i++)
            {
                var data = new F73Data(command, 0, 0, 0, new byte[] { });
                // ID goes out as the record number, with zero offset and zero size.
                var result = ExecuteCommand(deviceAddr, master, data, ID, 0, 0);

                // A null Data always retries. A reply with errors throws at once when throwError
                // is set; otherwise the code waits a second and retries.
                if (result.Data == null || result.Data.Errors > 0)
                {
                    // Ошибка выполнения
                    if (throwError && result.Data != null)
                    {
                        throw new Exception(string.Format("Can't apply device config (Error: {0})!", result.Data.Errors));
                    }

                    Thread.Sleep(1000);
                }
                else
                {
                    // OK
                    applied = true;
                    break;
                }
            }

            // False means five failed attempts; with throwError set, false can only come from five
            // null replies.
            return applied;
        }

        /// <summary>
        /// Записать настройки
        /// </summary>
        /// <param name="deviceAddr">Адрес slave'а</param>
        /// <param name="master">Мастер</param>
        /// <param name="cfgdata">Данные конфигурации</param>
        /// <param name="ID">ID конфигурации (ответ устройства)</param>
        /// <param name="throwError">Кидать ли исключения в случае ошибки</param>
        /// <param name="command">Команда</param>
        public static bool WriteComplexConfig(byte deviceAddr,
                                              ModbusMaster master,
                                              byte[] cfgdata,
                                              out uint ID,
                                              bool throwError = false,
                                              uint command = 2)
        {
            // WriteComplexConfig always writes in chunks of at most 200 bytes.
            uint maxBlockSize = 200;

            // ID is set to 0 before the status check, so it has that value when the call returns
            // false early.
            ID = 0;
            var readData = master.ReadHoldingRegisters(deviceAddr, 32000, 4);
            if (readData.Length != 4)
            {
                return false;
            }

            var status = readData[0];
            if (status != 1)
            {
                return false;
            }

            return WriteComplexConfigNoReg(deviceAddr, master, cfgdata, out ID, throwError, command, maxBlockSize, null);
        }

        public static bool WriteComplexConfigNoReg(byte deviceAddr,
                                                   ModbusMaster master,
                                                   byte[] cfgdata,
                                                   out uint ID,
                                                   bool throwError = false,
                                                   uint command = 2,
                                                   uint maxBlockSize = 200,
                                                   Action<double> progressHandler = null)
        {
            // В общем случае считать полизначение MTU, А так - можно 200
            uint blockSize = (uint)cfgdata.Length;
            // blockSize here is the total config length, and copySize is the current chunk length,
            // capped by maxBlockSize.
            uint currentOffset = 0;
            uint copySize = (uint)Math.Min(maxBlockSize, cfgdata.Length);

            var rnd = new System.Random();

            // A new random ID between 1 and int.MaxValue - 1 is made for each call and sent with
            // every chunk, so all chunks of one write share it. It is returned through ID even
            // when the write fails.
            ID = (uint)rnd.Next(1, int.MaxValue);

            // An empty cfgdata skips the loop and returns true without contacting the device.
            while (currentOffset < blockSize)
            {
                byte[] block = new byte[copySize];
                Array.Copy(cfgdata, currentOffset, block, 0, copySize);
                bool written = false;
                // Each chunk gets five attempts one second apart. ID goes both into the F73Data
                // and out as the record number, and currentOffset goes both into the data and out
                // as the offset.
                for (int i = 0; i < 5; i++)
                {
                    var data = new F73Data(command, ID, currentOffset, 0, block);
                    var result = ExecuteCommand(deviceAddr, master, data, ID, currentOffset, 0);

                    if (result.Data == null || result.Data.Errors > 0)
                    {
                        // Ошибка выполнения
                        if (throwError && result.Data != null)
                        {
                            throw new Exception(string.Format("Can't write device config (Error: {0})!", result.Data.Errors));
                        }
                       
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        // OK
                        written = true;
                        break;
                    }
                }

                // A chunk that failed five times stops the write with false, and no later chunk is
                // sent.
                if (block.Length == 0 || !written)
                {
                    return false;
                }

                currentOffset += copySize;
                progressHandler?.Invoke((double)currentOffset / cfgdata.Length);

                // copySize shrinks only for the final chunk. For 450 bytes with a 200-byte cap,
                // the chunks at 0 and 200 are 200 bytes each; then 50 bytes remain, so the chunk
                // at 400 is 50 bytes and the loop ends at 450.
                if (blockSize - currentOffset < copySize)
                {
                    copySize = blockSize - currentOffset;
                }
            }

            return true;
        }

        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            // Maps value linearly from the range min to max onto minScale to maxScale and clamps
            // the result; 0.5 on 0 to 1 mapped onto 0 to 0.1 gives 0.05. Equal min and max produce
            // NaN or infinity, which fall back to minScale.
            double ret = minScale + ((value - min) / (max - min)) * (maxScale - minScale);

            if (double.IsNaN(ret) || double.IsInfinity(ret))
            {
                return minScale;
            }

            if (ret < minScale)
            {
                return minScale;
            }

            if (ret > maxScale)
            {
                return maxScale;
            }

            return ret;
        }

        /// <summary>
        /// Бросать ли ошибки при чтении
        /// </summary>
        public bool ThrowReadError { get; set; }

        /// <summary>
        /// Основной метод чтения данных
        /// </summary>
        /// <param name="slaveAddress">Адрес устройства</param>
        /// <param name="from">Время, с которого начинается чтение</param>
        /// <param name="master">Мастер</param>
        /// <param name="context">Контекст, переменная Modbus_F73_Data (так как вычисляются длины из дочерних методов)</param>
        /// <param name="data">Данные, прочитанные из регистров после команды</param>
        public ExecutionState ReadComplexSignal(byte slaveAddress, DateTime from, ReadSignalCase readCase,
                                                out DateTime time, ModbusMaster master, F73Data context,
                                                ushort[] data, object tag, ushort startoffset = 0)
        {
            // GotResult starts true and is set to ret only at the end of a full pass; the abort
            // paths return a new state with GotResult false instead.
            ExecutionState state = new ExecutionState
            {
                GotResult = true
            };

            // The requested chunk size is ForceBlockSize when it is positive, otherwise the
            // transport's FrameLimit, otherwise 0.
            uint blockSize = 0;
            if (ForceBlockSize != null && ForceBlockSize > 0)
            {
                blockSize = (uint)ForceBlockSize;
            }
            else
            {
                if (master.Transport.StreamResource.FrameLimit != null)
                {
                    blockSize = (uint)master.Transport.StreamResource.FrameLimit;
                }
            }
            
            time = new DateTime();
            var recordTime = new DateTime();
            bool ret = true;
 
            // counter is register [3] of the status block, the highest record number. It is taken
            // before data is reused for the filter below.
            ushort counter = data[3];
            
            // start keeps the original From for the exact-match test, while from moves forward on
            // each restart.
            DateTime start = from;

            int attempt = 0;

            // Each pass writes the date filter and walks the records. Only restart causes another
            // pass, and once the pass count exceeds 32 the state is returned as it is.
            while (true)
            {
                attempt++;

                if (attempt > 32)
                {
                    return state;
                }

                bool restart = false;
                    
                DateTime FilterDate = from;

                // Seven registers are written at 32008: the filter's month, day, year, hour,
                // minute and second, then 1. DateTime.MinValue sends the fixed month, day and year
                // set below, with zero time fields.
                data = new ushort[7];

                if (FilterDate != DateTime.MinValue)
                {
                    data[0] = (ushort)FilterDate.Month;
                    data[1] = (ushort)FilterDate.Day;
                    data[2] = (ushort)FilterDate.Year;
                    data[3] = (ushort)FilterDate.Hour;
                    data[4] = (ushort)FilterDate.Minute;
                    data[5] = (ushort)FilterDate.Second;
                }
                else
                {
                    data[0] = 1;
                    data[1] = 1;
                    data[2] = 2001;
                }

                data[6] = 1;

                master.WriteMultipleRegisters(slaveAddress, 32008, data);

                // Проверяем, подготовлены ли данные к чтению
                bool readPrepaired = false;
                // After the filter write, register 32014 is polled until it reads 0, up to 300
                // times at 100 ms intervals, about 30 seconds.
                for (int i = 0; i < 300; i++)
                {
                    data = master.ReadHoldingRegisters(slaveAddress, 32014, 1);
                    if (data.Length > 0 &&
                        data[0] == 0)
                    {
                        readPrepaired = true;
                        break;
                    }
                    Thread.Sleep(100);
                }

                // If 32014 never reaches 0, the pass ends and the state is returned with GotResult
                // still true and nothing read.
                if (!readPrepaired)
                {
                    break;
                }

                // Register 32016 gives the first record number to read. A value of 0 means nothing
                // is read, and the state is returned as it was created.
                data = master.ReadHoldingRegisters(slaveAddress, 32016, 1);
                if (data.Length > 0)
                {
                    ushort cnt = data[0];
                    if (cnt > 0)
                    {
                        ushort[] recData = new ushort[1];

                        // startoffset shifts the first record: when 32016 reads 5 and the reaction
                        // was Skip, reading starts at record 6.
                        cnt += startoffset;

                        state.TotalCount = counter;

                        // Records run from cnt up to counter inclusive, for example records 5 to 9
                        // when cnt is 5 and counter is 9. When cnt exceeds counter, no record is
                        // read.
                        for (ushort recNum = cnt; recNum <= counter; recNum++)
                        {
                            ushort currentRecNum = recNum;

                            // LAST always requests counter, the highest record number.
                            if (readCase == ReadSignalCase.LAST)
                            {
                                currentRecNum = counter;
                            }

                            ret = true;

                            recData[0] = currentRecNum;
                            // The record number is written to 32018, and the same register is then
                            // polled until it reads nonzero, for up to about 30 seconds. A timeout
                            // leaves the record loop without publishing.
                            master.WriteMultipleRegisters(slaveAddress, 32018, recData);

                            // Проверяем, подготовлены ли данные к чтению
                            readPrepaired = false;
                            for (int i = 0; i < 300; i++)
                            {
                                data = master.ReadHoldingRegisters(slaveAddress, 32018, 1);
                                if (data.Length > 0 &&
                                    data[0] != 0)
                                {
                                    readPrepaired = true;
                                    break;
                                }
                                Thread.Sleep(100);
                            }

                            if (!readPrepaired)
                            {
                                break;
                            }

                            Function73ResultBlocks dataBlocks = new Function73ResultBlocks()
                            {
                                Tag = tag,
                                Master = master
                            };

                            //Считать данные
                            data = master.ReadHoldingRegisters(slaveAddress, 32024, 11);

                            // The 11 registers at 32024 describe the record: [0..1] and [2..3] are
                            // two 32-bit lengths, low word first, with [2..3] the header size; [4]
                            // is the descriptor count; [5], [6] and [7] are month, day and year;
                            // [8..10] are hour, minute and second. An empty reply marks the record
                            // as failed, and it is not published.
                            if (data.Length == 0)
                            {
                                ret = false;
                            }
                            else
                            {
                                // Each pair is combined as low + (high << 16), so registers 0x0010
                                // and 0x0002 give 0x20010, which is 131088.
                                int dataSt1 = data[0] + (data[1] << 16);
                                uint dataSt2 = data[2] + (uint)(data[3] << 16);

                                ushort blockCount = data[4];

                                // totalFile is the record's full byte count, and SetTotalProgress
                                // uses it as the denominator to place progress within this
                                // record's share.
                                double totalFile = (uint)(dataSt1 + (int)dataSt2);
                                double totalLoaded = 0;

                                recordTime = new DateTime();

                                uint mb = 0;

                                try
                                {
                                    // A record whose six date registers are all 0 is skipped, and
                                    // the loop moves on to the next record number.
                                    if (IsAllEquals(0, data[7], data[5], data[6], data[8], data[9], data[10]))
                                        continue;

                                    // An impossible date throws. With ThrowReadError set the
                                    // exception propagates; otherwise it is reported and the
                                    // record is still read with a default time.
                                    recordTime = new DateTime(data[7], data[5], data[6], data[8], data[9], data[10]);

                                    state.Time = recordTime;

                                    // Only records newer than from mark the state as new and set
                                    // the Time of the blocks.
                                    if (state.Time > from)
                                    {
                                        state.IsResultNew = true;
                                        dataBlocks.Time = state.Time;
                                    }

                                    // Дата записи совпала с запрошенной - сдвигаем фильтр и запрашиваем заново
                                    if (Math.Abs((recordTime - start).TotalMilliseconds) < 1)
                                    {
                                        // A record dated exactly at the original start moves the
                                        // filter five minutes later and restarts the pass. For
                                        // example, a record at the From time starts a new pass
                                        // filtered five minutes after From.
                                        from = from.AddMinutes(5);
                                        restart = true;
                                        break;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (ThrowReadError)
                                        throw ex;

                                    OnError(ex);
                                }

                                //заголовок
                                uint offset = 0;
                                // The header, dataSt2 bytes long, is read first and stored as
                                // block 0, not archived, ahead of the described blocks.
                                if (dataSt2 > 0)
                                {
                                    var cfgData2 = new System.IO.MemoryStream();
                                    while (offset < dataSt2)
                                    {
                                        // Abort is checked before each header chunk and returns a
                                        // fresh state with GotResult false, discarding what was
                                        // read.
                                        if (IsAborted)
                                        {
                                            return new ExecutionState
                                            {
                                                GotResult = false
                                            };
                                        }

                                        byte[] readData = new byte[0];
                                        // There are ten attempts: an empty reply retries after 100
                                        // ms, and only an error on the tenth attempt throws. An
                                        // empty but error-free tenth reply leaves offset
                                        // unchanged, so the same chunk is requested again.
                                        for (int i = 0; i < 10; i++)//Десять попыток
                                        {
                                            var result2 = ExecuteCommand(slaveAddress, master, context,
                                                                         currentRecNum, offset, blockSize);

                                            bool err = result2.Data.Errors > 0;

                                            readData = result2.Data.Senddata;

                                            if (err && i == 10 - 1)//последняя попытка
                                            {
                                                throw new Exception("F73 Haeder read error: " + result2.Data.Errors);
                                            }

                                            if (readData.Length != 0)
                                            {
                                                break;
                                            }
                                            Thread.Sleep(100);
                                        }

                                        // The copy is clipped at dataSt2, while offset and mb
                                        // advance by the full reply.
                                        uint copyLength = (uint)readData.Length;
                                        if ((offset + readData.Length) > dataSt2)
                                        {
                                            copyLength = dataSt2 - offset;
                                        }

                                        cfgData2.Write(readData, 0, (int)copyLength);
                                        offset += (uint)readData.Length;
                                        mb += (uint)readData.Length;

                                        // Progress is placed by recNum, the loop value, which
                                        // under LAST can differ from the requested currentRecNum.
                                        SetTotalProgress(counter, cnt, recNum, totalFile, ref totalLoaded, readData);
                                    }

                                    // time is set only when a header was read; without a header it
                                    // keeps its default value.
                                    state.IsResultNew = true;
                                    time = recordTime;


                                    dataBlocks.Time = recordTime;
                                    dataBlocks.Blocks.Add(new F73Block(cfgData2.ToArray(), 0, false));
                                }

                                // blockCount is the number of block descriptors, 10 registers each,
                                // starting at 32039; at most 12 descriptors (120 registers) are
                                // fetched per request, so for example 30 descriptors are read as
                                // 12, 12 and 6.
                                if (blockCount > 0)
                                {
                                    // Up to 12 descriptors come in one request with ten retries.
                                    // An empty reply sets ret to false, so the record is not
                                    // published.
                                    if (blockCount <= 12)
                                    {
                                        for (int i = 0; i < 10; i++)//Десять попыток
                                        {
                                            data = master.ReadHoldingRegisters(slaveAddress, 32039,
                                                                               (ushort)(blockCount * 10));
                                            if (data.Length != 0)
                                            {
                                                break;
                                            }
                                            Thread.Sleep(100);
                                        }

                                        if (data.Length == 0)
                                        {
                                            ret = false;
                                        }
                                    }
                                    else
                                    {
                                        // Larger counts fill a preallocated array, with each slice
                                        // copied to index tmpReadIndex * 10. A slice that stays
                                        // empty stops the loop with ret set to false.
                                        data = new ushort[blockCount * 10];

                                        int tmpReadIndex = 0;
                                        while (tmpReadIndex < blockCount)
                                        {
                                            ushort[] arrayTmp = new ushort[0];

                                            ushort currentRead = (ushort)((blockCount - tmpReadIndex) > 12
                                                                              ? 12
                                                                              : (blockCount - tmpReadIndex));

                                            for (int i = 0; i < 10; i++)//10 попыток
                                            {
                                                arrayTmp = master.ReadHoldingRegisters(slaveAddress,
                                                                                       (ushort)
                                                                                           (32039 +
                                                                                            tmpReadIndex * 10),
                                                                                       (ushort)(currentRead * 10));
                                                if (arrayTmp.Length != 0)
                                                {
                                                    break;
                                                }
                                                Thread.Sleep(100);
                                            }

                                            if (arrayTmp.Length == 0)
                                            {
                                                ret = false;
                                                break;
                                            }

                                            arrayTmp.CopyTo(data, tmpReadIndex * 10);

                                            tmpReadIndex += currentRead;
                                        }
                                    }
                                }

                                if (ret)
                                {
                                    // Descriptor z starts at register (z - 1) * 10: [0] is the
                                    // block id, [1..2] a 32-bit start offset, [3..4] a 32-bit size
                                    // and [5] the archived flag, and the other four are not read.
                                    // For z = 2 the id is data[10] and the size is data[13] +
                                    // (data[14] << 16).
                                    for (ushort z = 1; z <= blockCount; z++)
                                    {
                                        ushort blockNum = 0;
                                        uint blockSizeExcepted = 0;
                                        uint blockSizeIncrement = 0;
                                        ushort blockArchived = 0;

                                        try
                                        {
                                            blockNum =
                                                data[(z - 1) * 10];
                                            blockSizeIncrement =
                                                (uint)
                                                (data[((z - 1) * 10) + 1] +
                                                 (data[((z - 1) * 10) + 2] << 16));
                                            blockSizeExcepted =
                                                (uint)
                                                (data[((z - 1) * 10) + 3] +
                                                 (data[((z - 1) * 10) + 4] << 16));
                                            blockArchived = data[((z - 1) * 10) + 5];
                                        }
                                        catch
                                        {
                                            // An index past the end of data skips that descriptor
                                            // instead of failing the whole record.
                                            continue;
                                        }

                                        var cfgData = new System.IO.MemoryStream();
                                        offset = 0;
                                        while (offset < blockSizeExcepted)
                                        {
                                            if (IsAborted)
                                            {
                                                return new ExecutionState
                                                {
                                                    GotResult = false
                                                };
                                            }

                                            byte[] readData = new byte[0];
                                            //10 попыток
                                            for (int i = 0; i < 10; i++)
                                            {
                                                // Each chunk is requested at the block's start
                                                // offset plus the bytes read so far, under the
                                                // record number, with the same retry rule as the
                                                // header.
                                                var result = ExecuteCommand(slaveAddress, master, context, currentRecNum,
                                                                            blockSizeIncrement + offset, blockSize);

                                                bool err = result.Data.Errors > 0;

                                                readData = result.Data.Senddata;

                                                if (err && i == 10 - 1)//последняя попытка
                                                {
                                                    throw new Exception("F73 block read error: " + result.Data.Errors);
                                                }

                                                if (readData.Length != 0)
                                                {
                                                    break;
                                                }
                                                Thread.Sleep(100);
                                            }

                                            uint copyLength = (uint)readData.Length;
                                            if ((offset + readData.Length) > blockSizeExcepted)
                                            {
                                                copyLength = blockSizeExcepted - offset;
                                            }

                                            cfgData.Write(readData, 0, (int)copyLength);
                                            offset += (uint)readData.Length;
                                            mb += (uint)readData.Length;

                                            SetTotalProgress(counter, cnt, recNum, totalFile, ref totalLoaded, readData);
                                        }

                                        // Each block keeps its descriptor id, its archived flag
                                        // and the record time.
                                        dataBlocks.Blocks.Add(new F73Block(cfgData.ToArray(), blockNum, blockArchived > 0)
                                        {
                                            SaveTime = recordTime
                                        });
                                    }

                                    // DataSize counts the bytes of every block that has data,
                                    // including the header block.
                                    state.DataSize = dataBlocks.Blocks.Where(b => b.Data != null).Sum(b => b.Data.Length);


                                    // Each complete record is published through OnResult as soon
                                    // as it is read, so under ALL listeners receive records one by
                                    // one, and BlockResult ends up holding the last one.
                                    OnResult(dataBlocks);

                                    state.BlockResult = dataBlocks;

                                    // The published record's time becomes the point Execute
                                    // resumes from after a reconnect. It is the default value when
                                    // the record was not newer than from and had no header.
                                    _lastSucess = dataBlocks.Time;

                                    // Progress after each record is its position in the range: cnt
                                    // 5, counter 9 and recNum 7 give 3 / 5 = 0.6.
                                    OnProgressChanged((double)(recNum - cnt + 1) / (double)(counter - cnt + 1));
                                }
                            }

                            // Any case other than ALL (passed to HandleF73V2 as the
                            // read-everything flag) reads a single record and stops.
                            if (readCase != ReadSignalCase.ALL)
                                break;

                            // Abort between records returns a fresh failed state, dropping
                            // BlockResult and TotalCount gathered so far.
                            if (IsAborted)
                            {
                                return new ExecutionState
                                {
                                    GotResult = false
                                };
                            }
                        }

                        // restart is set by the exact-match check and begins a new pass with the
                        // shifted filter.
                        if (restart)
                            continue;

                        // GotResult reflects ret from the last record handled, not from every
                        // record.
                        state.GotResult = ret;
                    }
                }

                // Without a restart, only one pass runs.
                break;
            }

            return state;
        }

        /// <summary>
        /// Computes progress within one record: the record's share runs from s to e, and the bytes
        /// loaded so far fill that share in proportion. With count 10, start 1 and i 3 the share is
        /// 0.2 to 0.3, and half the file loaded gives 0.2 + 0.05 = 0.25. Nothing is added to
        /// totalLoaded when ProgressChanged has no subscribers, and any exception is swallowed.
        /// </summary>
        private void SetTotalProgress(ushort count, ushort start, ushort i, double totalFile, ref double totalLoaded, byte[] blockdata)
        {
            try
            {
                if (ProgressChanged != null)
                {
                    totalLoaded += blockdata.Length;

                    double s = (double)(i - start) / (double)(count - start + 1);
                    double e = (double)(i - start + 1) / (double)(count - start + 1);

                    double r = s + Scale(totalLoaded / totalFile, 0, 1, 0, (e - s));

                    OnProgressChanged(r);
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Returns true when every element equals value, and also when the list is empty.
        /// </summary>
        private static bool IsAllEquals(ushort value, params ushort[] data)
        {
            return data.All(d => d == value);
                
        }

        /// <summary>
        /// Обновление текущих измерений
        /// </summary>
        /// <returns>Блоки данных (null при ошибке чтения блока)</returns>
        public static Function73ResultBlocks ReadMeasure(ModbusMaster master, byte slaveAddress, object tag, DateTime from, ushort current)
        {
            // Reads the single record current outside Execute, with the command fixed at 4 as in
            // the data path. Every failure throws, except errors inside a described block, which
            // return null.
            F73Data context = new F73Data(4, 0, 0, 0, new byte[] { });

            ExecutionState state = new ExecutionState()
            {
                GotResult = true
            };

            // When the stream resource implements IUsbAdapter, each chunk requests 64000 bytes;
            // otherwise 0 is sent.
            uint blockSize = master.Transport.StreamResource is IUsbAdapter ? 64000u : 0u;

            DateTime time = new DateTime();

            // Seven registers are written at 32018: the record number, five zeros and 1.
            // ReadComplexSignal writes only the record number there.
            ushort[] data = new ushort[] 
            { 
                current,
                0,
                0,
                0,
                0,
                0,
                1
            };
            
            master.WriteMultipleRegisters(slaveAddress, 32018, data);

            // Проверяем, подготовлены ли данные к чтению
            bool readPrepaired = false;
            // Polling accepts any positive value, waits about 30 seconds at most, and throws on
            // timeout.
            for (int i = 0; i < 300; i++)
            {
                data = master.ReadHoldingRegisters(slaveAddress, 32018, 1);
                if (data.Length > 0 &&
                    data[0] > 0)
                {
                    readPrepaired = true;
                    break;
                }
                Thread.Sleep(100);
            }

            if (!readPrepaired)
            {
                throw new Exception("Read data error!");
            }

            Function73ResultBlocks dataBlocks = new Function73ResultBlocks()
            {
                Tag = tag,
                Master = master
            };

            data = master.ReadHoldingRegisters(slaveAddress, 32024, 11);

            if (data.Length == 0)
            {
                throw new Exception("Read data error!");
            }

            // Both lengths are combined as unsigned values, low word first, so a high word of
            // 0x8000 keeps the result positive.
            uint dataSt1 = data[0] + ((uint)data[1] << 16);
            uint dataSt2 = data[2] + ((uint)data[3] << 16);

            ushort blockCount = data[4];

            time = new DateTime();

            uint mb = 0;

            // There is no skip for an all-zero date here; an invalid date throws.
            try
            {
                time = new DateTime(data[7], data[5], data[6], data[8], data[9], data[10]);

                state.Time = time;

                if (state.Time > from)
                {
                    state.IsResultNew = true;
                    dataBlocks.Time = state.Time;
                }
            }
            catch
            {
                throw new Exception("Read data error!");
            }

            //заголовок
            uint offset = 0;
            if (dataSt2 > 0)
            {
                var cfgData2 = new System.IO.MemoryStream();
                while (offset < dataSt2)
                {
                    byte[] readData = new byte[0];
                    // Any reported error throws on the first reply; only empty replies are
                    // retried, and ten empty ones in a row throw.
                    for (int i = 0; i < 10; i++)//10 попыток
                    {
                        var result2 = ExecuteCommand(slaveAddress, master, context, current, offset, blockSize);

                        bool err = result2.Data.Errors > 0;

                        readData = result2.Data.Senddata;

                        if (err)
                        {
                            throw new Exception("Read data error!");
                        }

                        if (readData.Length != 0)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    if (readData.Length == 0)
                    {
                        throw new Exception("Read data error!");
                    }

                    uint copyLength = (uint)readData.Length;
                    if ((offset + readData.Length) > dataSt2)
                    {
                        copyLength = dataSt2 - offset;
                    }

                    cfgData2.Write(readData, 0, (int)copyLength);
                    offset += (uint)readData.Length;
                    mb += (uint)readData.Length;
                }

                state.IsResultNew = true;
                
                dataBlocks.Time = time;
                dataBlocks.Blocks.Add(new F73Block(cfgData2.ToArray(), 0, false));
            }

            // Descriptors are read as in ReadComplexSignal, but a failed read throws instead of
            // marking the record as failed.
            if (blockCount > 0)
            {
                if (blockCount <= 12)
                {
                    for (int i = 0; i < 10; i++)//10 попыток
                    {
                        data = master.ReadHoldingRegisters(slaveAddress, 32039,
                                                           (ushort)(blockCount * 10));
                        if (data.Length != 0)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    if (data.Length == 0)
                    {
                        throw new Exception("Read data error!");
                    }
                }
                else
                {
                    data = new ushort[blockCount * 10];

                    int tmpReadIndex = 0;
                    while (tmpReadIndex < blockCount)
                    {
                        ushort[] arrayTmp = new ushort[0];

                        ushort currentRead = (ushort)((blockCount - tmpReadIndex) > 12
                                                          ? 12
                                                          : (blockCount - tmpReadIndex));

                        for (int i = 0; i < 10; i++)//Десять попыток
                        {
                            arrayTmp = master.ReadHoldingRegisters(slaveAddress,
                                                                   (ushort)
                                                                       (32039 + tmpReadIndex*10),
                                                                   (ushort)(currentRead*10));
                            if (arrayTmp.Length != 0)
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }

                        if (arrayTmp.Length == 0)
                        {
                            throw new Exception("Read data error!");
                        }

                        arrayTmp.CopyTo(data, tmpReadIndex*10);

                        tmpReadIndex += currentRead;
                    }
                }
            }


            // The block layout matches ReadComplexSignal. A block error or ten empty replies
            // return null, dropping every block already read.
            for (ushort z = 1; z <= blockCount; z++)
            {
                ushort blockNum = 0;
                uint blockSizeExcepted = 0;
                uint blockSizeIncrement = 0;
                ushort blockArchived = 0;

                try
                {
                    blockNum = data[(z - 1) * 10];
                    blockSizeIncrement = (uint)(data[((z - 1) * 10) + 1] + (data[((z - 1) * 10) + 2] << 16));
                    blockSizeExcepted = (uint)(data[((z - 1) * 10) + 3] + (data[((z - 1) * 10) + 4] << 16));
                    blockArchived = data[((z - 1) * 10) + 5];
                }
                catch
                {
                    continue;
                }

                var cfgData = new System.IO.MemoryStream();
                offset = 0;
                while (offset < blockSizeExcepted)
                {
                    byte[] readData = new byte[0];
                    for (int i = 0; i < 10; i++)//10 попыток
                    {
                        var result = ExecuteCommand(slaveAddress, master, context, current, blockSizeIncrement + offset, blockSize);

                        bool err = result.Data.Errors > 0;

                        readData = result.Data.Senddata;

                        if (err)
                        {
                            return null;
                        }

                        if (readData.Length != 0)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    if (readData.Length == 0)
                    {
                        return null;
                    }

                    uint copyLength = (uint)readData.Length;
                    if ((offset + readData.Length) > blockSizeExcepted)
                    {
                        copyLength = blockSizeExcepted - offset;
                    }

                    cfgData.Write(readData, 0, (int)copyLength);
                    offset += (uint)readData.Length;
                    mb += (uint)readData.Length;
                }

                dataBlocks.Blocks.Add(new F73Block(cfgData.ToArray(), blockNum, blockArchived > 0){ SaveTime = time});
            }
            // dataBlocks.Time is set only when the record is newer than from or has a header;
            // otherwise it stays at its default.
            return dataBlocks;
        }

        /// <summary>
        /// ProgressChanged receives the fractions reported by ReadComplexSignal, SetTotalProgress
        /// and F73V2Handler.
        /// </summary>
        public event F73ProgressEventHandler ProgressChanged;

        private void OnProgressChanged(double progress)
        {
            ProgressChanged?.Invoke(this, new F73ProgressEventArgs(progress));
        }

        private static F73Command ExecuteCommand(byte slaveAddress, ModbusMaster master, F73Data command, uint recNum, uint offset, uint blockSize)
        {
            // Offset, RecNum and RecvSize are set on the object Clone returns, not on command, so
            // every call starts from the same template.
            var contextData = command.Clone();
            contextData.Offset = offset;
            contextData.RecNum = recNum;
            contextData.RecvSize = blockSize;

            return ExecuteCommand(master, new F73Command(slaveAddress, contextData));
        }

        /* Функция экстренного прерывания */
        public bool IsAborted
        {
            get => _isAborted;
            set
            {
                // Setting IsAborted also clears _infiniteRetries. Nothing in this class resets
                // _isAborted, so it stays set until a caller clears it.
                _isAborted = value;
                _infiniteRetries = false;
            }
        }

        private static F73Command ExecuteCommand(ModbusMaster master, F73Command command)
        {
            // ResponseFrameStartLength is set to 20 for the custom message and restored in
            // finally, so later standard Modbus requests see the previous value even if this one
            // throws.
            var current = master.Transport.ResponseFrameStartLength;

            try
            {
                master.Transport.ResponseFrameStartLength = 20;

                return master.ExecuteCustomMessage<F73Command>(command);
            }
            finally
            {
                master.Transport.ResponseFrameStartLength = current;
            }
        }

        /// <summary>
        /// _isAborted is read by Execute's reconnect loop and by ReadComplexSignal between chunks
        /// and between records.
        /// </summary>
        private bool _isAborted;
    }

}
