using System;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;
using TORROZO.Conversion;

namespace PDUnit
{
    /// <summary>
    /// Uploads a firmware image to the PD unit in blocks. Each block goes in a File frame whose
    /// payload is [type: byte][offset: int32][total length: int32][data] and must be answered by a
    /// Confirmation frame; the end is a FileCrc frame [type: byte][CRC-32 of the image: uint32]
    /// [total length: int32], which the unit answers with Confirmation when the image is whole, or
    /// Error. All numbers little-endian.
    /// </summary>
    public class FileTransfer : IDisposable
    {
        private readonly BlockingCommandInterface _console;

        public FileTransfer(ICommunicationInterface communicationInterface, CommCancellationToken control)
        {
            _console = new BlockingCommandInterface(communicationInterface, control);
        }

        /// <summary>Progress of the image, from 0 to 1, after each confirmed block.</summary>
        public event FileTransferProgressEventHandler Progress;

        /// <summary>Time the unit may take to check the image after the last block.</summary>
        public static TimeSpan CheckTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public async Task<bool> UploadFile(byte[] file, int type, int blockSize)
        {
            for (var offset = 0; offset < file.Length; offset += blockSize)
            {
                var count = Math.Min(blockSize, file.Length - offset);
                var payload = new byte[9 + count];
                payload[0] = (byte)type;
                BitConverter.GetBytes(offset).CopyTo(payload, 1);
                BitConverter.GetBytes(file.Length).CopyTo(payload, 5);
                Buffer.BlockCopy(file, offset, payload, 9, count);
                var reply = await _console.Write(Frame.Wrap(payload, StackCommand.File));
                if (reply == null || reply.Command != StackCommand.Confirmation)
                    return false;
                Progress?.Invoke(this, new FileTransferProgressEventArgs((offset + count) / (double)file.Length));
            }
            var end = new byte[9];
            end[0] = (byte)type;
            BitConverter.GetBytes(CRC32.Calculate(file, file.Length)).CopyTo(end, 1);
            BitConverter.GetBytes(file.Length).CopyTo(end, 5);
            var check = await _console.Write(Frame.Wrap(end, StackCommand.FileCrc), CheckTimeout);
            return check != null && check.Command == StackCommand.Confirmation;
        }

        public void Dispose()
        {
            _console.Dispose();
        }
    }
}
