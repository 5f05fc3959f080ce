/*
 * Finds and instantiates public, non-abstract types assignable to a requested type. It scans both
 * the assemblies already loaded in the current AppDomain and the .dll/.exe files in one base
 * directory. LoadTypes first collects matches from loaded assemblies. It then takes each file on
 * disk that is not ignored by name prefix, not already loaded under the same file name, and whose
 * PE header has a CLR entry, loads it with Assembly.LoadFile, and collects matches from it too.
 * Activale then creates instances with Activator and silently drops any type that fails to
 * construct or does not cast to T. One lock object serializes scans on a single loader instance,
 * and Current holds a shared instance that can be replaced.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Linq;
using System;

namespace netExtensionLib.Plugin
{
    public class PluginLoader
    {
        /// <summary>
        /// Taken by both ActivaleAll and LoadTypes; ActivaleAll holds it while calling LoadTypes,
        /// which works because a C# lock is re-entrant on the same thread. The lock is per
        /// instance, so two different loaders do not block each other.
        /// </summary>
        private readonly object _lock = new object();

        #region Settings
        /// <summary>
        /// Backing field for Current; replacing it does not affect code still holding the previous
        /// instance.
        /// </summary>
        private static PluginLoader current = new PluginLoader();

        /// <summary>
        /// NeedToIgnore compares names against these prefixes with string.StartsWith, which is
        /// case-sensitive by default. So "System.Text.Json.dll" is skipped but
        /// "system.text.json.dll" is not, and the "lib" entry skips any name that begins with those
        /// three letters.
        /// </summary>
        private static string[] IgnorePattern { get; } = new string[]
        {
            "System.",
            "Microsoft.",
            "Accord.",
            "OxyPlot.",
            "SharpDX.",
            "SkiaSharp.",
            "Avalonia.",
            "HelixToolkit.",
            "K4os.",
            "NAudio.",
            "lib",
            "AvalonDock",
            "PdfSharp.",
            "Newtonsoft.Json",
            "SetupRu.",
            "SetupEn.",
            "SetupZh.",
            "DocumentFormat.OpenXml",
            "MahApps.Metro",
            "BouncyCastle.",
            "Xceed."
        };

        /// <summary>
        /// Resolved once when the type is initialized; it is the only directory LoadTypes searches
        /// on disk.
        /// </summary>
        private static readonly string baseDir = GetBaseDir();

        public static PluginLoader Current
        {
            get => current;
            set => current = value;
        }
        #endregion
        #region Public

        /// <summary>
        /// The scan runs on a thread-pool thread, but the returned sequence is lazy: instances are
        /// constructed on the caller's thread when it is enumerated, and again on every
        /// re-enumeration.
        /// </summary>
        public async Task<IEnumerable<T>> ActivaleAllAsync<T>() where T : class
        {
            var types = await Task.Run(LoadTypesFor<T>);
            var instances = Activale<T>(types);
            return instances;
        }
        /// <summary>
        /// Takes no arguments so it can be passed to Task.Run as a delegate; it always searches the
        /// top directory only.
        /// </summary>
        List<Type> LoadTypesFor<T>() where T : class => LoadTypes(typeof(T));
        public IEnumerable<T> ActivaleAll<T>(SearchOption option = SearchOption.TopDirectoryOnly) where T : class
        {
            // The lock covers only the type scan and building the iterator; because Activale is
            // lazy, the constructors run later during enumeration, outside the lock.
            lock (_lock)
                return Activale<T>(LoadTypes(typeof(T), option));
        }


        /// <summary>
        /// Deferred iterator: null entries are skipped, and a type whose construction throws or
        /// whose instance is not a T is simply left out, so the output can be shorter than the
        /// input with no error raised.
        /// </summary>
        public static IEnumerable<T> Activale<T>(IEnumerable<Type> types) where T : class
        {
            foreach (var item in types.Where(t => t != null))
            {
                var instance = ActivaleOne<T>(item);
                if (instance != null)
                    yield return instance;
            }
        }

        private static T ActivaleOne<T>(Type type) where T : class
        {
            try
            {
                // CreateInstance needs a public parameterless constructor; a type without one
                // throws here, and so does a type whose constructor fails, and both end up
                // returning null.
                return Activator.CreateInstance(type) as T;
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Reads the PE/COFF headers by hand so LoadTypes can skip native DLLs before calling
        /// Assembly.LoadFile. Offset 0x3C of the DOS header holds the file offset of the PE
        /// signature, which is followed by the 20-byte COFF header and then the optional header. A
        /// failure to open or read the file also returns true, so that file is still passed to
        /// LoadFile, where any error is caught.
        /// </summary>
        bool IsManagedAssembly(string fileName)
        {
            try
            {
                uint peHeader;              //pe header start offset
                int peHeaderSignature;      //pe header signature
                ushort machineType;          //machine type
                ushort sectionCount;         //number of sections
                uint timestamp;             //seconds since 01/01/1970 when the file was created
                uint symbolTablePointer;    //symbol table offset
                uint symbolCount;           //number of symbols
                ushort optionalHeaderSize;  //size of the optional header
                ushort characteristics;     //file characteristics
                uint[] dataDictionaryStart = new uint[16];
                uint[] dataDictionaryRVA = new uint[16];

                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader binaryReader = new BinaryReader(fileStream))
                    {
                        fileStream.Position = 0x3C;
                        peHeader = binaryReader.ReadUInt32();
                        fileStream.Position = peHeader;
                        peHeaderSignature = binaryReader.ReadInt32();
                        machineType = binaryReader.ReadUInt16();
                        sectionCount = binaryReader.ReadUInt16();
                        timestamp = binaryReader.ReadUInt32();
                        symbolTablePointer = binaryReader.ReadUInt32();
                        symbolCount = binaryReader.ReadUInt32();
                        optionalHeaderSize = binaryReader.ReadUInt16();
                        characteristics = binaryReader.ReadUInt16();
                        // 0x60 is the size of the PE32 optional-header fields before the data
                        // directories, and 0x70 for PE32+ (magic 0x20b). Positions above 65535
                        // throw in ToUInt16, which the catch turns into true.
                        long optionalHeaderStart = fileStream.Position;
                        ushort optionalHeaderMagic = binaryReader.ReadUInt16();
                        // Example: with the PE signature at 0x80, the 4-byte signature and the
                        // 20-byte COFF header put optionalHeaderStart at 0x98, so a PE32 file's
                        // directories start at 0x98 + 0x60 = 0xF8.
                        ushort ntHeaderSize = Convert.ToUInt16(Convert.ToUInt16(optionalHeaderStart) + (optionalHeaderMagic == 0x20b ? 0x70 : 0x60));
                        fileStream.Position = ntHeaderSize;

                        // Each directory entry is a pair of 32-bit values; the first 15 pairs are
                        // enough because entry 14, the one tested below, is the last one needed.
                        for (int i = 0; i < 15; i++)
                        {
                            dataDictionaryStart[i] = binaryReader.ReadUInt32();
                            dataDictionaryRVA[i] = binaryReader.ReadUInt32();
                        }

                        //Managed: the CLR runtime header entry must be set
                        if (dataDictionaryStart[14] == 0)
                            return false;

                        return true;
                    }
                }

            }
            catch { return true; }
        }

        /// <summary>
        /// Wraps the params array as a sequence and forwards it to the list-returning overload.
        /// </summary>
        public IEnumerable<Type> GetAssignableAssemblies(Type type, params Assembly[] assemblys)
        {
            return GetAssignableAssemblies(type, assemblys.AsEnumerable());
        }

        /// <summary>
        /// When some types fail to load, GetTypes throws ReflectionTypeLoadException, whose Types
        /// array holds null for each failed type. The non-null types are still returned, so one
        /// missing dependency does not hide the rest of the assembly.
        /// </summary>
        public static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException("assembly");
            IEnumerable<Type> type;
            try
            {
                type = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                type = e.Types.Where(t => t != null);
            }

            return type;
        }

        /// <summary>
        /// Gives the file name taken from CodeBase, such as "Foo.Bar.dll". If reading CodeBase
        /// throws, it gives the display name instead, such as "Foo.Bar, Version=…", which still
        /// begins with the simple name, so the prefix check in NeedToIgnore behaves the same.
        /// </summary>
        private static string GetAsmName(Assembly asm)
        {
            try
            {
                string name = Path.GetFileName(asm.CodeBase);
                return name;
            }
            catch
            {
                return asm.FullName;
            }
        }

        /// <summary>
        /// Interfaces count as abstract, so they are excluded; Type.IsPublic is false for nested
        /// types, so nested public classes are not returned either. An exception while handling one
        /// assembly skips only the rest of that assembly.
        /// </summary>
        public List<Type> GetAssignableAssemblies(Type type, IEnumerable<Assembly> assemblys)
        {
            List<Type> types = new List<Type>();
            foreach (var item in assemblys.Where(a => !a.IsDynamic))
            {
                try
                {
                    var name = GetAsmName(item);

                    if (NeedToIgnore(name))
                        continue;

                    foreach (Type candidateType in GetLoadableTypes(item))
                    {
                        if (candidateType.IsPublic && !candidateType.IsAbstract && type.IsAssignableFrom(candidateType))
                            types.Add(candidateType);
                    }
                }
                catch
                {
                }
            }
            return types;
        }

        /// <summary>
        /// Uses the directory of the entry assembly. If there is none, or its Location is empty,
        /// the resulting exception falls back to the AppDomain base directory.
        /// </summary>
        private static string GetBaseDir()
        {
            try
            {
                FileInfo info = new FileInfo(Assembly.GetEntryAssembly().Location);
                return info.Directory.FullName;
            }
            catch { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// DLL need to ignore to Reflect
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool NeedToIgnore(string filename)
        {
            // Stops at the first prefix that matches; a null filename throws here, and both
            // callers catch that.
            for (int i = 0; i < IgnorePattern.Length; i++)
            {
                if (filename.StartsWith(IgnorePattern[i]))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Types from already-loaded assemblies come first, then types from disk files in sorted
        /// path order. If GetAssemblies itself throws, the outer catch returns null because the
        /// list does not exist yet. Any later failure returns the types gathered so far.
        /// </summary>
        public List<Type> LoadTypes(Type type, SearchOption option = SearchOption.TopDirectoryOnly)
        {
            lock (_lock)
            {
                List<Type> types = null;
                try
                {
                    var asms = AppDomain.CurrentDomain.GetAssemblies();
                    types = new List<Type>();
                    // EnumerateFiles is lazy, so a missing or unreadable directory only throws
                    // once the foreach starts. The outer catch then returns just the types found
                    // in loaded assemblies.
                    var enabledFiles = Directory.EnumerateFiles(baseDir, "*.dll", option);
                    var enabledFiles2 = Directory.EnumerateFiles(baseDir, "*.exe", option);

                    types.AddRange(GetAssignableAssemblies(type, asms));

                    // Lower-cased file names of loaded assemblies; assemblies with no file on
                    // disk, such as dynamic or in-memory ones, are left out.
                    var existDlls = asms
                        .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location) && File.Exists(a.Location))
                        .Select(a => Path.GetFileName(a.Location).ToLowerInvariant())
                        .Distinct()
                        .ToArray();

                    foreach (var enabledFile in enabledFiles.Concat(enabledFiles2)
                                                            .Distinct()
                                                            .OrderBy(i => i))
                    {
                        try
                        {
                            var fileName = Path.GetFileName(enabledFile);
                            if (NeedToIgnore(fileName))
                                continue;

                            var key = fileName.ToLowerInvariant();
                            // Matching uses the file name only, so with AllDirectories a
                            // same-named file in a subfolder is also treated as already loaded.
                            // For example, "plugins.dll" is skipped when "Plugins.dll" is loaded.
                            if (existDlls.Any(f => f == key))
                                continue;

                            if (!IsManagedAssembly(enabledFile))
                                continue;

                            // An assembly loaded here then shows up in GetAssemblies on later
                            // calls, so the next scan collects its types in the first pass and the
                            // existDlls check skips its file.
                            var asm = Assembly.LoadFile(enabledFile);
                            types.AddRange(GetAssignableAssemblies(type, asm));
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    return types;
                }
                catch { return types; }
            }
        }
        #endregion
    }
}
