/*
 * Describes a pollable data source for online tests. It has a key, a title, connection settings
 * and a polling interval, and a Stopwatch tracks its last poll. Connect opens the source, and
 * Update writes readings into an OnlineTestValueStorage. It also declares the threshold status
 * values and the error event delegate.
 */
using System;
using JalvaRel.IO.F73;
using JalvaRel.Data;
using JalvaRel.IO.Core;
using Modbus.Device;
using System.Diagnostics;
using WeltaRel;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using WeltaRel.Hub;

namespace JalvaRel.IO.OnlineTest
{
    public interface IOnlineTestDataSource : IDisposable
    {
        bool IsActive { get; }

        string Key { get; }

        string Title { get; }

        ConnectionSettings Connection { get; set; }

        Stopwatch LastPolledWatch { get; }

        int Interval { get; set; }

        void Connect();

        void Update(OnlineTestValueStorage valueStorage);
    }

    public enum OnlineTestThresholdStatus
    {
        Pending,
        Processing,
        Ok,
        Faulted
    }

    public delegate void OnlineTestDataSourceErrorEventHandler(object sender, OnlineTestDataSourceErrorEventArgs e);
}
