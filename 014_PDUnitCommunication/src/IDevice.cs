/*
 * Declares device members: read-only type, title and description text, plus a settable id, version
 * and BLE address.
 */
using System;

namespace PDUnit.Communication
{
    /// <summary>
    /// Драйвер устройства
    /// </summary>
    public interface IDevice
    {
        string Type { get; }
        string Title { get; }
        string Description { get; }
        string UniqueId { get; set; }
        string Version{ get; set; }
        /// <summary>
        /// The address's text form is six two-digit hex bytes joined by dashes.
        /// </summary>
        BleAddress Address { get; set; }
    }
}
