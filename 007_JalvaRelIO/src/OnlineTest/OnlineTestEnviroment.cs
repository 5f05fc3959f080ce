/*
 * Runs online-test polling. It builds data sources from the settings, connects them, and then
 * polls each one on its own background thread into one shared OnlineTestValueStorage. Poll
 * failures are reported through DeviceError rather than stopping the loop, and an inactive device
 * is reconnected on the next pass. Dispose sets IsDisposed and interrupts the threads, which ends
 * every loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace JalvaRel.IO.OnlineTest
{

	public class OnlineTestEnviroment : IDisposable
	{
		public OnlineTestDeviceList DeviceList { get; } = new OnlineTestDeviceList();
		private List<Thread> ReadThreads { get; } = new List<Thread>();

		public List<IOnlineTestDataSource> Devices { get; } = new List<IOnlineTestDataSource>();

		public OnlineTestEnviroment(OnlineTestSettings settings)
		{
			Settings = settings;
			ValueStorage = new OnlineTestValueStorage();
			// A device whose key has no registered type is skipped without notice.
			foreach (var d in settings.Deices)
			{
				var device = DeviceList.Activate(d.Key);
				if (device != null)
				{
					device.Connection = d.Connection;
					device.Interval = d.Interval;
					Devices.Add(device);
				}
			}
		}

		private async Task ConnectAllInactiveAsync()
		{
			await Task.Run(() => { ConnectAllInactive(); });
		}

		/// <summary>
		/// Connects each inactive device and polls it once to check that it answers. The first
		/// failure is wrapped and thrown, so the devices after it are not tried.
		/// </summary>
		private void ConnectAllInactive()
		{
			foreach (var d in Devices)
			{
				if (!d.IsActive)
				{
					try
					{
						d.Connect();
						d.Update(ValueStorage);
					}
					catch (Exception exc)
					{
						throw new OnlineTestDataSourceException(exc, d);
					}
				}
			}

		}




		public async Task StartAsync()
		{
			await Task.Run(() => { Start(); });
		}



		/// <summary>
		/// If ConnectAllInactive throws, no poll threads are created. When it succeeds, every
		/// device gets its own thread.
		/// </summary>
		public void Start()
		{
			ReadThreads.Clear();
			ConnectAllInactive();

			foreach (var d in Devices)
			{
				var th = new Thread(PollLoop) { IsBackground = true };
				th.Start(d);
				ReadThreads.Add(th);
			}

		}

		public event OnlineTestDataSourceErrorEventHandler DeviceError;
		protected virtual void OnDeviceError(IOnlineTestDataSource device, Exception exception)
		{
			DeviceError?.Invoke(this, new OnlineTestDataSourceErrorEventArgs(device, exception));
		}

		

		/// <summary>
		/// One loop per device. An active device is polled when Interval has passed and otherwise
		/// sleeps for the remainder. Example: with Interval 250 and 100 ms elapsed, it sleeps 150
		/// ms. An inactive device is reconnected, followed by a full Interval sleep.
		/// </summary>
		private void PollLoop(object state)
		{
		
			try 
			{

				if ((state is IOnlineTestDataSource device))
				{
					while (!IsDisposed)
					{
						try
						{
							if (device.IsActive)
							{
								if (!device.LastPolledWatch.IsRunning || device.LastPolledWatch.ElapsedMilliseconds > device.Interval)
								{
									device.Update(ValueStorage);
									// Trims the shared storage to the last TrendSpanSec seconds
									// after every poll.
									ValueStorage.Cleanup(Settings.TrendSpanSec);
								}
								else
								{
									var dif = device.Interval - device.LastPolledWatch.ElapsedMilliseconds;
									if (dif > 0) Thread.Sleep((int)dif);
								}
							}
							else
							{
								if (!IsDisposed)
									device.Connect();
								Thread.Sleep(device.Interval);
							}
						}catch (Exception exc)
						{
							// After Dispose, an interrupted Sleep or a closed master throws. This
							// exits the loop quietly instead of raising DeviceError.
							if (IsDisposed) return;
							OnDeviceError(device, exc);
						}

					}
				}
			}catch
			{
			}
		}

		public OnlineTestSettings Settings { get; }
		public OnlineTestValueStorage ValueStorage { get; }
		public bool IsDisposed { get; private set; }

		/// <summary>
		/// IsDisposed is set first so that every loop stops. Interrupt then wakes threads blocked
		/// in Thread.Sleep.
		/// </summary>
		public void Dispose()
		{
			try 
			{
				IsDisposed = true;
				foreach (var d in Devices)
					d.Dispose();

				foreach (var th in ReadThreads)
					th.Interrupt();

				ReadThreads.Clear();
			}catch
			{
			}
		}
	}
}
