/*
 * Keeps the top-level tasks of a measurement plan and loads or saves them as a whole through the
 * netExtensionLib file serializer. Save and Load share one static lock, so writes and reads do not
 * overlap in this process. Load calls SetOwners after deserialization, because Owner links are not
 * stored.
 */
using netExtensionLib.Xml;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace PDUnit.DataModel
{
    public class MeasurementTaskList : INotifyPropertyChanged
    {
        public ObservableCollection<MeasurementTask> Tasks { get; set; } = new ObservableCollection<MeasurementTask>();

        public string Version { get; set; }

        private void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task SaveAsync(string fileName)
        {
            await Task.Run(() => Save(fileName));
        }

        public void CleanupEmpty()
        {
            // The matching tasks are first copied into an array, so the collection can be changed
            // while removing them. A task counts as empty when no point-group node exists anywhere
            // in its tree.
            foreach (var e in Tasks.Where(i => !i.AllPoints.Any()).ToArray())
            {
                Tasks.Remove(e);
            }

        }

        public void Merge(MeasurementTaskList tasks)
        {
            if (tasks == null)
                return;
            // The timestamp is renewed on every non-null merge, even when the incoming list is
            // empty.
            Changetime = System.DateTime.Now;

            foreach (var t in tasks.Tasks)
            {
                // Top-level tasks are matched by Group and Id in the same way as
                // MeasurementTask.Merge; run SetOwners afterwards so added tasks get correct
                // owners.
                var old = Tasks.FirstOrDefault(i => i.Group == t.Group && i.Id == t.Id);

                if (old == null)
                    Tasks.Add(t);
                else
                    old.Merge(t);
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.IEnumerable<MeasurementTask> AllPoints
        {
            get => Tasks.SelectMany(t => t.AllPoints);
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.IEnumerable<MeasurementTask> All
        {
            get => Tasks.SelectMany(t => t.All);
        }


        public void SetOwners()
        {
            foreach (var t in Tasks)
                t.SetOwner();
        }


        public static async Task<MeasurementTaskList> LoadAsync(string path, bool throwException = false)
        {
            return await Task.Run(() => { return Load(path, throwException); });
        }

        /// <summary>
        /// Static, so it serializes Save and Load across all instances and threads in the process.
        /// </summary>
        public static object SaveLock { get; } = new object();

        public void Save(string fileName)
        {
            lock (SaveLock)
            {
                // Write failures are passed on to the caller, so it knows the file was not
                // written.
                this.FileSerializeAs(fileName);
            }

        }

        public static MeasurementTaskList Load(string path, bool throwException = false)
        {
            lock (SaveLock)
            {
                try
                {

                    // A null result is passed on unchanged; otherwise the Owner links are rebuilt
                    // before the list is returned.
                    var res = path.FileDeserializeAs<MeasurementTaskList>();
                    res?.SetOwners();

                    return res;
                }
                catch (System.Exception e)
                {
                    // By default any failure gives null; with throwException the exception is
                    // thrown again to the caller.
                    if (throwException)
                        throw e;
                    return null;
                }
            }
        }

        public System.DateTime Changetime { get; set; } = System.DateTime.Now;

        public const string PENDINGNAME = "pendingusertasks.ptl";

        public MeasurementTask GetFirstPair()
        {
            // A pair is only searched for when the list has exactly one top-level task; otherwise
            // the result is null.
            if (Tasks.Count == 1)
            {
                return Tasks[0].GetFirstPair();
            }
            return null;
        }
    }
}
