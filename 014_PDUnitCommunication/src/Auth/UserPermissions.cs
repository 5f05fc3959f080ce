/*
 * Builds, for one user, a set of permitted folder paths: the user's own Path plus the Path of each
 * other user who shares an admin role with them, or any role when they are a viewer. Checks trim
 * the requested folder, try an exact key hit, then compare full paths so that folders below or
 * above a permitted one also pass. CanRemove refuses permitted folders and folders containing them
 * before applying that check. CommonRoot, returned by GetRoot, is the user's own folder, or its
 * parent once other folders are in the set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace PDUnit.Communication.Auth
{
    public class UserPermissions
    {
        private readonly object _lock = new object();
        public string UserId { get; set; }
        public string Root { get; private set; }
        public string CommonRoot { get; private set; }
        /// <summary>
        /// Keys are trimmed paths as given, not normalized; every value written here is true.
        /// </summary>
        public ConcurrentDictionary<string, bool> PermissionIndex { get; } = new ConcurrentDictionary<string, bool>();
        private static string Prepare(string path)
        {
            if (path == null)
            {
                return null;
            }
            return path.Trim();
        }
        private static string Normalize(string path)
        {
            try
            {
                return System.IO.Path.GetFullPath(path).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            }
            catch (Exception)
            {
                return null;
            }
        }
        private static bool IsWithin(string path, string basePath)
        {
            return string.Equals(path, basePath, StringComparison.Ordinal)
                || path.StartsWith(basePath + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }
        public void Initialize(IEnumerable<UserInfo> allusers, UserInfo currentUser)
        {
            lock (_lock)
            {
                Root = Prepare(currentUser.Path);
                PermissionIndex.Clear();
                // The user's own folder is always permitted; a null Path makes TryAdd throw.
                PermissionIndex.TryAdd(Root, true);
                var users = (from user in allusers
                             where currentUser.HasCommonRolesAsAdminOrViewer(user)
                             select user);
                foreach (var item in users)
                {
                    // The user's own record is skipped, and a Path equal to an existing key is
                    // dropped by TryAdd.
                    if (!(item.UserID == currentUser.UserID))
                    {
                        PermissionIndex.TryAdd(Prepare(item.Path), true);
                    }
                }
                if (PermissionIndex.Count < 2)
                {
                    CommonRoot = Root;
                }
                else
                {
                    System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(Root);
                    CommonRoot = directoryInfo.Parent.FullName;
                }
            }
        }
        public bool CanRemove(string directory)
        {
            var moduleDirectory = Prepare(directory);
            // A permitted folder itself is never removable.
            if (PermissionIndex.TryGetValue(moduleDirectory, out bool value))
            {
                return false;
            }
            // A folder that holds a permitted folder is readable, but never removable.
            if (PermissionIndex.Keys.Any(k => Normalize(k) is string entry && IsWithin(entry, Normalize(moduleDirectory))))
            {
                return false;
            }
            return GetPermission(directory);
        }
        public bool GetPermission(string directory)
        {
            var moduleDirectory = Prepare(directory);
            // Null, empty or whitespace-only input ends up false.
            if (!string.IsNullOrEmpty(moduleDirectory))
            {
                // An exact hit on the trimmed string, before any path resolution.
                if (PermissionIndex.TryGetValue(moduleDirectory, out bool value))
                {
                    return value;
                }
                var normalizedDirectory = Normalize(moduleDirectory);
                if (normalizedDirectory == null)
                {
                    return false;
                }
                var enumerate = from item in PermissionIndex where item.Value select item;
                foreach (var directoryEntry in enumerate)
                {
                    if (string.IsNullOrEmpty(directoryEntry.Key))
                    {
                        continue;
                    }
                    var normalizedEntry = Normalize(directoryEntry.Key);
                    if (normalizedEntry == null)
                    {
                        continue;
                    }
                    if (IsWithin(normalizedDirectory, normalizedEntry) || IsWithin(normalizedEntry, normalizedDirectory))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public string GetRoot()
        {
            lock (_lock)
            {
                return CommonRoot;
            }
        }
    }
}
