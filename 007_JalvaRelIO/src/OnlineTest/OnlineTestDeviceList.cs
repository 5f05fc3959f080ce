/*
 * Maps device keys to data source types and creates instances by reflection. Only the OmixP99M3
 * key is registered.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.IO.OnlineTest
{
	public class OnlineTestDeviceList
	{
		public Dictionary<string, Type> DeviceTypes = new Dictionary<string, Type>
		{
			{ OmixP99M3.KEY, typeof(OmixP99M3) }
		};

		/// <summary>
		/// Creates a throwaway instance just to read its Title, and always disposes it. An unknown
		/// key or a failing constructor yields null.
		/// </summary>
		public string GetName(string key)
		{
			IOnlineTestDataSource device = null;

			try
			{
				device = Activate(key);
				return device?.Title;
			} catch
			{
				return null;	
			}
			finally
			{
				device?.Dispose();
			}
		}

		public IOnlineTestDataSource Activate(string key)
		{

			if (DeviceTypes.TryGetValue(key, out var t))
			{
				// The registered type needs a public parameterless constructor. A type that does
				// not implement the interface yields null through the as cast.
				return Activator.CreateInstance(t) as IOnlineTestDataSource;
			}

			return null;
		}


	}
}
