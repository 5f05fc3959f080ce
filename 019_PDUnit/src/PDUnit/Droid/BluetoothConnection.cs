/*
 * Manages one Bluetooth link to a paired device: an RFCOMM socket for byte streaming, plus a
 * firmware update path that also uses GATT. Start/StartAttempt resolve the device through the
 * adapter helpers, open the socket under _lock and start a background reader that raises Read for
 * each chunk received. WriteAsync, Stop, CheckDisconnected and Dispose share _socket, _readThread
 * and _isActive, and all teardown funnels through LocalDispose. UpdateFirmware is a separate timed
 * sequence; the GATT callbacks set flags that its wait helpers poll.
 */
using Android.Bluetooth;
using Android.Runtime;
using Java.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using JalvaRel.BLE.Standard;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;

namespace PDUnit.Droid
{
	[Preserve]
	public class BluetoothConnection : BluetoothGattCallback, IBluetoothConnection, IProgress
	{
		#region Fields

		/// <summary>
		/// The socket owned by the current session; Start replaces it and LocalDispose closes it
		/// and sets it to null.
		/// </summary>
		[Preserve]
		private BluetoothSocket _socket;
		/// <summary>
		/// Guards socket and reader-thread setup and teardown, so Start, WriteAsync and
		/// LocalDispose never overlap; Monitor is reentrant, so LocalDispose can lock again inside
		/// StartOtherThread.
		/// </summary>
		[Preserve]
		private readonly object _lock = new object();
		[Preserve]
		private readonly UUID DEFAULTUUID = UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");
		/// <summary>
		/// Cleared first during teardown so the reader loop and WriteAsync stop using the socket.
		/// </summary>
		[Preserve]
		bool _isActive;

		[Preserve]
		Thread _readThread;

		[Preserve]
		public bool IsActive
		{
			get
			{
				return _isActive;
			}
		}

		#endregion

		public BluetoothConnection()
		{
		}

		/// <summary>
		/// Used by the Xamarin runtime when it wraps an existing Java object.
		/// </summary>
		public BluetoothConnection(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		#region Async Methods

		/// <summary>
		/// Retries Start back to back with no pause until one succeeds, Abort is set or the timeout
		/// passes. The timeout is only checked between attempts, so a slow attempt can run past it.
		/// </summary>
		public async Task<bool> StartAttempt(BluetoothConnectionArgs args, CommCancellationToken control, TimeSpan timeout)
		{
			var watch = new System.Diagnostics.Stopwatch();

			watch.Start();

			while (watch.Elapsed < timeout)
			{
				if (control.Abort)
				{
					return false;
				}

				if (await Start(args))
				{
					return true;
				}
			}

			return false;
		}

		public async Task<bool> Start(BluetoothConnectionArgs args)
		{
			try
			{
				// The blocking connect runs on a pool thread so the caller's thread is not held.
				return await Task.Run(() =>
				{
					return StartOtherThread(args);
				});
			}
			catch (Exception exc)
			{
				OnError(exc);

				return false;
			}
		}

		bool StartOtherThread(BluetoothConnectionArgs args)
		{
			try
			{
				lock (_lock)
				{
					// Releases any earlier socket and reader before a new one is opened.
					LocalDispose();

					var uuid = string.IsNullOrEmpty( args.UUID ) ? DEFAULTUUID : UUID.FromString( args.UUID );
					BluetoothDevice device = null;

					// A non-empty address takes precedence, and the name is used only when no
					// address is given.
					if (!string.IsNullOrEmpty(args.Address))
					{
						device = FindBluetoothDevice( args.Address );
					}
					else
					{
						device = FindBluetoothByName( args.Name );
					}

					if (device == null)
					{
						throw new Exception( "Named device not found." );
					}

					_socket = device.CreateInsecureRfcommSocketToServiceRecord( uuid );
					_socket.Connect();

					_isActive = true;

					// A background thread does not keep the process alive if Stop is never called.
					_readThread = new Thread( ReadThread );
					_readThread.IsBackground = true;
					_readThread.Start();

					return true;
				}
			}
			catch (Exception exc)
			{
				OnError(exc);

				return false;
			}
		}

		/// <summary>
		/// The three GATT flags are set on Android's callback thread and polled by WaitFor and
		/// WaitForDC. UpdateFirmware resets them before each run.
		/// </summary>
		[Preserve]
		bool _gattConnected;

		[Preserve]
		bool _gattDiscovered;

		[Preserve]
		bool _gattDisconnected;

		[Preserve]
		public override void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnumAttribute] GattStatus status, [GeneratedEnumAttribute] ProfileState newState)
		{
			if (newState == ProfileState.Connected)
			{
				_gattConnected = true;
			}

			if (newState == ProfileState.Disconnected)
			{
				_gattDisconnected = true;
			}

			base.OnConnectionStateChange(gatt, status, newState);
		}

