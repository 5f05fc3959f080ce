/*
 * Runs the F73V2 exchange over Modbus custom messages: reading stored data blocks, and reading or
 * writing device configuration. ReadFrom sends command 64 with a device time to get a record
 * range. For each record it streams the block headers with command 65 and each block's bytes with
 * command 66, reporting through the optional callbacks. ExecuteStream repeats a request with a
 * growing Offset until the device signals EndOfData. Execute splits a large payload into chunks,
 * and ExecuteAndWait retries on no reply or on a given waiting code; config is read with command
 * 68 and written with 69.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Modbus.Custom;
using Modbus.Device;
using JalvaRel.IO.F73;

namespace JalvaRel.IO.F73V2
{
    public class F73V2Handler : IDisposable
    {
        /// <summary>
        /// Device time is seconds counted from this local-time epoch. ToJalvarelTime and
        /// FromJalvarelTime convert in each direction.
        /// </summary>
        private static readonly DateTime ZERO_TIME = new DateTime(1999, 12, 31, 0, 0, 0, DateTimeKind.Local);
        /// <summary>
        /// Marshaled size of one block header, used to cut the header stream into structs.
        /// </summary>
        private static readonly int szF73BlockInfo = Marshal.SizeOf(typeof(stF73BlockInfo));

        /// <summary>
        /// Every constructor stores the block callback, and the overloads add a group callback, a
        /// progress callback or both. Any callback left unset stays null and is skipped.
        /// </summary>
        public F73V2Handler(Action<stF73BlockInfo, byte[]> blockReadCallback)
        {
            BlockReadCallback = blockReadCallback;
        }

        public F73V2Handler(Action<stF73BlockInfo, byte[]> blockReadCallback,
            Action<List<Tuple<stF73BlockInfo, byte[]>>> groupReadCallback) : this(blockReadCallback)
        {
            GroupReadCallback = groupReadCallback;
        }

        public F73V2Handler(Action<stF73BlockInfo, byte[]> blockReadCallback, Action<double> progressCallback) :
            this(blockReadCallback)
        {
            ProgressCallback = progressCallback;
        }

        public F73V2Handler(Action<stF73BlockInfo, byte[]> blockReadCallback, Action<double> progressCallback,
            Action<List<Tuple<stF73BlockInfo, byte[]>>> groupReadCallback) : this(blockReadCallback, progressCallback)
        {
            GroupReadCallback = groupReadCallback;
        }

        public Action<stF73BlockInfo, byte[]> BlockReadCallback { get; private set; }

        public Action<List<Tuple<stF73BlockInfo, byte[]>>> GroupReadCallback { get; private set; }
        public Action<double> ProgressCallback { get; private set; }

        /// <summary>
        /// Returns the headers and data of every block read. With headerOnly, the headers reach
        /// only GroupReadCallback, with empty data, and the returned list stays empty.
        /// </summary>
        public List<Tuple<stF73BlockInfo, byte[]>> ReadFrom(byte slaveAddress, ModbusMaster master, DateTime time, bool readAllBlocksFromDevice, bool headerOnly = false)
        {
            List<Tuple<stF73BlockInfo, byte[]>> result = new List<Tuple<stF73BlockInfo, byte[]>>();
            //GetBlockMap
            F73Command blockMapCommand = ExecuteAndWait(slaveAddress, master, GetData(64, 0, 0, FromU32Array(ToJalvarelTime(time))), F73V2Errors.WaitingForReply, 250);
            // ExecuteAndWait returns null only after ten attempts with no response or a busy response.
            if (blockMapCommand == null)
                throw new Exception(string.Format("Null response to {0} command!", 64));

            // The reply payload is read as 32-bit words and must hold at least two: the start and
            // the exclusive end of the record range.
            var blockMapCommandData = ToU32Array(blockMapCommand.Data.Senddata);

            var start = blockMapCommandData[0];
            var end = blockMapCommandData[1];

            //Read blocks
            for (uint i = start; i < end; i++)
            {
                List<Tuple<stF73BlockInfo, byte[]>> blocks = new List<Tuple<stF73BlockInfo, byte[]>>();

                // Command 65 streams all headers of record i and retries while the device answers
                // WaitingForReply; a null buffer gives no headers.
                var blockHeaderArray = ConvertToBlockHeaderArray(ExecuteStream(slaveAddress, master, GetData(65, i), F73V2Errors.WaitingForReply));

                foreach (var bheader in blockHeaderArray)
                {
                    if (headerOnly)
                    {
                        blocks.Add(new Tuple<stF73BlockInfo, byte[]>(bheader, new byte[]{}));
                        continue;
                    }

                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Command 66 fetches one block by record number and block id bytes; unlike
                        // the header request, it does not retry on WaitingForReply.
                        var data = ExecuteStream(slaveAddress, master, GetData(66, i, 0, FromU16Array(bheader.BlockId)));
                        Tuple<stF73BlockInfo, byte[]> block = new Tuple<stF73BlockInfo, byte[]>(bheader, data);
                        result.Add(block);
                        blocks.Add(block);
                        BlockReadCallback?.Invoke(bheader, data);

                        // Progress is per record, with the divisor computed in uint. With start 10
                        // and end 14, record 10 reports 0.2 and record 13 reports 0.8, and every
                        // block of a record reports the same value.
                        ProgressCallback?.Invoke(((double)(i - start + 1)) / (end - start + 1));
                    }
                }

                if (blocks.Count > 0)
                {
                    GroupReadCallback?.Invoke(blocks);
                }

                // Without readAllBlocksFromDevice, only the first record is processed, even when
                // it held no blocks.
                if (!readAllBlocksFromDevice)
                {
                    break;
                }
            }

            return result;
        }

        public static byte[] ReadConfig(byte slaveAddress, ModbusMaster master)
        {
            // Reads the config with command 68 as a stream until EndOfData.
            return IOCommand(slaveAddress, master, 68, null, 0);
        }

        public static void WriteConfig(byte slaveAddress, ModbusMaster master, byte[] config, int maxConfigSize = 40)
        {
            // maxConfigSize caps each chunk that Execute sends; 100 bytes with the default go out
            // as 40, 40 and 20.
            IOCommand(slaveAddress, master, 69, config, 0, maxConfigSize);
        }

        public static byte[] IOCommand(byte slaveAddress, ModbusMaster master, uint command, byte[] data, uint recNum, int maxSendSize = 4096, Action<int> blockReceivedCallback = null)
        {
            // A non-empty payload makes the call single-iteration: one Execute round, which
            // returns data only if that reply ends with EndOfData and null otherwise. Without
            // data, the reply is streamed to its end.
            return ExecuteStream(slaveAddress, master, GetData(command, recNum, 0, data), null, data != null && data.Length > 0, maxSendSize, blockReceivedCallback);
        }

        /// <summary>
        /// Collects reply payloads in order, and each request carries as Offset the byte count
        /// received so far. When delayErrorCode is set, each round goes through ExecuteAndWait.
        /// </summary>
        private static byte[] ExecuteStream(byte slaveAddress, ModbusMaster master, F73Data data, byte? delayErrorCode = null, bool singleIteration = false, int maxSendSize = 4096, Action<int> blockReceivedCallback = null)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                F73Command result;
                uint offset = 0;
                // The bound caps the number of rounds; running out returns null.
                for (int i = 0; i < 100000000; i++)
                {
                    data.Offset = offset;
                    result = delayErrorCode != null ? ExecuteAndWait(slaveAddress, master, data, (byte)delayErrorCode, maxSendSize: maxSendSize) : Execute(slaveAddress, master, data, maxSendSize);

                    if (result == null)
                    {
                        throw new Exception("Stream read: no response!");
                    }

                    // The payload is kept before the error code is checked, so the EndOfData
                    // reply's bytes are included. Replies of 4096, 4096 and 100 bytes give offsets
                    // 0, 4096 and 8192 and an 8292-byte result.
                    if (result.Data.Senddata != null && result.Data.Senddata.Length > 0)
                    {
                        ms.Write(result.Data.Senddata, 0, result.Data.Senddata.Length);
                        offset += (uint)result.Data.Senddata.Length;
                        blockReceivedCallback?.Invoke(result.Data.Senddata.Length);
                    }

                    switch (result.Data.Errors)
                    {
                        case F73V2Errors.NoErrors:
                            break;
                        case F73V2Errors.EndOfData:
                            return ms.ToArray();
                        default:
                            // Any code other than NoErrors and EndOfData ends the stream with an
                            // exception.
                            throw new Exception($"Stream read: error code = {result.Data.Errors} (error code undefined)!");
                    }

                    if (singleIteration)
                    {
                        break;
                    }
                }
                return null;
            }
        }

        private static F73Data GetData(uint command, uint recNum, uint offset = 0, byte[] data = null)
        {
            // Null data becomes an empty array, so Execute can read Senddata.Length without a
            // check.
            return new F73Data(command, recNum, offset, 0xFFFF, data ?? new byte[0]);
        }

        /// <summary>
        /// Sleeps delay ms after no response or after a response carrying delatErrorCode, then
        /// retries. It returns the first response with any other error code.
        /// </summary>
        private static F73Command ExecuteAndWait(byte slaveAddress, ModbusMaster master, F73Data data, byte delatErrorCode, int delay = 250, int iterations = 10, int maxSendSize = 4096)
        {
            // At most iterations × delay of sleeping happens before null is returned: 10 × 250 ms
            // = 2.5 s with the defaults.
            for (int i = 0; i < iterations; i++)
            {
                F73Command result = Execute(slaveAddress, master, data, maxSendSize);
                if (result == null || result.Data.Errors == delatErrorCode)
                {
                    Thread.Sleep(delay);
                }
                else return result;
            }
            return null;
        }

        private static F73Command Execute(byte slaveAddress, ModbusMaster master, F73Data command, int maxSendSize = 4096)
        {

            // Sets the transport's response frame start length to 20 for this message only;
            // finally restores the previous value even if the call throws.
            F73Command ExecuteCommand(ModbusMaster modbusMaster, F73Command userCommand)
            {
                var currentResponseFrameStartLength = modbusMaster.Transport.ResponseFrameStartLength;
                try
                {
                    modbusMaster.Transport.ResponseFrameStartLength = 20;
                    return modbusMaster.ExecuteCustomMessage<F73Command>(userCommand);
                }
                finally
                {
                    modbusMaster.Transport.ResponseFrameStartLength = currentResponseFrameStartLength;
                }
            }

            uint senddataSize = (uint)command.Senddata.Length;
            uint offset = 0;
            uint currentSendSize = (uint)Math.Min(maxSendSize, senddataSize);
            // A payload exactly equal to maxSendSize still goes as one message.
            if (senddataSize > maxSendSize)
            {
                List<F73Command> res = new List<F73Command>();
                while (offset < senddataSize)
                {
                    byte[] data = new byte[Math.Min(currentSendSize, senddataSize - offset)];
                    // currentSendSize equals this chunk's length because it is reduced below
                    // before the last chunk. 100 bytes with max 40 give 40, 40, then 20.
                    Array.Copy(command.Senddata, offset, data, 0, currentSendSize);
                    F73Data cmd = command.Clone();
                    cmd.Senddata = data;
                    if (offset + data.Length >= senddataSize)
                    {
                        // Only the final chunk carries EndOfData, the end-of-stream code. The last
                        // non-null response is returned.
                        cmd.Errors = F73V2Errors.EndOfData;
                    }
                    // Offset tells the device where this chunk belongs in the full payload.
                    cmd.Offset = offset;
                    var cmdRes = ExecuteCommand(master, new F73Command(slaveAddress, cmd));
                    // Null replies are dropped, so the result is the last chunk that got an
                    // answer, or null if none did.
                    if (cmdRes != null)
                        res.Add(cmdRes);
                    offset += (uint)data.Length;
                    if (senddataSize - offset < currentSendSize)
                    {
                        currentSendSize = senddataSize - offset;
                    }
                }
                return res.LastOrDefault();
            }
            else
            {
                // An empty payload is sent without the EndOfData marker.
                if (command.Senddata.Length > 0)
                {
                    // Marks the caller's F73Data in place. ExecuteStream reuses the same object
                    // across rounds, so the marker stays set.
                    command.Errors = F73V2Errors.EndOfData;
                }
                return ExecuteCommand(master, new F73Command(slaveAddress, command));
            }
        }

        /// <summary>
        /// Copies raw bytes in host byte order; the length must be a multiple of four, or BlockCopy
        /// throws.
        /// </summary>
        public static uint[] ToU32Array(byte[] data)
        {
            uint[] result = new uint[data.Length / 4];
            Buffer.BlockCopy(data, 0, result, 0, data.Length);
            return result;
        }

        private static byte[] FromU32Array(params uint[] data)
        {
            byte[] result = new byte[data.Length * 4];
            Buffer.BlockCopy(data, 0, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Works like ToU32Array for 16-bit values; the length must be even.
        /// </summary>
        public static ushort[] ToU16Array(byte[] data)
        {
            ushort[] result = new ushort[data.Length / 2];
            Buffer.BlockCopy(data, 0, result, 0, data.Length);
            return result;
        }

        private static byte[] FromU16Array(params ushort[] data)
        {
            byte[] result = new byte[data.Length * 2];
            Buffer.BlockCopy(data, 0, result, 0, result.Length);
            return result;
        }

        private static stF73BlockInfo[] ConvertToBlockHeaderArray(byte[] buffer)
        {
            if (buffer == null)
                return new stF73BlockInfo[0];
            // Trailing bytes that do not fill a whole header are ignored.
            var blocksCount = buffer.Length / szF73BlockInfo;
            stF73BlockInfo[] res = new stF73BlockInfo[blocksCount];

            unsafe
            {
                // Pins the buffer and reinterprets its bytes as stF73BlockInfo structs, so the
                // struct layout must match the device's header layout byte for byte.
                fixed (byte* fptr = buffer)
                    for (int i = 0; i < blocksCount; i++)
                        res[i] = ((stF73BlockInfo*)fptr)[i];
            }

            return res;
        }

        private static uint ToJalvarelTime(DateTime time)
        {
            // Counts whole seconds since ZERO_TIME and drops the fraction; one day and ten seconds
            // after ZERO_TIME gives 86410.
            return (uint)(time - ZERO_TIME).TotalSeconds;
        }

        private static DateTime FromJalvarelTime(uint time)
        {
            return ZERO_TIME.Add(TimeSpan.FromSeconds(time));
        }

        /// <summary>
        /// After the callbacks are dropped, a later ReadFrom on this handler reports nothing, and
        /// the handler no longer refers to the callback targets.
        /// </summary>
        public void Dispose()
        {
            ProgressCallback = null;
            BlockReadCallback = null;
            GroupReadCallback = null;
        }
    }

}
