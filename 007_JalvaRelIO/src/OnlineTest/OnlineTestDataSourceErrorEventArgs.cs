/*
 * Event data for DeviceError on the online-test environment. It pairs the data source whose poll
 * failed with the exception that poll threw.
 */
using System;

namespace JalvaRel.IO.OnlineTest
{
	public class OnlineTestDataSourceErrorEventArgs : EventArgs
	{
		public OnlineTestDataSourceErrorEventArgs(IOnlineTestDataSource device, Exception exception)
		{
			Device = device;
			Exception = exception;
		}

		public IOnlineTestDataSource Device { get; }
		public Exception Exception { get; }
	}
}
