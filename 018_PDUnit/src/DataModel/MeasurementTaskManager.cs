/*
 * Holds one shared task list in the static Tasks property and stores it as an XML file under
 * FileService.TaskPath, with a backup under FileService.Backup. LoadTasks reads the file and, if
 * reading throws, falls back to the first matching backup. Before the file is overwritten, it is
 * backed up, and Backup first deletes older backups of this file, so normally one remains. A null
 * or empty list deletes the file instead. Errors while saving or backing up are swallowed, so
 * callers see no failure.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PDUnit.DataModel
{
    public static class MeasurementTaskManager
    {
        public static string Path { get; }
        private const string FILENAME = "measurementtasks.xml";
        static MeasurementTaskManager()
        {
            Path = System.IO.Path.Combine(FileService.TaskPath, FILENAME);
        }
        /// <summary>
        /// Returns null when the file fails to load and no backup is found. If the backup also
        /// fails to load, that exception reaches the caller.
        /// </summary>
        private static async Task<MeasurementTaskList> LoadAndTryRestore(string path)
        {
            try
            {
                return await MeasurementTaskList.LoadAsync(path, true);
            }
            catch
            {
                var b = await FindBackup();
                if (b == null) return null;
                else
                {
                    return await MeasurementTaskList.LoadAsync(b.Path,false);
                }
            }
        }
        public static async Task<bool> LoadTasks()
        {
            if (File.Exists(Path)) {
                Tasks = await LoadAndTryRestore(Path);
            } else
            {
                Tasks = null;
            }
            // False both when the file is missing and when neither the file nor a backup could be
            // loaded.
            return Tasks != null;
        }
        public static MeasurementTaskList Tasks { get; private set; }
        public static async Task SetTasksAsync(MeasurementTaskList items, bool backup = true)
        {
            Tasks = items;
            await SaveAsync(backup);
        }
        public static async Task SaveCurrent()
        {
            if (Tasks == null) return;
            await SaveAndBackup(Path);
        }
        public static async Task SaveAsync(bool backup = true)
        {
            // A null list backs up the existing file before deleting it. An empty list deletes it
            // without a backup.
            if(Tasks == null || Tasks.Tasks.Count == 0)
            {
                if(File.Exists(Path))
                {
                    if (Tasks == null) await Backup(Path);

                    File.Delete(Path);
                }
            } else
            {
                await SaveAndBackup(Path, backup);
            }
        }
        internal static async Task<BackupFile> FindBackup()
        {
            try
            {
                return await Task.Run(() =>
                {
                    var backuppath = FileService.Backup;
                    var files = Directory.GetFiles(backuppath, "*.bak");
                    foreach (var f in files)
                    {
                        // Names look like measurementtasks.xml.42.bak: the inner extension ".42"
                        // gives Time = 42 ticks. A name that doesn't parse makes the whole search
                        // return null.
                        if (f.Contains(FILENAME))
                            return new BackupFile
                            {
                                Path = f,
                                Time = new DateTime(Convert.ToInt64(System.IO.Path.GetExtension(System.IO.Path.GetFileNameWithoutExtension(f)).Replace(".", string.Empty).Trim()))
                            };
                    }
                    return null;
                });
            }
            catch { return null; }
        }
        private static async Task ClearBackup()
        {
            try
            {
                await Task.Run(() =>
                {
                    var backuppath = FileService.Backup;
                    var files = Directory.GetFiles(backuppath, "*.bak");
                    foreach (var f in files)
                    {
                        if (f.Contains(FILENAME)) File.Delete(f);
                    }
                });
            }
            catch { }
        }
        private static async Task Backup(string path)
        {
            string backupPath;
            try
            {
                backupPath = System.IO.Path.Combine(
                FileService.Backup,
                $"{FILENAME}.{DateTime.Now.Ticks}.bak");
            if (File.Exists(path))
            {
                // Loading first checks that the current file is readable. If it throws, the catch
                // skips the rest, so the previous backup is kept rather than replaced by a broken
                // copy.
                await MeasurementTaskList.LoadAsync(path, true);

                    
                await ClearBackup();
                await Task.Run(() =>
                {
                    if(File.Exists(path))
                        File.Copy(path, backupPath);
                });

            }
            else
            {
                // With no file on disk, the in-memory list itself is written as the backup.
                await ClearBackup();
                await Tasks.SaveAsync(backupPath);
            }
            } catch { }
        }
        private static async Task SaveAndBackup(string path, bool backup = true)
        {
            try
            {
                // The backup is taken before saving, so it holds the previous file contents.
                if (backup) await Backup(path);
                await Tasks.SaveAsync(Path);
            } catch { }
        }
    }
    internal class BackupFile
    {
        public DateTime Time { get; set; }
        public string Path { get; set; }
    }
}
