/*
 * Records and replays online-test value data in QDB files. OnlineTestPlayer writes one package per
 * time key, taken from storage.Pack, or opens an existing file with its keys sorted.
 * OnlineTestPlayerComplex pairs it with a RuntimePlayer. While recording, both append for the same
 * descriptor. SaveTo then finalizes the value file with the settings XML as its footer, converts
 * the PD file and moves both files. On playback, Load reads that footer back, and each
 * IndexChanged from the PD player pulls the value package stored under the same tick key.
 */
using netExtensionLib.QDB;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.IO.OnlineTest
{


	public class OnlineTestPlayer:IDisposable
	{
		public const string EXTENSION = "msot";
		private QDBCore _file;
		/// <summary>
		/// Filled only by the read constructor. It stays null for a player created to write.
		/// </summary>
		private readonly long[] _indexKeys;
		private readonly DateTime _created;
		private readonly object _lock = new object();
		private bool _isPaused;

		private string _filename;
		private DateTime _last = DateTime.MinValue;

		/// <summary>
		/// Creates the directory if needed and names the file after created.Ticks with the msot
		/// extension, so two recordings with the same creation time share one path.
		/// </summary>
		public OnlineTestPlayer(string directory, DateTime created)
		{
			if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
			_created = created;
			_filename = Path.Combine(directory, $"{_created.Ticks}.{EXTENSION}");
			_file = new QDBCore(_filename, false);
			IsWriting = true;
		}

		/// <summary>
		/// Keys are sorted ascending so that playback can walk them in time order.
		/// </summary>
		public OnlineTestPlayer(string fileName, bool isReadOnly)
		{
			_filename = fileName;
			_file = new QDBCore(_filename, isReadOnly);
			_indexKeys = _file.Index.Keys.OrderBy(k => k).ToArray();
		}

		public long[] Index => _indexKeys;
		public bool IsWriting { get; }


		public async Task AppendAsync(OnlineTestValueStorage storage, DateTime time)
		{
			await Task.Run(() => { Append(storage, time); });
		}

		/// <summary>
		/// Each package is stored under time.Ticks. A null package is skipped, and write errors are
		/// swallowed, so a failed append just leaves a gap.
		/// </summary>
		public void Append(OnlineTestValueStorage storage, DateTime time)
		{
			try
			{
				var package = storage.Pack(time, 2);
				if (package == null) return;
				_file?.Append(time.Ticks, package);
			}
			catch 
			{
			}
		}
		public QDBCore File => _file;
		public long[] IndexKeys => _indexKeys;
		public DateTime Created => _created;


		public bool IsPaused { get => _isPaused; set => _isPaused = value; }
		public string Filename
		{
			get => _filename;
			set => _filename = value;
		}

		public void Dispose()
		{
			try 
			{
				if (_file != null) _file.Dispose();
				// Nulling the field makes later Append calls no-ops through _file?.
				_file = null;
			}catch 
			{
			}
		}
	}

	public class OnlineTestPlayerComplex : IDisposable
	{
		public OnlineTestSettings Settings { get; private set; }
		public DateTime CreationTime { get; } = DateTime.Now;
		

		public OnlineTestValueStorage Storage { get; }

		public RuntimePlayer PdPlayer { get; }
		public OnlineTestPlayer ValuePlayer { get; }


		/// <summary>
		/// Recording setup. Both players receive the same CreationTime.
		/// </summary>
		public OnlineTestPlayerComplex(OnlineTestSettings settings, OnlineTestValueStorage storage, string tempDirecroty)
		{
			PdPlayer = new RuntimePlayer(tempDirecroty, CreationTime);
			ValuePlayer = new OnlineTestPlayer(tempDirecroty, CreationTime);
			Settings = settings;
			Storage = storage;
		}

		/// <summary>
		/// Playback setup. It starts with an empty storage that is filled as the PD player moves
		/// its index.
		/// </summary>
		public OnlineTestPlayerComplex(string pdFilePath, string infoFilePath)
		{
			ValuePlayer = new OnlineTestPlayer(infoFilePath, true);
			PdPlayer = new RuntimePlayer(pdFilePath, true);
			Storage = new OnlineTestValueStorage();
			PdPlayer.IndexChanged += PdPlayer_IndexChanged;
		}

		/// <summary>
		/// The event argument is used as a tick key into the value file, so playback only works
		/// when both files were written with matching time keys.
		/// </summary>
		private void PdPlayer_IndexChanged(object sender, long e)
		{
			try
			{
				var data = ValuePlayer.File.Read(e);
				if (data == null) return;

				// Ticks are read back as local time, matching the DateTime values used when the
				// file was written.
				var t = new DateTime(e, DateTimeKind.Local);
				Storage.AppendPackage(t, data);
			}catch
			{
			}
		}

		public async Task LoadAsync()
		{
			await Task.Run(() => { Load(); });
		}

		public async Task FillStorageAsync()
		{
			await Task.Run(() => { FillStorage(); });
		}

		/// <summary>
		/// Loads every recorded package into Storage in ascending key order.
		/// </summary>
		private void FillStorage()
		{
			foreach (var i in ValuePlayer.Index.OrderBy(j => j))
			{
				var data = ValuePlayer.File.Read(i);
				if (data != null) Storage.AppendPackage(new DateTime(i, DateTimeKind.Local), data);
			}
		}

		/// <summary>
		/// Settings come from the XML footer that SaveTo writes. A file without a footer gives
		/// default settings.
		/// </summary>
		private void Load()
		{
			var footer = ValuePlayer.File.ReadFooter();
			if (footer == null)
			{
				Settings = new OnlineTestSettings();
				return;
			}

			Settings = netExtensionLib.Xml.SerializationExtension.StringDeserializeAs<OnlineTestSettings>(System.Text.Encoding.UTF8.GetString(footer));
		}

		/// <summary>
		/// Runs both writes at the same time, using the descriptor time as the value key. A null
		/// descriptor is ignored, and errors are swallowed.
		/// </summary>
		public async Task AppendAsync(F73.MonitorDataObtainedEventArgs args)
		{
			try 
			{
				if (args?.Descriptor == null) return;

				var a = PdPlayer.AppendAsync(args);
				var b = ValuePlayer.AppendAsync(Storage, args.Descriptor.Time);

				await Task.WhenAll(a, b);
			}catch 
			{
			}
		}

		/// <summary>
		/// Overwrites a file of the same name in the target directory.
		/// </summary>
		private void MoveTo(string file, string directory)
		{
			var f = Path.Combine(directory, Path.GetFileName(file));
			if (File.Exists(f)) File.Delete(f);

			File.Move(file, f);

		}

		public async Task SaveToAsync(string directory)
		{
			await Task.Run(() => { SaveTo(directory); });
		}

		/// <summary>
		/// The order matters. Dispose releases both files before they are reopened, the footer is
		/// written before the value file is moved, and the PD file is converted before it is moved.
		/// The int.MaxValue argument is passed to Convert unchanged.
		/// </summary>
		public void SaveTo(string directory)
		{
			Dispose();
			using (var qdb = new QDBCore(ValuePlayer.Filename, false))
			{
				qdb.FinalizeFile(System.Text.Encoding.UTF8.GetBytes(netExtensionLib.Xml.SerializationExtension.StringSerializeAs(Settings)));
			}


			using (var player = new RuntimePlayer(PdPlayer.Filename, false))
			{
				player.Convert(int.MaxValue);
			}

			MoveTo(PdPlayer.Filename, directory);
			MoveTo(ValuePlayer.Filename, directory);

		}

		public async Task DisposeAndRemoveAsync()
		{
			await Task.Run(() => { DisposeAndRemove(); });
		}

		/// <summary>
		/// Deletes both files after closing them. Errors are swallowed, so a file that cannot be
		/// deleted stays on disk without notice.
		/// </summary>
		public void DisposeAndRemove()
		{
			try 
			{
				Dispose();

				if (File.Exists(PdPlayer.Filename))
					File.Delete(PdPlayer.Filename);

				if (File.Exists(ValuePlayer.Filename))
					File.Delete(ValuePlayer.Filename);
			}
			catch 
			{
			}
		}

		public void Dispose()
		{
			PdPlayer?.Dispose();
			ValuePlayer?.Dispose();
		}
	}

}
