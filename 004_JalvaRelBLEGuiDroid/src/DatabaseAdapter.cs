/*
 * Stores BLE devices, their signals and sampled values in a SQLite file, and loads signal
 * templates from the app's assets or from an override XML file in private app storage. Every
 * operation opens its own connection to the same database path. SaveDeviceInfo, SelectValues,
 * InsertValuesAsync and DropArchive serialize on _lock. Values are written on a worker task:
 * InsertValues hands the device to InsertValuesAsync, which resolves each signal's row id,
 * creating device and signal rows as needed, stores changed values and prunes rows older than 30
 * days. MainActivity must be set before the template and file methods run, because they read
 * assets and private files through it. Most errors are swallowed and turned into empty results.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaRel.BLE.Mapping;
using JalvaRel.Vibration.Client;
using PDUnit.Communication;
using netExtensionLib.Xml;
using SQLite;

namespace JalvaRel.BLE.Gui.Droid
{
  public class DatabaseAdapter : IDatabaseAdapter
  {
    const string FILENAME_DEVICES = "bledevices.xml";
    const string FILENAME_TEMPLATES = "templates.xml";

    /// <summary>
    /// Resolved once per process and shared by every connection this class opens.
    /// </summary>
    private static readonly string DATAPATH = FileHelper.GetLocalFilePath("sensors.db3");

    private readonly object _lock = new object();

    private static readonly System.Text.Encoding enc = new System.Text.UTF8Encoding(true);

    public DatabaseAdapter ()
    {
      CreateDatabase();
    }

    /// <summary>
    /// sqlite-net CreateTable keeps existing tables and rows, so running this on every construction
    /// does not lose data; only SQLiteException is caught, any other error escapes the constructor.
    /// </summary>
    private void CreateDatabase ()
    {
      try {
        using ( var db = new SQLiteConnection(DATAPATH) ) {
          db.CreateTable<DbDevice>();
          db.CreateTable<DbSignal>();
          db.CreateTable<DbValue>();
        }
      }
      catch ( SQLiteException ex ) {
        Console.WriteLine(ex.Message);
      }
    }

    /// <summary>
    /// Prefers a language-specific asset; for example, a current culture of de-DE gives
    /// templates.de.xml. It falls back to templates/templates.xml when that asset is absent or any
    /// step throws.
    /// </summary>
    private static string GetBaseTemplateFileName ()
    {
      try {
        var loc = new Localize();
        var culture = loc.GetCurrentCultureInfo();
        var name = $"templates.{culture.TwoLetterISOLanguageName}.xml";
        if ( MainActivity.Assets.List("templates").Contains(name) ) {
          return $"templates/{name}";
        }
        return "templates/templates.xml";
      }
      catch {
        return "templates/templates.xml";
      }
    }

    /// <summary>
    /// Empty body; both template loaders pass their result through it.
    /// </summary>
    void CheckTemplates (SignalGroupCollection templates)
    {
    }

    /// <summary>
    /// Not guarded, so a missing asset or invalid XML throws to the caller.
    /// </summary>
    public SignalGroupCollection LoadTemplates ()
    {
      string xml;
      using ( StreamReader r = new StreamReader(MainActivity.Assets.Open(GetBaseTemplateFileName())) )
        xml = r.ReadToEnd();
      var col =  xml.StringDeserializeAs<SignalGroupCollection>();
      CheckTemplates(col);
      return col;
    }

    public static global::Android.App.Activity MainActivity { get; set; }

    /// <summary>
    /// Stored addresses are dash-separated, hence '-'; any error yields an empty collection.
    /// </summary>
    public DeviceSaveInfoCollection LoadDeviceInfo ()
    {
      try {
        var result = new DeviceSaveInfoCollection();
        using ( var db = new SQLiteConnection(DATAPATH) ) {
          foreach ( var v in db.Query<DbDevice>("select * from DbDevice") ) {
            result.Items.Add(new DeviceSaveInfo {
              Address = BleAddress.Parse(v.Address, '-'),
              Name = v.Name,
              TemplateName = v.Template
            });
          }
        }
        return result;
      }
      catch(Exception e) {
        Console.WriteLine(e.Message);
        return new DeviceSaveInfoCollection();
      }
    }

    /// <summary>
    /// An empty collection drops and recreates all three tables, deleting signals and archived
    /// values too. Otherwise rows matched by address are updated and the rest are inserted; devices
    /// missing from the collection are never removed.
    /// </summary>
    public void SaveDeviceInfo (DeviceSaveInfoCollection collection)
    {
      lock ( _lock ) {
        try {
          using ( var db = new SQLiteConnection(DATAPATH) ) {
            if ( collection.Items.Count == 0 ) {
              db.DropTable<DbDevice>();
              db.DropTable<DbSignal>();
              db.DropTable<DbValue>();
              db.CreateTable<DbDevice>();
              db.CreateTable<DbSignal>();
              db.CreateTable<DbValue>();
            } else {
              //Try update
              var matched = db.Query<DbDevice>("select * from DbDevice").Join(collection.Items, a => a.Address, b => b.Address.Address, (a, b) => new {a, b});
              foreach ( var v in matched ) {
                v.a.Name = v.b.Name;
                v.a.Template = v.b.TemplateName;
              }
              if ( matched.Any() ) {
                db.UpdateAll(matched.Select(q => q.a), true);
              }

              //Try insert
              foreach ( var v in collection.Items.Except(matched.Select(i => i.b)) ) {
                db.Insert(new DbDevice {
                  Address = v.Address.Address,
                  Name = v.Name,
                  Template = v.TemplateName
                });
              }
            }
          }
        }
        catch {
        }
      }
    }

    /// <summary>
    /// Both time bounds are exclusive; a signal without ExternalID has never been stored, so it
    /// yields an empty list without opening the database.
    /// </summary>
    public List<KeyValuePair<DateTime, double>> SelectValues (BleDevice device, SignalValue signal, DateTime from, DateTime to)
    {
      lock ( _lock ) {
        try {
          var result = new List<KeyValuePair<DateTime, double>>();
          if ( signal.ExternalID != null ) {
            using ( var db = new SQLiteConnection(DATAPATH) ) {
              var vals = db.Query<DbValue>("select * from DbValue where IDSignal=? and Time>? and Time<?", signal.ExternalID, from, to);
              result.AddRange(vals.Select(v => new KeyValuePair<DateTime, double>(v.Time, v.Value)));
            }
          }
          return result;
        }
        catch {
          return new List<KeyValuePair<DateTime, double>>();
        }
      }
    }


    /// <summary>
    /// Returns at once; the write runs on a task, and a device with no template or no values writes
    /// nothing.
    /// </summary>
    public void InsertValues (BleDevice device)
    {
      if ( device.Template == null || device.Values.Count == 0 ) return;

      Task.Factory.StartNew(InsertValuesAsync, device);
    }

    private void InsertValuesAsync (object state)
    {
      lock ( _lock ) {
        try {
          var device = state as BleDevice;
          if ( device == null ) return;
          // Only visible signals whose SaveMode is not Ignore are stored.
          var signals = device.Values.Where(i => i.SourceSignal.IsVisible && i.SourceSignal.SaveMode != SignalSaveMode.Ignore).ToArray();

          using ( var db = new SQLiteConnection(DATAPATH) ) {
            // Поиск сигналов в базе (для старой версии)
            DbDevice find = null;
            // The device lookup runs only when some signal lacks a cached row id; if every signal
            // has one, find stays null.
            if ( signals.Any(v => v.ExternalID == null) ) {
              find = db.Query<DbDevice>("select * from DbDevice where Address=?", device.Address.Address).FirstOrDefault();
              if ( find == null ) {
                find = new DbDevice { Address = device.Address.Address, Name = device.Name };
                if ( device.Template != null ) {
                  find.Template = device.Template.Name;
                }
                db.Insert(find);
              }
              // Stored signals are matched to current ones by Address, so ids from earlier runs
              // are reused instead of creating duplicate signal rows.
              var findedSignals = db.Query<DbSignal>("select * from DbSignal where IDDevice=?", find.ID).Join(signals, a => a.Address, b => b.SourceSignal.Address, (a, b) => new {Signal = a, Value = b});
              foreach ( var pair in findedSignals ) {
                pair.Value.ExternalID = pair.Signal.ID;
              }
            }

            // Запись данных от сигналов
            foreach ( var signal in signals.Where(i => i.SourceSignal.IsVisible) ) {
              if ( signal.ExternalID == null ) {
                // find is non-null here: a signal without ExternalID means the lookup above ran
                // and either found or inserted the device.
                var nsignal = new DbSignal { IDDevice = find.ID, Address = signal.SourceSignal.Address };
                db.Insert(nsignal);
                // sqlite-net writes the new autoincrement ID back into nsignal on Insert; caching
                // it on the signal lets later calls skip the lookup.
                signal.ExternalID = nsignal.ID;
              }

              // NaN samples are skipped entirely: nothing is inserted, nothing is pruned and
              // ValuePrevious is left unchanged.
              if ( !Double.IsNaN(signal.Value) ) {
                var value = Convert.ToSingle(signal.Value);
                // Compared as float, so changes below float precision are not stored; for example,
                // 1.00000001 and 1.0 both become 1f.
                if ( signal.ValuePrevious != value ) {
                  db.Insert(new DbValue {
                    IDSignal = signal.ExternalID.Value,
                    Time = signal.Time,
                    Value = value
                  });
                }
                signal.ValuePrevious = value;
                // Runs for every stored non-NaN sample of this signal; a sample at time T deletes
                // this signal's rows older than T minus 30 days.
                db.Query<DbValue>("delete from DbValue where IDSignal=? and Time<?", signal.ExternalID.Value, signal.Time.Subtract(TimeSpan.FromDays(30))); // Чистка старых значений
              }
            }
          }
        }
        catch{}
      }
    }

    /// <summary>
    /// A missing or unreadable override file makes LoadFile return null, which becomes an empty
    /// collection.
    /// </summary>
    public SignalGroupCollection LoadTemplatesOverride ()
    {
      try {
        var res = LoadFile<SignalGroupCollection>(FILENAME_TEMPLATES);
        if ( res == null )
          return new SignalGroupCollection();
        CheckTemplates(res);
        return res;
      }
      catch {
        return new SignalGroupCollection();
      }
    }

    public void SaveTemplatesOverride (SignalGroupCollection templates)
    {
      try {
        SaveFile(templates, FILENAME_TEMPLATES);
      }
      catch {
      }
    }

    
    
    /// <summary>
    /// Serialization or write errors are swallowed, so the caller cannot tell whether the save
    /// succeeded.
    /// </summary>
    static void SaveFile<T>(T data, string filename)
    {
      try {
        var str = data.StringSerializeAs();
        WriteContent(filename, enc.GetBytes(str));
      }
      catch {}
    }

    /// <summary>
    /// Returns null on any failure, including a missing file.
    /// </summary>
    static T LoadFile<T>(string filename) where T: class
    {
      try {
        var str = ReadContent(filename);
        return enc.GetString(str).StringDeserializeAs<T>();
      }
      catch {
        return null;
      }
    }

    /// <summary>
    /// FileCreationMode.Private replaces any existing content of the file.
    /// </summary>
    private static void WriteContent (string fileName, byte[] data)
    {
      //create save file
      using (var stream = MainActivity.OpenFileOutput(fileName, Android.Content.FileCreationMode.Private)) {
        stream.Write(data, 0, data.Length);
      }
    }

    /// <summary>
    /// Copies in 16 KB chunks until Read returns 0, so the stream's length need not be known in
    /// advance.
    /// </summary>
    public static byte[] ReadFully (global::System.IO.Stream input)
    {
        byte[] buffer = new byte[16 * 1024];
        using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream())
        {
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
                ms.Write(buffer, 0, read);
            }
            return ms.ToArray();
        }
    }

    private static byte[] ReadContent (string filename)
    {
      // Open the stream and read its contents
      using (var stream = MainActivity.OpenFileInput(filename)) {
        return ReadFully(stream);
      }
    }

    /// <summary>
    /// Only values are cleared; device and signal rows keep their ids, so ExternalID values cached
    /// in memory stay valid.
    /// </summary>
    public void DropArchive ()
    {
      lock ( _lock ) {
        try {
          using ( var db = new SQLiteConnection(DATAPATH) ) {
            db.DropTable<DbValue>();
            db.CreateTable<DbValue>();
          }
        }
        catch {
        }
      }
    }
  }
}
