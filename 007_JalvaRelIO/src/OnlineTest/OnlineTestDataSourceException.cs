/*
 * Wraps a data source failure so that its message starts with the device Title. The original
 * exception is kept as InnerException and the source as Caller.
 */
using System;

namespace JalvaRel.IO.OnlineTest
{
	public class OnlineTestDataSourceException : Exception
	{
		public OnlineTestDataSourceException(Exception source, IOnlineTestDataSource device):base(device.Title + ": " + source.Message, source)
		{
			Caller = device;
		}

		public IOnlineTestDataSource Caller { get; }
	}
}
