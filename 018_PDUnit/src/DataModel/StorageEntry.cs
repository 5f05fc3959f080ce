using JalvaRel.Data;
using JalvaRel.IO;
using netExtensionLib.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PDUnit.DataModel
{
    /// <summary>
    /// A folder or a stored measurement in the data folder. A measurement is one dataset file
    /// (ticks.msrt/msac/mshf/mste) with its companions of the same stem beside it: the settings
    /// (.msds), the waveform (.mswf), the waveform collection (.mswc), the audio (.zwav), the
    /// attributes (.msat) and the attachments (.msbd).
    /// </summary>
    public class StorageEntry : INotifyPropertyChanged
    {
        public const string SETTINGS = "msds";
        public const string WAVEFORM = "mswf";
        public const string WAVEFORMS = "mswc";
        public const string ATTRIBUTES = "msat";
        public const string BINDINGS = "msbd";

        /// <summary>
        /// Dataset extensions and the measurement each holds.
        /// </summary>
        public static readonly Dictionary<string, StorageEntryMeasurement> Measurements = new Dictionary<string, StorageEntryMeasurement>
        {
            { "msrt", StorageEntryMeasurement.UHF },
            { "mshf", StorageEntryMeasurement.HF },
            { "msac", StorageEntryMeasurement.AC },
            { "mste", StorageEntryMeasurement.TEV },
        };

        private string _path;
        private string _name;
        private bool _canCheck;
        private bool _icChecked;

        public StorageEntry(StorageEntry parent, string path, StorageEntryType type)
        {
            Parent = parent;
            Type = type;
            Path = path;
        }

        public StorageEntry Parent { get; set; }

        public StorageEntryType Type { get; }

        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                if (value != null)
                    _name = Type == StorageEntryType.Folder ? System.IO.Path.GetFileName(value.TrimEnd('/', '\\')) : System.IO.Path.GetFileNameWithoutExtension(value);
                OnPropertyChanged(nameof(Path));
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(HintOneLine));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The line under the name in a list: a measurement's time and kind.
        /// </summary>
        public string HintOneLine => Type == StorageEntryType.Folder ? string.Empty : $"{Time:G} {GetMeasurementTypeName()}";

        public string Icon => Type == StorageEntryType.Folder ? "folder.png" : "file.png";

        public bool IsFolder => Type == StorageEntryType.Folder;

        /// <summary>
        /// Lower-case extension without the dot ("msrt").
        /// </summary>
        public string Extension => Type == StorageEntryType.File && _path != null ? System.IO.Path.GetExtension(_path).TrimStart('.').ToLowerInvariant() : string.Empty;

        /// <summary>
        /// A dataset is named after its time in ticks; other files and folders give their last write time.
        /// </summary>
        public DateTime Time
        {
            get
            {
                try
                {
                    if (Type == StorageEntryType.File && long.TryParse(System.IO.Path.GetFileNameWithoutExtension(_path), out var ticks) && ticks > 0 && ticks <= DateTime.MaxValue.Ticks)
                        return new DateTime(ticks);
                    return Type == StorageEntryType.Folder ? Directory.GetLastWriteTime(_path) : File.GetLastWriteTime(_path);
                }
                catch
                {
                    return DateTime.MinValue;
                }
            }
        }

        public StorageEntryMeasurement? Measurement => Measurements.TryGetValue(Extension, out var m) ? m : (StorageEntryMeasurement?)null;

        public string GetMeasurementTypeName() => Measurement?.ToString() ?? Extension;

        public bool CanCheck
        {
            get => _canCheck;
            set { _canCheck = value; OnPropertyChanged(nameof(CanCheck)); }
        }

        public bool IcChecked
        {
            get => _icChecked;
            set { _icChecked = value; OnPropertyChanged(nameof(IcChecked)); }
        }

        public string Companion(string extension) => System.IO.Path.ChangeExtension(_path, extension);

        public string SettingsFile => Companion(SETTINGS);
        public string WaveformFile => Companion(WAVEFORM);
        public bool WaveformExists => Type == StorageEntryType.File && File.Exists(WaveformFile);
        public string WaveformCollectionFile => Companion(WAVEFORMS);
        public bool WaveformCollectionExists => Type == StorageEntryType.File && File.Exists(WaveformCollectionFile);

        /// <summary>
        /// Attachments of a folder are kept inside it, those of a measurement beside it.
        /// </summary>
        public string BindingsFile => Type == StorageEntryType.Folder ? System.IO.Path.Combine(_path, "." + BINDINGS) : Companion(BINDINGS);

        public string AttributesFile => Type == StorageEntryType.Folder ? System.IO.Path.Combine(_path, "." + ATTRIBUTES) : Companion(ATTRIBUTES);

        /// <summary>
        /// The dataset and its companions (the same stem in the same folder).
        /// </summary>
        public IEnumerable<string> GetFiles()
        {
            var dir = System.IO.Path.GetDirectoryName(_path);
            var stem = System.IO.Path.GetFileNameWithoutExtension(_path);
            if (!Directory.Exists(dir))
                return Enumerable.Empty<string>();
            return Directory.GetFiles(dir).Where(f => System.IO.Path.GetFileNameWithoutExtension(f) == stem).ToArray();
        }

        #region Attributes

        /// <summary>
        /// Null until CheckAttributesAsync has run.
        /// </summary>
        public StorageEntryAttributes Attributes { get; private set; }

        /// <summary>
        /// Reads the attributes file; a missing or unreadable file gives empty attributes. A
        /// device type given is kept as DT.
        /// </summary>
        public async Task CheckAttributesAsync(string deviceType = null)
        {
            Attributes = await Task.Run(() => StorageEntryAttributes.Load(AttributesFile));
            if (deviceType != null)
            {
                Attributes["DT"] = deviceType;
                await SaveAttributesAsync();
            }
        }

        public async Task SaveAttributesAsync()
        {
            var attributes = Attributes;
            if (attributes == null)
                return;
            var path = AttributesFile;
            await Task.Run(() => attributes.Save(path));
        }

        #endregion

        /// <summary>
        /// The settings the measurement was made with (.msds), or null.
        /// </summary>
        public async Task<AppSettings> LoadSettings()
        {
            var path = SettingsFile;
            return await Task.Run(() =>
            {
                try
                {
                    return File.Exists(path) ? path.FileDeserializeAs<AppSettings>() : null;
                }
                catch
                {
                    return null;
                }
            });
        }

        #region Matrix

        /// <summary>
        /// Reads the PRPD matrices from the dataset's footer; a dataset not yet converted gets its
        /// footer built from its entries (without writing it). offlinePlsFormat: whether the
        /// footer had to be built here.
        /// </summary>
        public MatrixCollection ConvertFromOnlineMatrix(out bool offlinePlsFormat)
        {
            using (var player = new RuntimePlayer(_path, true))
            {
                player.IsPaused = true;
                offlinePlsFormat = player.NeedConversion();
                return offlinePlsFormat ? MatrixConverter.Parse(player.CreateFooter()) : player.LoadMatrix();
            }
        }

        /// <summary>
        /// Like ConvertFromOnlineMatrix, tried up to attempts times while the file is busy (it may
        /// still be converted after saving); null when it cannot be read.
        /// </summary>
        public async Task<MatrixCollection> TryGetMatrix(int attempts)
        {
            for (int i = 0; i < attempts; i++)
            {
                try
                {
                    return await Task.Run(() => ConvertFromOnlineMatrix(out _));
                }
                catch
                {
                    if (i < attempts - 1)
                        await Task.Delay(300);
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Zips the entry (a folder with all it holds, a measurement with its companions) into
        /// folder, the paths relative to the parent folder; a comment goes into the archive's
        /// content description. Returns the archive path.
        /// </summary>
        public async Task<string> CreateArchive(string folder, string comment)
        {
            return await Task.Run(() =>
            {
                Directory.CreateDirectory(folder);
                var archive = System.IO.Path.Combine(folder, (Name ?? "data") + ".zip");
                if (File.Exists(archive))
                    File.Delete(archive);

                var root = Parent?.Path ?? System.IO.Path.GetDirectoryName(_path.TrimEnd('/', '\\'));
                var files = Type == StorageEntryType.Folder
                    ? Directory.GetFiles(_path, "*", SearchOption.AllDirectories)
                    : GetFiles().ToArray();

                var description = new ContentDescriptionList();
                using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
                {
                    foreach (var f in files)
                    {
                        var name = System.IO.Path.GetRelativePath(root, f).Replace('\\', '/');
                        zip.CreateEntryFromFile(f, name);
                        description.Items.Add(new ContentDescription { Path = name, Comment = comment });
                    }
                    if (!string.IsNullOrEmpty(comment))
                    {
                        description.CheckPaths();
                        var entry = zip.CreateEntry((Name ?? "data") + "." + ContentDescriptionList.EXTENSION);
                        using (var s = entry.Open())
                        using (var w = new StreamWriter(s, System.Text.Encoding.Unicode))
                            w.Write(description.StringSerializeAs());
                    }
                }
                return archive;
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public override string ToString() => Path;
    }

    /// <summary>
    /// Key/value attributes of a stored measurement (EQN, TPC, L_LAT, DT, ...); a missing key reads as null.
    /// </summary>
    public class StorageEntryAttributes : Dictionary<string, string>
    {
        // Edits save at once, each on its own task: one file is written by one at a time.
        private static readonly object FileLock = new object();

        public new string this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        public static StorageEntryAttributes Load(string path)
        {
            var result = new StorageEntryAttributes();
            try
            {
                lock (FileLock)
                {
                    if (File.Exists(path))
                    {
                        foreach (var a in XDocument.Load(path).Root.Elements("A"))
                            result[(string)a.Attribute("K")] = (string)a.Attribute("V");
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        public void Save(string path)
        {
            XDocument document;
            lock (this)
                document = new XDocument(new XElement("Attributes", this.Where(p => p.Value != null).Select(p => new XElement("A", new XAttribute("K", p.Key), new XAttribute("V", p.Value)))));
            lock (FileLock)
                document.Save(path);
        }
    }
}
