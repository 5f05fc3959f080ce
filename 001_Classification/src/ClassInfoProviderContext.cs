/*
 * Gathers the measurement files a class-info provider should read, and carries the settings and
 * abort flag it shares with that provider. GetPossibleFiles returns SelectedFile alone when it is
 * set. Otherwise it walks the folders from EnumerateFolders, Path first and then each non-empty
 * entry of Paths, and collects files from all subfolders by extension as the three Include flags
 * allow. Duplicate paths are dropped at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalvaRel.PdExpert;

namespace Classification
{
    public class ClassInfoProviderContext: IAbortable
    {
        /// <summary>
        /// The PDU extensions are scanned in this order. The array can name the constants declared
        /// below because C# constants are compile-time values, so the static initializer never sees
        /// them unset.
        /// </summary>
        public static string[] PDU = new string[]
                                      {
                                          EXT_UHF_ONLINE,
                                          EXT_AC_ONLINE,
                                          EXT_HF_ONLINE,
                                          EXT_TEV_ONLINE,
                                      };

        public const string EXT_UHF_ONLINE = ".msrt";
        public const string EXT_AC_ONLINE = ".msac";
        public const string EXT_HF_ONLINE = ".mshf";
        public const string EXT_TEV_ONLINE = ".mste";

        /// <summary>
        /// IncludeMs adds the .ms files, IncludePdu adds every PDU extension and IncludeDat adds
        /// the .dat files; all three start enabled.
        /// </summary>
        public bool IncludePdu { get; set; } = true;
        public bool IncludeMs { get; set; } = true;
        public bool IncludeDat { get; set; } = true;

        public ClassInfoProviderContext(IClassifier classifier, ClassInfoProviderOption option)
        {
            this.Classifier = classifier;
            this.Option = option;
        }

        public string SelectedFile { get; set; }

        public List<string> GetPossibleFiles()
        {
            List<string> fileTotalList = new List<string>();
            // A selected file skips the folder scan entirely and is returned as is, without
            // checking that it exists.
            if (!string.IsNullOrEmpty(SelectedFile))
            {
                fileTotalList.Add(SelectedFile);
                return fileTotalList;
            }

            foreach(var folder in this.EnumerateFolders())
            {
                var fileList = new List<string>();
                if (this.IncludeMs)
                {
                    fileList.AddRange(Directory.EnumerateFiles(folder, "*.ms", SearchOption.AllDirectories));
                }

                if (this.IncludePdu)
                {
                    foreach(var ext in PDU)
                    {
                        // Each pattern searches all subfolders, so a listed folder nested inside
                        // another listed folder yields its files twice until Distinct below.
                        fileList.AddRange(Directory.EnumerateFiles(folder, "*" + ext, SearchOption.AllDirectories));
                    }
                }

                if (this.IncludeDat)
                {
                    fileList.AddRange(Directory.EnumerateFiles(folder, "*.dat", SearchOption.AllDirectories));
                }

                fileTotalList.AddRange(fileList);
            }

            // Distinct compares exact path strings. It removes repeats when Path also appears in
            // Paths, but keeps two different spellings of one file.
            return fileTotalList.Distinct().ToList();
        }

        private IEnumerable<string> EnumerateFolders()
        {
            // The folders are yielded lazily. A null Paths and empty entries are skipped, but
            // repeated folders are not.
            if (!string.IsNullOrEmpty(Path))
            {
                yield return Path;
            }

            if (Paths != null)
            {
                foreach (var p in this.Paths)
                {
                    if (!string.IsNullOrEmpty(p))
                    {
                        yield return p;
                    }
                        
                }
                    
            }
        }

        /// <summary>
        /// Загружать или нет PDU
        /// </summary>
        public ClassInfoProviderOption Option { get; set; }

        /// <summary>
        /// Глобальный путь в папке, если применяется PatternFileClassInfoProvider
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Пути папок в глобальной папке, а также фильтр, если применяется PatternFileClassInfoProvider
        /// </summary>
        public string[] Paths { get; set; }

        /// <summary>
        /// Классификатор эксперта
        /// Для отдельного получения классификатора строки независимо от IPdClassifier
        /// </summary>
        public IClassifier Classifier { get; }

        /// <summary>
        /// Фильтр папок или значение, если применяется InputTextClassInfoProvider
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Флаг прерывания
        /// </summary>
        public bool IsAborted { get; set; }
    }
}
