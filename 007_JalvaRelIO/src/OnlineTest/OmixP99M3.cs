/*
 * Polls one Modbus device and turns its register readings into three values stored in an
 * OnlineTestValueStorage. Connect must run before Update, since Update does nothing while Master
 * is null or IsActive is false. Any failure in Update clears IsActive before rethrowing, so a
 * polling caller knows to reconnect.
 */
using Modbus.Device;
using System;
using System.Diagnostics;

namespace JalvaRel.IO.OnlineTest
{
	public class OmixP99M3 : IOnlineTestDataSource
	{
		public const string KEY = "OMIXP99M3";

		public bool IsActive { get; set; }
		public string Key => KEY;
		public ModbusMaster Master { get; private set; }
		public ConnectionSettings Connection { get; set; }
		public string Title => "Omix P99-M3-1-k-RS485-N2";
		public Stopwatch LastPolledWatch { get; } = new Stopwatch();
		public int Interval { get; set; } = 1000;

		public void Connect()
		{
			// Releases any earlier master before building a new one, so Connect can be called
			// again after a failure.
			Dispose();
			Master = Connection.CreateModbusMaster();
			IsActive = true;
			LastPolledWatch.Restart();
		}

		public void Dispose()
		{
			try
			{
				IsActive = false;
				Master?.Dispose();
			} catch
			{
			}
		}

		public void Update(OnlineTestValueStorage valueStorage)
		{
			try
			{
				if (Master == null || !IsActive) return;

				// Restarted before the reads, so the caller's Interval pacing counts from the
				// start of this poll.
				LastPolledWatch.Restart();
				var current = Master.ReadHoldingRegisters(Connection.ModbusAddress, 0x0003, 2);
				var temparature = Master.ReadHoldingRegisters(Connection.ModbusAddress, 0x0017, 3);

				if (temparature == null || temparature.Length == 0) throw new TimeoutException();
				if (current == null || current.Length == 0) throw new TimeoutException();


				var dt = DateTime.Now;
				// Example: temparature[0]=2300 and current[0]=50 give 230 * 5 / 1000 = 1.15,
				// stored with the 3 passed to Append.
				valueStorage.Append(temparature[0] / 10.0 * (current[0] / 10.0) / 1000.0, dt, 3);
				valueStorage.Append(temparature[1] / 1000.0 * current[1], dt, 4);
				valueStorage.Append(temparature[2] / 100.0, dt, 5);
			} catch (Exception exc)
			{
				IsActive = false;
				throw exc;
			}
		}
	}
}
