/*
 * Records monitor snapshots into a QDBCore file keyed by timestamp ticks and plays them back. The
 * directory constructor starts a new recording that Append and AppendAsync fill in the background.
 * The file constructor opens a recording, sorts its keys into IndexKeys, and starts a 25 ms timer.
 * Each tick moves a playback clock forward by real elapsed time, finds the matching entry and
 * raises NewDataObtained; past Max the clock wraps to Min and Overflow is raised. _lock keeps
 * ticks, seeks and Crop from interleaving, and Convert, CreateFooter and LoadMatrix build or read
 * a MatrixConverter footer covering the entries.
 */
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO.Core;
using netExtensionLib.QDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace JalvaRel.IO
{
    public class RuntimePlayer
        : IDisposable
    {
        public const string EXTENSION = "msrt";

        private readonly Timer _timer;
        /// <summary>
        /// Position in IndexKeys of the last shown entry; FindIndex searches forward from here, and
        /// seeks and wraps reset it to 0.
        /// </summary>
        private int _index = 0;
        private readonly DateTime _created;
        private string _filename;

        private readonly object _lock = new object();

        /// <summary>
        /// Wall-clock time of the previous tick, so the clock advances by real elapsed time; ticks
        /// keep it current while paused so a resume does not jump.
        /// </summary>
        private DateTime _last = DateTime.MinValue;
        private bool _isPaused = false;
        /// <summary>
        /// NaN means no override; any other value replaces each played descriptor's PhShift,
        /// reduced modulo 360.
        /// </summary>
        private double _customPhaseShift = Double.NaN;

        /// <summary>
        /// Recording constructor: it creates the directory if needed and a file named from the
        /// creation ticks, e.g. "638000000000000000.msrt". It starts no timer and leaves IndexKeys
        /// unset, so playback members belong to the other constructor.
        /// </summary>
        public RuntimePlayer(string directory, DateTime created)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            _created = created;
            _filename = Path.Combine(directory, $"{_created.Ticks}.{EXTENSION}");
            File = new QDBCore(_filename, false);
        }
        public QDBCore File { get; private set; }
        public long[] IndexKeys { get; private set; }
        public DateTime Created { get => _created; }

        public bool IsPaused
        {
            get => _isPaused; set
            {
                _isPaused = value;
            }
        }

        public double CustomPhaseShift
        {
            get => _customPhaseShift;
            set => _customPhaseShift = value;
        }

        /// <summary>
        /// Playback constructor: Min and Max come from the smallest and largest key, and an empty
        /// file sets both to now. The timer starts last, so ticks may arrive on pool threads as
        /// soon as it returns.
        /// </summary>
        public RuntimePlayer(string fileName, bool isReadOnly)
        {
            _filename = fileName;
            File = new QDBCore(_filename, isReadOnly);
            if (File.Index.Count > 0)
            {
                this.Min = new DateTime(File.Index.Min(i => i.Key));
                this.Max = new DateTime(File.Index.Max(i => i.Key));
            }
            else
            {
                this.Min = DateTime.Now;
                this.Max = this.Min;
            }

            this.time = this.Min;
            // Sorted ascending because FindIndex scans forward and stops at the first key past the
            // current time.
            IndexKeys = File.Index.Keys.OrderBy(k => k).ToArray();

            _timer = new Timer(25);
            _timer.Elapsed += _timer_Elapsed;
            _last = DateTime.Now;
            _timer.Start();
        }

        public DateTime Min { get; set; }
        public DateTime Max { get; set; }
        /// <summary>
        /// Seeking resets _index so the search restarts from the beginning, then shows the entry at
        /// the new time without advancing the clock.
        /// </summary>
        public DateTime Time
        {
            get => time; set
            {
                time = value;
                _index = 0;
                GetNext(false);
            }
        }

        /// <summary>
        /// While paused only _last moves, so after resuming the first delta is about one 25 ms
        /// interval.
        /// </summary>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.IsPaused)
            {
                _last = DateTime.Now;
                return;
            }
            GetNext(true);
        }

        public async Task<string> CeopAsync(TimeSpan span) => await Task.Run(() => Crop(span));

        /// <summary>
        /// Copies every entry from the current time through span plus 500 ms, both ends included,
        /// into a new temp file, and builds that file's footer from the same entries. With time
        /// 10:00:00 and a 5 s span, keys up to 10:00:05.5 are kept. The caller gets the temp path
        /// and owns the file.
        /// </summary>
        private string Crop(TimeSpan span)
        {
            lock (_lock)
            {
                var newFilename = Path.GetTempFileName();
                DateTime from = this.time;
                DateTime to = from.Add(span).AddMilliseconds(500);
                using (var newFile = new QDBCore(newFilename, false))
                {
                    MatrixConverter converter = new MatrixConverter();
                    for (int i = 0; i < IndexKeys.Length; i++)
                    {
                        DateTime time = new DateTime(IndexKeys[i]);
                        if (time >= from && time <= to)
                        {
                            var raw = File.Read(IndexKeys[i]);
                            if (raw != null)
                            {
                                newFile.Append(IndexKeys[i], raw);
                                MonitorDataDescriptor descriptor = MonitorDataDescriptor.Load(raw);
                                if (descriptor != null)
                                {
                                    // An entry whose descriptor fails to load is still copied but
                                    // left out of the footer.
                                    converter.Append(descriptor, int.MaxValue);
                                }
                            }
                        }
                    }

                    newFile.FinalizeFile(converter.ToByteArray());
                    return newFilename;
                }
            }
        }

        /// <summary>
        /// With calculateTime, the clock gains the real time since the last tick. An entry is
        /// raised only when FindIndex finds a different index than the one shown, so one snapshot
        /// is not repeated on every tick. Exceptions are swallowed, and _last is updated in the
        /// finally either way.
        /// </summary>
        private void GetNext(bool calculateTime)
        {
            lock (_lock)
            {
                DateTime now = DateTime.Now;
                try
                {
                    if (calculateTime)
                    {
                        var delta = now - _last;
                        this.time += delta;
                        if (this.time > this.Max)
                        {
                            this.time = this.Min;
                            _index = 0;

                            // Overflow is raised while _lock is held, so its handlers run inside
                            // the lock.
                            OnOverflow();
                        }
                    }

                    int found = FindIndex();
                    if (found >= 0 && found != _index)
                    {
                        _index = found;
                        ShowAtIndex(found);
                    }
                }
                catch
                { }
                finally
                {
                    _last = now;
                }
            }
        }

        public event EventHandler Overflow;
        protected virtual void OnOverflow()
        {
            Overflow?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Skips keys before the clock and returns the first later key within 0.95 s of it.
        /// Scanning stops at a key more than 10 s ahead; -1 means no match. Example: clock 12.3 s
        /// with keys 12.0 s and 12.9 s gives the second key (0.6 s away); a next key at 25 s (12.7
        /// s away) gives -1.
        /// </summary>
        private int FindIndex()
        {
            double delta = 0;
            DateTime current;
            for (int i = _index; i < IndexKeys.Length; i++)
            {
                current = new DateTime(IndexKeys[i]);
                if (current < time)
                {
                    continue;
                }

                delta = Math.Abs((time - current).TotalSeconds);
                if (delta < 0.95)
                {
                    return i;
                }

                if (delta > 10) // GAP
                {
                    break;
                }
            }

            return -1;
        }

        /// <summary>
        /// Failures while reading or raising are swallowed, so one bad entry does not stop
        /// playback.
        /// </summary>
        private void ShowAtIndex(int index)
        {
            try
            {
                MonitorDataDescriptor descriptor = GetAtIndex(index, true);
                if (descriptor is null)
                {
                    return;
                }

                OnNewDataObtained(descriptor);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Carries the entry's key in ticks and fires before parsing, so it fires even when the
        /// descriptor then fails to load.
        /// </summary>
        public event EventHandler<long> IndexChanged;
        /// <summary>
        /// Returns null when the file is disposed, the index is past the end, the read returns
        /// nothing, or the descriptor does not load. setCurrentTime restamps the descriptor and its
        /// items with now, so played data looks live. C# % keeps the sign, so a shift of 400
        /// becomes 40 and -30 stays -30.
        /// </summary>
        public MonitorDataDescriptor GetAtIndex(int index, bool setCurrentTime)
        {
            if (File is null || index >= IndexKeys.Length)
            {
                return null;
            }

            var currentTime = IndexKeys[index];
            var raw = File.Read(currentTime);
            if (raw is null)
            {
                return null;
            }

            IndexChanged?.Invoke(this, currentTime);
            MonitorDataDescriptor descriptor = MonitorDataDescriptor.Load(raw);
            if (descriptor is null)
            {
                return null;
            }

            if (setCurrentTime)
            {
                DateTime now = DateTime.Now;
                descriptor.Time = now;
                foreach (var item in descriptor.Data)
                {
                    item.Timestamp = now;
                }
            }

            if (double.IsNaN(_customPhaseShift) == false)
            {
                descriptor.PhShift = _customPhaseShift % 360;
            }

            return descriptor;
        }

        /// <summary>
        /// True when the header reports no footer or the file version is below 2.
        /// </summary>
        public bool NeedConversion()
        {
            return File.Header.HasFooter == 0 || File.Header.Version < 2;
        }

        /// <summary>
        /// Rebuilds the footer from every loadable entry, with channels capped by maxChannelNumber,
        /// and writes it into this file.
        /// </summary>
        public void Convert(int maxChannelNumber = int.MaxValue)
        {
            MatrixConverter converter = new MatrixConverter();
            for (int i = 0; i < IndexKeys.Length; i++)
            {
                var raw = File.Read(IndexKeys[i]);
                if (raw != null)
                {
                    MonitorDataDescriptor descriptor = MonitorDataDescriptor.Load(raw);
                    if (descriptor != null)
                    {
                        converter.Append(descriptor, maxChannelNumber);
                    }
                }
            }

            File.FinalizeFile(converter.ToByteArray());
        }

        /// <summary>
        /// Lazy: each entry is read when iterated, and whatever Load returns is yielded, null
        /// included, unlike the other loops that skip nulls.
        /// </summary>
        public IEnumerable<MonitorDataDescriptor> EnumerateEntries()
        {
            for (int i = 0; i < IndexKeys.Length; i++)
            {
                var raw = File.Read(IndexKeys[i]);
                if (raw != null)
                {
                    MonitorDataDescriptor descriptor = MonitorDataDescriptor.Load(raw);
                    yield return descriptor;
                }
            }
        }

        /// <summary>
        /// Same pass as Convert, but it returns the footer bytes and leaves the file untouched.
        /// </summary>
        public byte[] CreateFooter(int maxChannelNumber = int.MaxValue)
        {
            MatrixConverter converter = new MatrixConverter();
            for (int i = 0; i < IndexKeys.Length; i++)
            {
                var raw = File.Read(IndexKeys[i]);
                if (raw != null)
                {
                    MonitorDataDescriptor descriptor = MonitorDataDescriptor.Load(raw);
                    if (descriptor != null)
                    {
                        converter.Append(descriptor, maxChannelNumber);
                    }
                }
            }

            return converter.ToByteArray();
        }

        public async Task<MatrixCollection> LoadMatrixAsync() => await Task.Run(() => LoadMatrix());

        /// <summary>
        /// Returns null when the file has no footer bytes to read.
        /// </summary>
        public MatrixCollection LoadMatrix()
        {
            var raw = File.ReadFooter();
            if (raw is null)
            {
                return null;
            }

            return MatrixConverter.Parse(raw);
        }
        
        /// <summary>
        /// Changing it only changes the stored name; the open File keeps the file it was built
        /// with.
        /// </summary>
        public string Filename { get => _filename; set => _filename = value; }

        /// <summary>
        /// Fire-and-forget: it returns before the write, and several pending writes may run in any
        /// order.
        /// </summary>
        public void Append(F73.MonitorDataObtainedEventArgs args)
        {
            if (args is null)
            {
                return;
            }

            Task.Factory.StartNew(AppendData, args);
        }

        public async Task AppendAsync(F73.MonitorDataObtainedEventArgs args)
        {
            await Task.Run(() => { AppendData(args); });
        }

        /// <summary>
        /// The key is the descriptor's Time in ticks. Errors are swallowed, and after Dispose the
        /// null File turns the call into a no-op.
        /// </summary>
        private void AppendData(object state)
        {
            try
            {
                if (!(state is F73.MonitorDataObtainedEventArgs args) || args.Descriptor is null)
                {
                    return;
                }

                File?.Append(args.Descriptor.Time.Ticks, args.Descriptor.Save());
            }
            catch
            { }
        }

        public event F73.MonitorDataObtainedEventHandler NewDataObtained;
        protected virtual void OnNewDataObtained(MonitorDataDescriptor descriptor)
        {
            // Played descriptors are wrapped with an empty RegisterMap and null for the remaining
            // arguments.
            NewDataObtained?.Invoke(this, new F73.MonitorDataObtainedEventArgs(descriptor, new RegisterMap(), null, null));
        }

        /// <summary>
        /// Stays null until Dispose, which records the index count just before closing the file.
        /// </summary>
        public int? IndexCount { get; private set; } = null;

        #region IDisposable Support
        /// <summary>
        /// Unhooks and disposes the timer before closing the file, then nulls File so GetAtIndex
        /// returns null afterwards; exceptions are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_timer != null)
                {
                    _timer.Elapsed -= _timer_Elapsed;
                    _timer.Dispose();
                }

                this.IndexCount = File?.Index?.Count;

                File?.Dispose();
                File = null;
            }
            catch
            { }
        }
        #endregion

        /// <summary>
        /// Playback clock; GetNext reads and advances it under _lock.
        /// </summary>
        private DateTime time;
    }
}
