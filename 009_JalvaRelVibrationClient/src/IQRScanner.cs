/*
 * Abstracts an asynchronous QR scan whose task yields the result as a string.
 */
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Client
{
    public interface IQRScanner
    {
        Task<string> Scan();
    }
}
