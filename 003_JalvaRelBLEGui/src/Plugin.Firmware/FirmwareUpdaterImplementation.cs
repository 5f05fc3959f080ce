// The firmware service of the sensors over GATT (IGattLink):
//   service  6e400000-b5a3-f393-e0a9-e50e24dcca9e
//   CONTROL  6e400001-...  write: 01 <length, UInt32 LE> starts an image, 02 ends (installs) it,
//                                  03 <type> asks for a data block of that type
//   DATA     6e400002-...  write: the next piece of the image; read: the next piece of the block
//   SIZE     6e400003-...  read:  length of the asked block (UInt32 LE)
//   NAME     6e400004-...  write: the Bluetooth name (UTF-8)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalvaRel.BLE.Gui;
using Xamarin.Forms;

namespace Plugin.Firmware
{
    public class FirmwareUpdaterImplementation : IFirmwareManager
    {
        public static readonly Guid Service = new Guid("6e400000-b5a3-f393-e0a9-e50e24dcca9e");
        public static readonly Guid Control = new Guid("6e400001-b5a3-f393-e0a9-e50e24dcca9e");
        public static readonly Guid Data = new Guid("6e400002-b5a3-f393-e0a9-e50e24dcca9e");
        public static readonly Guid Size = new Guid("6e400003-b5a3-f393-e0a9-e50e24dcca9e");
        public static readonly Guid Name = new Guid("6e400004-b5a3-f393-e0a9-e50e24dcca9e");

        /// <summary>Bytes written to DATA at a time.</summary>
        public const int Piece = 180;

        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// The firmware versions the app ships (set by the platform head).
        /// </summary>
        public static Func<List<FirmwareInfo>> FirmwareInfoLoader { get; set; }

        static int Compare(string a, string b)
        {
            if (Version.TryParse(a, out var va) && Version.TryParse(b, out var vb))
                return va.CompareTo(vb);
            return string.CompareOrdinal(a, b);
        }

        /// <summary>The newest shipped firmware of the device's type, or null.</summary>
        static FirmwareInfo Newest(DeviceConnectionInfo info)
        {
            var list = FirmwareInfoLoader?.Invoke() ?? new List<FirmwareInfo>();
            FirmwareInfo newest = null;
            foreach (var f in list.Where(f => f.DeviceId == info.DeviceId && !string.IsNullOrEmpty(f.Version)))
                if (newest == null || Compare(f.Version, newest.Version) > 0)
                    newest = f;
            return newest;
        }

        public Task<bool> UpdateNeeded(DeviceConnectionInfo info)
        {
            var newest = Newest(info);
            var running = info.Firmware.Where(f => !string.IsNullOrEmpty(f.Version)).ToList();
            return Task.FromResult(newest != null && running.Count > 0 && running.Any(f => Compare(newest.Version, f.Version) > 0));
        }

        public Task<string> UpdateVersion(DeviceConnectionInfo info)
        {
            return Task.FromResult(Newest(info)?.Version ?? string.Empty);
        }

        public async Task UpdateFirmware(DeviceConnectionInfo info, OperationToken token)
        {
            var newest = Newest(info) ?? throw new Exception("No firmware for " + info.DeviceId);
            var image = newest.Raw ?? FileSystemTools.Instance.GetAsset("firmware/" + newest.File);
            await UpdateRawFirmware(info, new FirmwareInfo { DeviceId = newest.DeviceId, Version = newest.Version, Raw = image }, token);
        }

        public async Task UpdateRawFirmware(DeviceConnectionInfo info, FirmwareInfo firmware, OperationToken token)
        {
            var image = firmware.Raw ?? throw new ArgumentException("No firmware image");
            var link = await Connect(info);
            try
            {
                var start = new byte[5];
                start[0] = 1;
                BitConverter.GetBytes((uint)image.Length).CopyTo(start, 1);
                await Write(link, Control, start);
                for (int sent = 0; sent < image.Length; sent += Piece)
                {
                    if (token?.IsAborted == true)
                        throw new OperationCanceledException();
                    await Write(link, Data, image.Skip(sent).Take(Piece).ToArray());
                    if (token != null)
                        token.Progress = Math.Min(image.Length, sent + Piece) / (double)image.Length;
                }
                await Write(link, Control, new byte[] { 2 });
            }
            finally
            {
                await link.DisconnectAsync();
            }
        }

        /// <summary>
        /// Reads a data block of the given type; null when aborted.
        /// </summary>
        public async Task<byte[]> Download(DeviceConnectionInfo info, OperationToken token, int type)
        {
            var link = await Connect(info);
            try
            {
                await Write(link, Control, new byte[] { 3, (byte)type });
                var size = await link.ReadAsync(Service, Size, Timeout);
                if (size == null || size.Length < 4)
                    throw new Exception("Cant read block size!");
                int length = BitConverter.ToInt32(size, 0);
                var result = new MemoryStream();
                while (result.Length < length)
                {
                    if (token?.IsAborted == true)
                        return null;
                    var piece = await link.ReadAsync(Service, Data, Timeout);
                    if (piece == null || piece.Length == 0)
                        throw new Exception("Block read error!");
                    result.Write(piece, 0, (int)Math.Min(piece.Length, length - result.Length));
                    if (token != null)
                        token.Progress = result.Length / (double)length;
                }
                return result.ToArray();
            }
            finally
            {
                await link.DisconnectAsync();
            }
        }

        public async Task<bool> SetName(DeviceConnectionInfo info, string name)
        {
            var link = await Connect(info);
            try
            {
                return await link.WriteAsync(Service, Name, Encoding.UTF8.GetBytes(name ?? string.Empty), Timeout);
            }
            finally
            {
                await link.DisconnectAsync();
            }
        }

        static async Task<IGattLink> Connect(DeviceConnectionInfo info)
        {
            var link = DependencyService.Get<IGattLink>(DependencyFetchTarget.NewInstance) ?? throw new Exception("No Bluetooth GATT on this platform");
            if (!await link.ConnectAsync(info.Connection, Timeout))
                throw new Exception("GATT connection error!");
            return link;
        }

        static async Task Write(IGattLink link, Guid characteristic, byte[] value)
        {
            if (!await link.WriteAsync(Service, characteristic, value, Timeout))
                throw new Exception("GATT write error!");
        }
    }
}
