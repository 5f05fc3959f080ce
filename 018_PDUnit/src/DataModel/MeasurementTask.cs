/*
 * Holds a tree of measurement tasks in which group nodes own subtasks through Subs and point-group
 * leaves own recorded file paths in Files. Owner links are not serialized, so SetOwner must
 * rebuild them after loading before any upward walk (paths, indexer, enablement, navigation)
 * works. File changes and cache resets raise PropertyChanged on the node and then on its owners,
 * so bound views of ancestors refresh their done state, icons and counts. Diagnostic states and
 * results are stored per node and gathered recursively over the subtree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace PDUnit.DataModel
{
    /// <summary>
    /// A node in the task tree; Group decides whether it is a point leaf that owns files or a
    /// container whose state is derived from Subs.
    /// </summary>
    public class MeasurementTask : INotifyPropertyChanged
    {
        /// <summary>
        /// Key/value pairs kept in a list; SetParam and GetParam treat the first entry with a
        /// matching key as the only one.
        /// </summary>
        public List<TaskParam> Param { get; set; } = new List<TaskParam>();
        public TaskGroup Group { get; set; } = TaskGroup.PointGroup;
        public TaskMeasurement Measurement { get; set; } = TaskMeasurement.Other;

        private bool _icChecked;
        private bool _canCheck;


        /// <summary>
        /// Subscribed to in the constructor and again in the Files setter, so every replaced
        /// collection keeps notifying this node and its owner.
        /// </summary>
        private ObservableCollection<string> _files = new ObservableCollection<string>();
        /// <summary>
        /// Cached count of existing files in this subtree; null means the count is unknown and
        /// FileCount will start a recount.
        /// </summary>
        private int? _fileCount;

        public ObservableCollection<MeasurementTask> Subs { get; set; } = new ObservableCollection<MeasurementTask>();
        public ObservableCollection<MeasurementTaskDiagnosticResult> DiagnosticResults { get; set; } = new ObservableCollection<MeasurementTaskDiagnosticResult>();

        public MeasurementTask()
        {
            _files.CollectionChanged += _files_CollectionChanged;
            // The command forwards to the static LongPressHandler with this node, and its
            // can-execute check always returns true.
            LongPress = new Command(() => LongPressHandler?.Invoke(this), () => true);
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public double Reading { get; set; }

        public string Model { get; set; }
        public string City { get; set; }

        /// <summary>
        /// Sets Owner directly; nodes built by the deserializer instead get their owner later
        /// through SetOwner.
        /// </summary>
        public MeasurementTask(MeasurementTask owner) : this()
        {
            this.Owner = owner;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public MeasurementTask Next { get; set; }


        public void SetNext(bool jumpOverClearence)
        {
            Next = GetNext(jumpOverClearence);
        }


        /// <summary>
        /// Finds the point with the largest Order below this one that shares Measurement and is not
        /// Noise, searching the grandparent's points. If there is none, it falls back to the noise
        /// point with the lowest Order. It returns null for noise tasks, when jumpOverClearence is
        /// false, and when there is no owner.
        /// </summary>
        public MeasurementTask GetPrevious(bool jumpOverClearence)
        {
            if (Type == TaskType.Noise)
            {
                return null;
            }


            if (jumpOverClearence)
            {
                if (Owner != null && Owner.Owner != null)
                {

                    // With jumpOverClearence the search spans the grandparent's points, so it
                    // crosses sibling groups; for example, Orders 1, 4 and 7 searched from 7 give
                    // 4.
                    var previous = Owner.Owner.AllPoints.Where(p => p.Type != TaskType.Noise && p.Measurement == Measurement && p.Order < this.Order).OrderByDescending(i => i.Order).FirstOrDefault();
                    if (previous == null)
                    {
                        previous = Owner.Owner.AllPoints.Where(p => p.Type == TaskType.Noise && p.Measurement == Measurement).OrderBy(i => i.Order).FirstOrDefault();
                    }
                    return previous;

                } 
                else if(Owner!=null)
                {
                    var previous = Owner.AllPoints.Where(p => p.Type != TaskType.Noise && p.Measurement == Measurement && p.Order < this.Order).OrderByDescending(i=> i.Order).FirstOrDefault();
                    if (previous == null)
                    {
                        previous = Owner.AllPoints.Where(p => p.Type == TaskType.Noise && p.Measurement == Measurement).OrderBy(i => i.Order).FirstOrDefault();
                    }
                    return previous;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the non-noise point with the next higher Order and the same Measurement. With
        /// jumpOverClearence it looks under the grandparent; otherwise it looks under the owner.
        /// Noise tasks, and a missing owner or grandparent, give null.
        /// </summary>
        public MeasurementTask GetNext(bool jumpOverClearence)
        {
            if (Type == TaskType.Noise)
            {
                return null;
            }

            if (jumpOverClearence)
            {
                if (Owner != null && Owner.Owner != null)
                {

                    return Owner.Owner.AllPoints.Where(p => p.Type != TaskType.Noise && p.Measurement == Measurement && p.Order > this.Order).OrderBy(i => i.Order).FirstOrDefault();

                }
            }
            else if (Owner != null)
            {
                return Owner.AllPoints.Where(p => p.Type != TaskType.Noise && p.Measurement == Measurement && p.Order > this.Order).OrderBy(i => i.Order).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// The file work runs on a background thread; the notifications in InvalidateFileIcons run
        /// afterwards, on the awaiting context.
        /// </summary>
        public async Task DeleteFilesAsync(bool keepLast)
        {
            await Task.Run(() => DeleteFiles(keepLast));
            InvalidateFileIcons();
        }

        public void InvalidateFileIcons()
        {
            DropCount();
            OnPropertyChanged("IsDone");
            OnPropertyChanged("FileCount");
            OnPropertyChanged("FileColor");
            OnPropertyChanged("ChildState");

        }

        /// <summary>
        /// Deletes the files of this node, oldest first, and then those of every sub. With
        /// keepLast, the loop stops once a single path is left, so the newest file survives.
        /// </summary>
        private void DeleteFiles(bool keepLast)
        {
            if (Files.Count > 0)
            {
                // The order is taken from a snapshot array, because Files.Remove changes the
                // collection being walked.
                foreach (var f in Files.OrderBy(f => FileNameToTime(f)).ToArray())
                {
                    if (keepLast && Files.Count == 1)
                    {
                        return;
                    }

                    if (System.IO.File.Exists(f))
                    {
                        System.IO.File.Delete(f);
                    }

                    // The path is removed from Files even when the file is already gone from disk,
                    // so stale entries are cleared too.
                    Files.Remove(f);
                }
            }
            foreach (var sub in this.Subs)
            {
                sub.DeleteFiles(keepLast);
            }

        }

        /// <summary>
        /// Reads the file name without its extension as a tick count, so "12345.dat" gives a
        /// DateTime of 12345 ticks. Any name that does not parse gives MinValue, which sorts such
        /// files first.
        /// </summary>
        private static DateTime FileNameToTime(string file)
        {
            try
            {
                return new System.DateTime(long.Parse(System.IO.Path.GetFileNameWithoutExtension(file)));
            }
            catch
            {

                return DateTime.MinValue;
            }
        }

        public MeasurementTask GetRoot()
        {
            if (Owner == null)
                return this;

            return Owner.GetRoot();
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IcChecked
        {
            get { return _icChecked; }
            set
            {
                _icChecked = value;
                OnPropertyChanged("IcChecked");

            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool CanCheck
        {
            get { return _canCheck; }
            set
            {
                _canCheck = value;
                OnPropertyChanged("CanCheck");
            }
        }

        /// <summary>
        /// Updates the first entry with this key, or appends a new one. If Param is null, the value
        /// goes into an entry that is not stored anywhere.
        /// </summary>
        public void SetParam(string key, string value)
        {
            var param = Param?.FirstOrDefault(p => p.Key == key);
            if (param == null)
            {
                param = new TaskParam() { Key = key };
                Param?.Add(param);
            }
            param.Value = value;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int FileCount
        {
            // On a cache miss this calls CountFiles, which can finish after the getter returns. In
            // that case the getter returns 0 now, and the real count arrives later through
            // PropertyChanged. Any exception clears the cache and yields 0.
            get { try { if (_fileCount.HasValue) return _fileCount.Value; CountFiles(); return _fileCount.HasValue ? _fileCount.Value : 0; } catch { _fileCount = null; return 0; } }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Xamarin.Forms.Color FileColor
        {
            // Reads only the cached count and never starts a count, so it shows red until
            // FileCount has filled the cache with a positive value.
            get { return _fileCount.HasValue && _fileCount.Value > 0 ? Xamarin.Forms.Color.Green : Xamarin.Forms.Color.Red; }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string ChildState
        {
            get
            {
                try
                {
                    if (Group == TaskGroup.PointGroup)
                        return FileCount.ToString();

                    // For groups this shows done/total over the non-noise direct subs plus the
                    // subtree file count; for example, two non-noise subs with one done and four
                    // files give "1/2 (4)".
                    return $"{Subs.Count(s => s.Type != TaskType.Noise && s.IsDone)}/{Subs.Count(s => s.Type != TaskType.Noise)} ({FileCount})";

                }
                catch
                {
                    return null;
                }
            }

        }

        /// <summary>
        /// Clears the cached count and repeats this up to the root, because every ancestor's count
        /// includes this node's files.
        /// </summary>
        public void DropCount()
        {
            _fileCount = null;

            OnPropertyChanged("FileCount");
            OnPropertyChanged("FileColor");
            OnPropertyChanged("ChildState");

            if (Owner != null)
            {
                Owner.DropCount();
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int? FixedMeasurementTime { get; set; }

        /// <summary>
        /// When no point in the subtree lists a file, the count is set to 0 synchronously.
        /// Otherwise File.Exists is checked for every listed path on a worker thread, and the count
        /// is stored when it completes. The change events at the end make bindings read the value
        /// again, including when this finishes after FileCount has returned.
        /// </summary>
        private async void CountFiles()
        {
            if (!AllPoints.SelectMany(p => p.Files).Any())
            {
                _fileCount = 0;

            }
            else
            {
                var res = await Task.Run(() =>
                {
                    try
                    {
                        var n = 0;
                        foreach (var f in AllPoints.SelectMany(p => p.Files))
                        {
                            if (System.IO.File.Exists(f))
                                n++;
                        }
                        return n;
                    }
                    catch
                    {
                        return 0;
                    }

                });

                _fileCount = res;
            }
            OnPropertyChanged("FileCount");
            OnPropertyChanged("FileColor");
            OnPropertyChanged("ChildState");
        }

        public string GetParam(string key)
        {
            return Param?.FirstOrDefault(p => p.Key == key)?.Value;
        }

        /// <summary>
        /// Matches each incoming sub by Group and Id: unmatched subs are added as they are, and
        /// matched ones are merged recursively. Added subs keep their existing Owner value until
        /// SetOwner is run again.
        /// </summary>
        public void Merge(MeasurementTask task)
        {
            foreach (var s in task.Subs)
            {
                var old = Subs.FirstOrDefault(i => i.Group == s.Group && i.Id == s.Id);

                if (old == null)
                    Subs.Add(s);
                else
                    old.Merge(s);
            }
        }
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.IEnumerable<MeasurementTask> All
        {
            get
            {
                yield return this;
                // Yields in pre-order: the node first, then each sub's whole subtree in Subs
                // order.
                foreach (var task in Subs.SelectMany(s => s.All))
                {
                    yield return task;
                }
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public IEnumerable<MeasurementTask> AllPoints
        {
            get
            {
                // Only point-group nodes are yielded, but the walk still descends into the subs of
                // every node.
                if (Group == TaskGroup.PointGroup)
                    yield return this;

                foreach (var task in Subs.SelectMany(s => s.AllPoints))
                {
                    yield return task;
                }
            }
        }

        /// <summary>
        /// Walks down chains of single-child nodes and returns the first node with more than one
        /// sub. If no such node is found, it returns the deepest EqGroup node on the way back up,
        /// or null. For example, a root with one sub A that has three subs returns A.
        /// </summary>
        public MeasurementTask GetFirstPair()
        {
            if (Subs.Count > 1)
            {
                return this;
            }
            else
            {
                foreach (var s in Subs)
                {
                    var m = s.GetFirstPair();
                    if (m != null)
                    {
                        return m;
                    }
                }

                if (this.Group == TaskGroup.EqGroup)
                {
                    return this;
                }
            }
            return null;
        }

        /// <summary>
        /// Relinks Owner throughout the subtree; it must run after deserialization or Merge, before
        /// any method that walks upward.
        /// </summary>
        public void SetOwner()
        {
            foreach (var t in Subs)
            {
                t.Owner = this;
                t.SetOwner();

            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public MeasurementTask Owner { get; private set; }

        /// <summary>
        /// Checks this node, then its direct noise subs (returning the first), then asks each owner
        /// in turn, nearest first.
        /// </summary>
        public MeasurementTask FindNoise()
        {
            if (Type == TaskType.Noise)
                return this;
            foreach (var n in this.Subs.Where(s => s.Type == TaskType.Noise))
                return n;

            return Owner?.FindNoise();
        }

        /// <summary>
        /// When the subtree has no non-noise point left, this node is detached from its owner,
        /// which rechecks in the same way. The call then also continues upward from this node's
        /// owner.
        /// </summary>
        private void RemoveOnlyNoise()
        {
            if (!AllPoints.Any(p => p.Type != TaskType.Noise))
                Remove(true);

            if (Owner != null)
                Owner.RemoveOnlyNoise();
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsRemoved { get; set; }

        /// <summary>
        /// A root has no owner to remove it from, so nothing happens to it. A removed node keeps
        /// its Owner reference and is only marked by IsRemoved.
        /// </summary>
        public void Remove(bool removeUp = true)
        {
            if (Owner != null)
            {
                Owner.Subs.Remove(this);
                IsRemoved = true;
                if (removeUp)
                    Owner.RemoveOnlyNoise();

            }
        }

        public TaskPriority Priority { get; set; }
        public TaskType Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string LongName
        {
            get
            {
                if (Owner != null)
                    return Owner.Name + "/" + Name;
                return Name;
            }
        }
        public string Part { get; set; }
        public string Dydj { get; set; }
        public int Order { get; set; }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string Title
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                    return Name;

                return Model;
            }
        }

        /// <summary>
        /// The assigned collection must not be null, because the setter subscribes to it straight
        /// away.
        /// </summary>
        public ObservableCollection<string> Files
        {
            get
            {
                return _files;
            }
            set
            {
                if (_files != null)
                    _files.CollectionChanged -= _files_CollectionChanged;
                _files = value;
                _files.CollectionChanged += _files_CollectionChanged;
                OnPropertyChanged("Files");
            }
        }

        public void Invalidate()
        {
            OnPropertyChanged("IsDone");
            OnPropertyChanged("Done");
            OnPropertyChanged("Icon");
            OnPropertyChanged("ChildState");
            DropCount();
        }

        /// <summary>
        /// Siblings' IsEnabled and Opacity depend on whether mandatory points are done, so a file
        /// change here refreshes all of them as well as the owner's status.
        /// </summary>
        private void _files_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            OnPropertyChanged("IsDone");
            OnPropertyChanged("Done");
            OnPropertyChanged("Icon");
            OnPropertyChanged("ChildState");


            if (Owner != null)
            {
                foreach (var s in Owner.Subs)
                {
                    s.OnPropertyChanged("IsEnabled");
                    s.OnPropertyChanged("Opacity");

                }

                Owner.OnPropertyChanged("IsDone");
                Owner.OnPropertyChanged("Done");
                Owner.OnPropertyChanged("Icon");
                Owner.OnPropertyChanged("ChildState");
            }
        }


        /// <summary>
        /// Joins the Ids of the nearest MainGrpup, EqGroup and PointGroup nodes at or above this
        /// one, for example "M1/E2/P3"; a missing level leaves an empty segment.
        /// </summary>
        public string TestPointCode()
        {
            return this[TaskGroup.MainGrpup]?.Id + "/" + this[TaskGroup.EqGroup]?.Id + "/" + this[TaskGroup.PointGroup]?.Id;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsDone
        {
            get
            {
                try
                {
                    // A point counts as done when at least one of its listed files exists on disk;
                    // a group counts as done when all its subs are done, which is also true when
                    // it has none.
                    if (Group == TaskGroup.PointGroup)
                    {
                        foreach (var f in _files)
                        {
                            if (System.IO.File.Exists(f))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                    else
                        return Subs.All(s => s.IsDone);
                }
                catch
                {
                    return false;
                }
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string Done
        {
            get
            {
                if (!IsDone)
                    return string.Empty;
                return Translate.Get("TaskDone");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public MeasurementTask this[TaskGroup group]
        {
            get
            {
                if (Group == group)
                    return this;

                return Owner?[group];
            }
        }

        public static string MakeValidPathName(string name) { return FilePathTools.MakeValidFileName(name); }


        /// <summary>
        /// Uses this node's raw Name but builds the owners' segments through GetPath, so only the
        /// ancestors' names are sanitized; root R, group E and point P give R, E and P joined with
        /// the platform separator.
        /// </summary>
        public string GetFullName(string path = null)
        {
            if (string.IsNullOrEmpty(path))
                path = Name;
            else
                path = System.IO.Path.Combine(Name, path);
            if (Owner != null)
            {
                return Owner.GetPath(path);
            }
            return path;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string OenwrName
        {
            get
            {
                if (Owner != null)
                {
                    return Owner.GetFullName();
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// Builds a relative path from the root down to this node out of sanitized names, with each
        /// owner putting its own segment in front of the path so far.
        /// </summary>
        public string GetPath(string path = null)
        {
            if (string.IsNullOrEmpty(path))
                path = MakeValidPathName(Name);
            else
                path = System.IO.Path.Combine(MakeValidPathName(Name), path);
            if (Owner != null)
            {
                return Owner.GetPath(path);
            }
            return path;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string Icon
        {
            get
            {
                if (Group == TaskGroup.PointGroup)
                {
                    if (!IsDone)
                    {
                        return "point_undone.png";
                    }
                    else
                    {
                        return "point_done.png";
                    }
                }
                else
                {
                    if (!IsDone)
                    {
                        return "task_undone.png";
                    }
                    else
                    {
                        return "task_done.png";
                    }

                }
            }
        }




        /// <summary>
        /// Looks for a mandatory, unfinished point among the point-group subs of this node, leaving
        /// out exept. If none is found, it repeats the check at each owner up to the root.
        /// </summary>
        public bool HasUndoneMandatory(MeasurementTask exept)
        {
            var r = Subs.Where(s => s != exept && s.Group == TaskGroup.PointGroup).Any(p => p.Priority == TaskPriority.Mandatory && !p.IsDone);
            if (r)
                return r;
            return Owner != null ? Owner.HasUndoneMandatory(exept) : false;
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public bool IsEnabled
        {
            // A root is always enabled; any other node is disabled while any mandatory point under
            // its owner chain other than itself is not done.
            get { return Owner == null ? true : !Owner.HasUndoneMandatory(this); }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public double Opacity
        {
            get { return (IsEnabled ? 1 : 0.5); }
        }


        /// <summary>
        /// Defaults to -1, so a node that has never been set does not raise the maximum above any
        /// state that has been assigned.
        /// </summary>
        private int _diagnosticState = -1;
        [XmlAttribute("state")]
        public int DiagnosticState { get { return _diagnosticState; } set {
                // The value is only stored and announced when it actually changes.
                if (_diagnosticState == value)
                    return;
                _diagnosticState = value;
                OnPropertyChanged("DiagnosticState");
            }
        }

        /// <summary>
        /// Takes the largest DiagnosticState in the subtree, including this node; it is computed
        /// again on every read of MaxState.
        /// </summary>
        private int GetMaxState()
        {
            int m = _diagnosticState;
            foreach (var s in this.Subs)
                m = Math.Max(m, s.GetMaxState());
            return m;
        }

        /// <summary>
        /// Yields, in pre-order, each node in the subtree together with its results collection,
        /// skipping nodes whose collection is empty.
        /// </summary>
        public IEnumerable<KeyValuePair<MeasurementTask,ObservableCollection<MeasurementTaskDiagnosticResult>>> GetAllDiagnosticResults()
        {
            if(DiagnosticResults.Count>0)
                yield return new KeyValuePair<MeasurementTask, ObservableCollection<MeasurementTaskDiagnosticResult>>(this, DiagnosticResults);

            foreach(var s in this.Subs)
            {
                foreach (var d in s.GetAllDiagnosticResults())
                    yield return d;
            }
        }


        /// <summary>
        /// Writes a translated header and then, for each node, its Name and the Title of each of
        /// its results, each followed by a blank line.
        /// </summary>
        public static string DetailsText(IEnumerable<KeyValuePair<MeasurementTask, ObservableCollection<MeasurementTaskDiagnosticResult>>> details)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.AppendLine(Translate.Get("ReturnedDiagnosisResult") + ":");
            text.AppendLine(string.Empty);

            foreach (var pair in details)
            {
                text.AppendLine(pair.Key.Name + ":");
                text.AppendLine(string.Empty);
                foreach (var r in pair.Value)
                {
                    text.AppendLine(r.Title);
                    text.AppendLine(string.Empty);
                }

            }

            return text.ToString();
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public int MaxState
        {
            get
            {
                return GetMaxState();
            }
        }

        /// <summary>
        /// Only raises MaxState change events down the subtree, because MaxState has no cache to
        /// clear.
        /// </summary>
        public void ResetMaxState()
        {
            OnPropertyChanged("MaxState");
            foreach (var s in this.Subs)
                s.ResetMaxState();
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public System.Windows.Input.ICommand LongPress { get; }
        /// <summary>
        /// Static and shared, so one handler receives the long presses of every task.
        /// </summary>
        public static Action<MeasurementTask> LongPressHandler { get; set; }
    }



    public class MeasurementTaskDiagnosticResult : INotifyPropertyChanged
    {
        private int _type;
        private float _probability;
        private string _name;

        [XmlAttribute("type")]
        public int Type
        {
            get {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            } 
        }
        [XmlAttribute("prob")]
        public float Probability { get { return _probability; } set
            {
                _probability = value;
                OnPropertyChanged("Probability");
            }
        }
        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string Name { get { return _name; } set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [XmlIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public string Title
        {
            get
            {
                // Rounds to one decimal place, so a Name of X with a Probability of 12.34 shows as
                // "X: 12.3%".
                return $"{Name}: {System.Math.Round(Probability, 1)}%";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
