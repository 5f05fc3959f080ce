using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The platform's file services: shared storage, assets, media scan and toasts.
    /// </summary>
    public interface IFileSystemHelper
    {
        void FileScan(IEnumerable<string> paths);
        byte[] GetAsset(string path);
        void LongAlert(string message);
        Task StartScanFilesAsync(IEnumerable<string> paths);
        string GetStorageRoot();
    }
}
