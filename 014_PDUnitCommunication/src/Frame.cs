using System;
using System.Text;

namespace PDUnit.Communication
{
    /// <summary>
    /// One message of the link. On the wire: command (UInt16), payload length (Int32), payload;
    /// integers in host byte order, as BitConverter writes them.
    /// </summary>
    public class Frame
    {
        public const int HeaderSize = 6;

        public Frame(StackCommand command, byte[] payload)
        {
            Command = command;
            Payload = payload;
        }

        public StackCommand Command { get; }

        public byte[] Payload { get; }

        public static byte[] Wrap(byte[] payload, StackCommand command)
        {
            payload ??= Array.Empty<byte>();
            var result = new byte[HeaderSize + payload.Length];
            BitConverter.GetBytes((ushort)command).CopyTo(result, 0);
            BitConverter.GetBytes(payload.Length).CopyTo(result, 2);
            Buffer.BlockCopy(payload, 0, result, HeaderSize, payload.Length);
            return result;
        }

        public static byte[] GetCommand(StackCommand command) => Wrap(Array.Empty<byte>(), command);

        public static byte[] ConsoleCommand(string command) => Wrap(Encoding.ASCII.GetBytes(command), StackCommand.Console);
    }
}