		[Preserve]
		public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnumAttribute] GattStatus status)
		{
			if (status == GattStatus.Success)
			{
				_gattDiscovered = true;
			}

			base.OnServicesDiscovered(gatt, status);
		}

		/// <summary>
		/// Polls every 100 ms and returns true as soon as a disconnect has been reported, or false
		/// once the span has passed.
		/// </summary>
		[Preserve]
		async Task<bool> WaitForDC(TimeSpan span)
		{
			var w = new System.Diagnostics.Stopwatch();

			w.Start();

			while (w.Elapsed < span)
			{
				if (_gattDisconnected)
				{
					return true;
				}

				await Task.Delay( 100 );
			}

			return false;
		}

		[Preserve]
		async Task<bool> WaitFor(TimeSpan span, bool connected)
		{
			var w = new System.Diagnostics.Stopwatch();

			w.Start();

			while (w.Elapsed < span)
			{
				if (connected)
				{
					if (_gattConnected)
					{
						return true;
					}

				}
				else
				{
					if (_gattDiscovered)
					{
						return true;
					}
				}

				await Task.Delay( 100 );
			}

			return false;
		}

		[Preserve]
		public async Task Pair(BluetoothConnectionArgs args)
		{
			// createBond is called through Java reflection, and only when the device is not
			// already bonded. Any failure is swallowed.
			await Task.Run(() =>
			{
				try
				{
					var device = FindBluetoothDevice(args.Address);

					if (device != null)
					{
						if (device.BondState != Bond.Bonded)
						{
							//2021.12.02 Само Създаване не работи. Трябва да се активира вътрешен метод.
							device.Class.GetMethod( "createBond", null ).Invoke( device, null );
						}
					}
				}
				catch
				{
				}
			});
		}

		[Preserve]
		public async Task Unpair(BluetoothConnectionArgs args)
		{
			await Task.Run(() =>
			{
				try
				{
					var device = FindBluetoothDevice(args.Address);

					if (device != null)
					{
						// Calls the removeBond method through Java reflection, whatever the
						// current bond state; errors are swallowed.
						device.Class.GetMethod( "removeBond", null ).Invoke( device, null );
					}
				}
				catch
				{
				}
			});
		}

		[Preserve]
		public async Task<bool> UpdateFirmware(BluetoothConnectionArgs args, byte[] data, byte[] pause)
		{
			try
			{
				OnProgress(0.0);

				var serviceId = UUID.FromString( "000000ff-0000-1000-8000-00805f9b34fb" );
				var characteristicId = UUID.FromString( "0000ff01-0000-1000-8000-00805f9b34fb" );
				// The same UUID string as DEFAULTUUID.
				var dataId = UUID.FromString( "00001101-0000-1000-8000-00805f9b34fb" );

				_gattConnected = false;
				_gattDiscovered = false;
				_gattDisconnected = false;

				var device = FindBluetoothDevice(args.Address);

				BluetoothSocket socket = null;

				var canWrite = false;

				socket = device.CreateInsecureRfcommSocketToServiceRecord( DEFAULTUUID );

				try
				{
					await socket.ConnectAsync();

					OnProgress(0.05);

					await Task.Delay( 5000 );

					OnProgress(0.1);

					// The pause payload goes out over a short-lived socket that is disposed before
					// the bond is reset.
					await socket.OutputStream.WriteAsync( pause, 0, pause.Length );
					await Task.Delay( 5000 );

					OnProgress(0.15);
					socket.Close();
				}
				finally
				{
					socket?.Dispose();
				}

				OnProgress(0.2);
				await Unpair( args );
				await Task.Delay( 3000 );

				OnProgress(0.25);
				await Pair( args );
				await Task.Delay( 10000 );

				OnProgress(0.3);

				// The callbacks of this object receive the GATT events for this connection.
				using (var gatt = device.ConnectGatt( Application.Context, false, this ))
				{
					var service = gatt.GetService( serviceId );

					// A null service means services are not known yet, so the code connects and
					// discovers them, waiting up to 20 s for each step.
					if (service == null)
					{
						gatt.Connect();

						await WaitFor(TimeSpan.FromSeconds( 20 ), true);

						gatt.DiscoverServices();

						await WaitFor(TimeSpan.FromSeconds( 20 ), false);
					}

					service = gatt.GetService( serviceId );

					if (service == null)
					{
						return false;
					}

					var characteristic = service.GetCharacteristic( characteristicId );

					// The length is sent as 4 bytes reversed from BitConverter's order, giving
					// big-endian on little-endian hosts. Example: 1500 bytes gives 0x000005DC,
					// sent as 00 00 05 DC.
					var size = BitConverter.GetBytes( (UInt32)data.Length );

					Array.Reverse( size );

					characteristic.SetValue( size );

					if (characteristic != null)
					{
						// A true result only means the write request was started, and canWrite
						// records that.
						if (gatt.WriteCharacteristic( characteristic ))
						{
							OnProgress(0.4);

							canWrite = true;
						}
					}

					gatt.Disconnect();

					// Waits up to 40 s for the disconnect callback before closing the GATT client.
					await WaitForDC( TimeSpan.FromSeconds( 40 ) );

					gatt.Close();
				}
				 
				await Task.Delay( 30000 );

				if (canWrite)
				{
					socket = device.CreateInsecureRfcommSocketToServiceRecord( dataId );

					try
					{
						await socket.ConnectAsync();

						await Task.Delay( 5000 );

						var offset = 0;

						// Sends in chunks of up to 600 bytes, with the last chunk cut to fit.
						// Example: 1500 bytes go out as 600, 600, 300.
						var maxSend = 600;

						while (offset < data.Length)
						{
							if (maxSend > (data.Length - offset))
							{
								maxSend = data.Length - offset;
							}

							await socket.OutputStream.WriteAsync( data, offset, maxSend );

							offset += maxSend;

							// Example: offset 600 of 1200 gives 0.40 + 0.5 × 0.50 = 0.65.
							OnProgress(ScaleValue(offset, 0, data.Length, 0.40, 0.90));
						}

						socket.Close();

						return true;
					}
					finally
					{
						socket?.Dispose();
					}
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Maps value linearly from [min, max] onto [minScale, maxScale] and clamps the result.
		/// When max equals min, 0/0 gives NaN and minScale is returned.
		/// </summary>
		private static double ScaleValue(double value, double min, double max, double minScale, double maxScale)
		{
			if (value < min)
			{
				return minScale;
			}

			if (value > max)
			{
				return maxScale;
			}

			var outlet = minScale + ((value - min) / (max - min)) * (maxScale - minScale);

			if (double.IsNaN(outlet) || double.IsInfinity(outlet))
			{
				return minScale;
			}

			if (outlet < minScale)
			{
				return minScale;
			}

			if (outlet > maxScale)
			{
				return maxScale;
			}

			return outlet;
		}

		#endregion

		#region Discovery

		[Preserve]
		static BluetoothAdapter GetAdapter()
		{
			var adapter = BluetoothAdapter.DefaultAdapter;

			if (adapter == null)
			{
				throw new Exception( "No Bluetooth adapter found." );
			}

			// Asks the adapter to turn on, then polls its state up to 64 times at 100 ms, about
			// 6.4 s, before checking again.
			if (!adapter.IsEnabled)
			{
				adapter.Enable();

				for (int i = 0; i < 64; i++)
				{
					if (adapter.State == State.On)
					{
						break;
					}

					System.Threading.Thread.Sleep( 100 );
				}
			}

			if (!adapter.IsEnabled)
			{
				throw new Exception( "Bluetooth adapter is disabled." );
			}

			return adapter;
		}

		[Preserve]
		public IEnumerable<KeyValuePair<string, string>> GetDevices()
		{
			var adapter = GetAdapter();

			// Lists bonded devices only, as name/address pairs.
			if (adapter != null)
				return adapter.BondedDevices.Select(d => new KeyValuePair<string, string>( d.Name, d.Address ) ).ToArray();
			else
				return null;
		}

		[Preserve]
		private static BluetoothDevice FindBluetoothByName(string name)
		{
			var output = GetAdapter().BondedDevices.Where(bd => bd.Name == name).FirstOrDefault();

			if (output == null)
			{
				throw new Exception( "Named device not found." );
			}

			return output;
		}

		[Preserve]
		private static BluetoothDevice FindBluetoothDevice(string deviceAddress)
		{
			var adapter = GetAdapter();

			// Parses a colon-separated hex address such as "AA:BB:CC:DD:EE:FF" into six bytes; a
			// part that is not hex throws FormatException.
			var address = deviceAddress
				.Trim()
				.Split( ':' )
				.Select( s => Convert.ToByte( s, 16 ) ).ToArray();

			return adapter.GetRemoteDevice( address );
		}

		[Preserve]
		public bool DeviceExists(string deviceAddress)
		{
			return true;
		}

		#endregion

		#region Reading

		[Preserve]
		void ReadThread()
		{
			try
			{
				int bytesRead = 0;

				var inStream = _socket.InputStream;

				var buffer = new byte[4096];

				while (_isActive && _socket.IsConnected)
				{
					bytesRead = inStream.Read( buffer, 0, buffer.Length ); // If no data was read from the Stream, the current thread is blocked until a byte is read, or the end of the Stream is detected.

					var outlet = new byte[bytesRead];

					Buffer.BlockCopy( buffer, 0, outlet, 0, bytesRead );

					OnRead( outlet );
				}
			}
			catch (ThreadInterruptedException)
			{
				//do nothing
			}
			catch (Exception e)
			{
				// Other read failures tear the connection down and are then reported through
				// Error.
				CheckDisconnected();

				OnError( e );
			}
		}

		[Preserve]
		void CheckDisconnected()
		{
			try
			{
				// Only tears down while a session is still active, so a failure after Stop does
				// not dispose a second time.
				if (_socket != null && _isActive)
				{
					LocalDispose();

					Dispose();
				}
			}
			catch
			{

			}
		}

		[Preserve]
		public void OnDisconneted()
		{
			Disconnected?.Invoke(this, new EventArgs());
		}

		[Preserve]
		public event BluetoothReadEventHandler Read;
		[Preserve]
		protected virtual void OnRead(byte[] data)
		{
			Read?.Invoke(this, new BluetoothReadEventArgs(data));
		}

		#endregion

		#region Events

		[Preserve]
		public event BluetoothErrorEventHandler Error;

		[Preserve]
		public event EventHandler Disconnected;

		[Preserve]
		public event FileTransferProgressEventHandler OperationProgress;

		protected virtual void OnProgress(double value)
		{
			OperationProgress?.Invoke(this, new FileTransferProgressEventArgs(value));
		}

		[Preserve]
		protected virtual void OnError(Exception exc)
		{
			Error?.Invoke(this, new BluetoothErrorEventArgs(exc));
		}

		#endregion

		#region Stop

		[Preserve]
		public async Task Stop()
		{
			try
			{
				// Teardown runs on a pool thread because closing the socket can block.
				await Task.Run(LocalDispose);

				Dispose();
			}
			catch (Exception e)
			{
				OnError(e);
			}
		}

		#endregion

		#region Write

		[Preserve]
		public async Task WriteAsync(byte[] buffer)
		{
			await Task.Run(() => 
			{
				try
				{
					lock(_lock)
					{
						// Writes are silently dropped when no session is active.
						if (_socket == null || !_isActive)
						{
							return;
						}

						if (_socket.IsConnected)
						{
							_socket.OutputStream?.Write( buffer, 0, buffer.Length );
						}
					}
				}
				catch
				{
					// A failed write tears the session down instead of raising an error.
					CheckDisconnected();
				}
			});
		}
		#endregion

		#region Dispose

		[Preserve]
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Errors from LocalDispose are swallowed, and the finally block still lets the
				// base class dispose.
				if (disposing)
				{
					LocalDispose();
				}
			}
			catch
			{
			}
			finally
			{
				ContinueDispose(disposing);
			}
		}

		void LocalDispose()
		{
			lock (_lock)
			{
				try
				{
					// Cleared first so the reader loop stops before the socket closes under it.
					_isActive = false;

					if (_socket != null)
					{
						if (_socket.IsConnected)
						{
							_socket.Close();
						}

						_socket.Dispose();
					}

					if (_readThread != null)
					{
						_readThread.Interrupt();
					}

					_readThread = null;
				}
				finally
				{
					// The finally block clears the references even if Close or Dispose throws, so
					// the next Start begins from a clean state.
					_socket = null;

					_readThread = null;
				}
			}
		}

		[Preserve]
		void ContinueDispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					base.Dispose(disposing);
				}
			}
			catch
			{
			}
		}

		#endregion
	}
}
