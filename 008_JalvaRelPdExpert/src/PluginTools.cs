/*
 * Finds and instantiates plugin types. LoadTypes collects public, non-abstract types assignable to
 * a requested type from two sources: assemblies already in the AppDomain, and managed .dll and
 * .exe files found under the entry assembly's folder. Activale then creates each collected type
 * with Activator and drops any that fail. A shared Current instance and its lock serialise the
 * scans, and the static Ignore list keeps named files out. A second namespace declares a marker
 * IsReadOnlyAttribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace JalvaRel.PdExpert
{
    class PluginTools
    {
        public static PluginTools Current
        {
            get { return current; }
            set { current = value; }
        }

        /// <summary>
        /// Created at type initialisation and replaceable through the Current setter.
        /// </summary>
        private static PluginTools current
            = new PluginTools();

        /// <summary>
        /// Matched against the file name with extension, for example "Foo.dll", using ordinary
        /// case-sensitive string equality.
        /// </summary>
        public static List<string> Ignore { get; } = new List<string>();
        /// <summary>
        /// Computed once at type initialisation and used as the root of the recursive file search.
        /// </summary>
        private readonly static string baseDir = GetBaseDir();

        private readonly object _lock = new object();

        public IEnumerable<T> ActivaleAll<T>()
            where T : class
        {
            // LoadTypes runs eagerly under the lock, but Activale is a lazy iterator, so instances
            // are created when the caller enumerates, after the lock is released.
            lock (_lock)
            {
                return Activale<T>(LoadTypes(typeof(T)));
            }
        }

        public static IEnumerable<T> Activale<T>(IEnumerable<Type> types)
            where T : class
        {
            // Null entries are skipped, and each new enumeration creates fresh instances.
            foreach (var type in types.Where(t=>t!=null))
            {
                var item = ActivaleOne<T>(type);
                if (item != null)
                    yield return item;
            }
        }

        private static T ActivaleOne<T>(Type type)
               where T : class
        {
            try
            {
                // Needs a public parameterless constructor. An instance that is not a T becomes
                // null through "as", and any constructor exception also yields null, so such types
                // are silently left out.
                return Activator.CreateInstance(type) as T;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Offset 0x3c holds the PE header offset. Past the 4-byte signature and the 20-byte COFF
        /// header comes the optional header, whose data directories start 96 bytes in for PE32 or
        /// 112 bytes in for PE32+ (magic 0x20b). Entry 14 is the CLI header, so a zero position
        /// there means no .NET metadata. A read error, or a position above 65535 that makes
        /// Convert.ToUInt16 throw, returns true, and the file is left to the later load attempt.
        /// </summary>
        private bool IsManagedAssembly(string fileName)
        {
            try
            {
                UInt32 hdrPos;                 //Position of .Net header in file
                UInt16 numStreams;             //Number of streams
                UInt32[] streamPos = new UInt32[16];   //Position of stream
                UInt32[] streamSize = new UInt32[16];  //Size of stream
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    fs.Position = 0x3c;
                    hdrPos = br.ReadUInt32();  //Read header position

                    //Read identification data
                    fs.Position = hdrPos;
                    br.ReadUInt32();           //signature
                    br.ReadUInt16();           //Minor version
                    br.ReadUInt16();           //Major version
                    br.ReadUInt32();           //Reserved
                    br.ReadUInt32();           //Meta data size
                    br.ReadUInt32();           //Flags
                    br.ReadUInt16();           //Entry point token
                    br.ReadUInt16();           //Flags

                    //Read header streams
                    UInt16 curSubstr = Convert.ToUInt16(fs.Position);
                    UInt16 magic = br.ReadUInt16();   //Optional header magic
                    // Skips 96 bytes (PE32) or 112 bytes (PE32+) further on before the table of 15
                    // position/size pairs is read.
                    curSubstr = Convert.ToUInt16(curSubstr + (magic == 0x20b ? 112 : 96));
                    fs.Position = curSubstr;
                    for (int i = 0; i < 15; i++)
                    {
                        streamPos[i] = br.ReadUInt32();  //Position of stream
                        streamSize[i] = br.ReadUInt32(); //Size of stream
                    }
                    if (streamPos[14] == 0) //Is not managed
                        return false;
                    return true; //Is managed
                }
            }
            catch { return true; }
        }

        public IEnumerable<Type> GetAssignableAssemblies(Type type, params Assembly[] assemblys)
        {
            return GetAssignableAssemblies(type, (IEnumerable<Assembly>)assemblys);
        }
        /// <summary>
        /// Only top-level public types pass IsPublic, and interfaces count as abstract, so both
        /// nested types and interfaces are excluded. An assembly whose GetTypes throws adds
        /// nothing.
        /// </summary>
        public List<Type> GetAssignableAssemblies(Type type, IEnumerable<Assembly> assemblys)
        {
            var result = new List<Type>();
            foreach (var assembly in assemblys.Where(a => !a.IsDynamic))
            {
                try
                {
                    var items = assembly.GetTypes();
                    foreach (var item in items)
                    {
                        if (!item.IsPublic)
                            continue;
                        if (item.IsAbstract)
                            continue;
                        if (!type.IsAssignableFrom(item))
                            continue;
                        result.Add(item);
                    }
                }
                catch { }
            }
            return result;
        }
        /// <summary>
        /// If there is no entry assembly, the null dereference falls back to the AppDomain base
        /// directory.
        /// </summary>
        private static string GetBaseDir()
        {
            try
            {
                var ee = Assembly.GetEntryAssembly();
                var fi = new FileInfo(ee.Location);
                return fi.Directory.FullName;
            }
            catch
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public List<Type> LoadTypes(Type type)
        {
            lock (_lock)
            {
                // Stays null if GetAssemblies throws, so callers can receive null.
                List<Type> result = null;
                try
                {
                    var assems = AppDomain.CurrentDomain.GetAssemblies();
                    result = new List<Type>();

                    // Enumeration is lazy, so an error thrown while walking subfolders escapes the
                    // inner try, and the outer catch returns the types collected so far.
                    var dlls = System.IO.Directory.EnumerateFiles(baseDir, "*.dll", SearchOption.AllDirectories);
                    var exes = System.IO.Directory.EnumerateFiles(baseDir, "*.exe", SearchOption.AllDirectories);
                    result.AddRange(GetAssignableAssemblies(type, assems));
                    // Lower-cased file names of loaded assemblies. A file whose name matches one
                    // of them is not loaded again, even from another subfolder.
                    var n = assems
                        .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location) && System.IO.File.Exists(a.Location))
                        .Select(a => System.IO.Path.GetFileName(a.Location).ToLowerInvariant())
                        .Distinct()
                        .ToArray()
                        ;
                    // Sorting by full path keeps the load order repeatable from run to run.
                    foreach (var item in dlls.Concat(exes).Distinct().OrderBy(i => i))
                    {
                        try
                        {
                            if (Ignore.Contains(Path.GetFileName(item))) continue;
                            if (!IsManagedAssembly(item)) continue;
                            var name = System.IO.Path.GetFileName(item).ToLowerInvariant();
                            if (n.Any(f => f == name)) continue;
                            // After loading, the assembly appears in GetAssemblies, so a later
                            // scan picks up its types from there and skips its file.
                            var ass = System.Reflection.Assembly.LoadFile(item);
                            result.AddRange(GetAssignableAssemblies(type, ass));
                        }
                        catch
                        {
                        }
                    }
                    return result;
                }
                catch
                {
                    return result;
                }

            }
        }
    }
}
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marker attribute allowed once per class, interface, struct or delegate, and not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    sealed class IsReadOnlyAttribute : Attribute { }
}
