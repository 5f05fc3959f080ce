/*
 * Keeps one UserPermissions per UserID and answers folder-access questions for a UserInfo by
 * looking that entry up under a single lock. Initialize must run first to build the index.
 * ResetByUser later rebuilds an entry that already exists. Every yes/no check for a user missing
 * from the index answers false, GetAll yields nothing for such a user, and GetRoot returns null.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace PDUnit.Communication.Auth
{
    public class PermissionManager
    {
        private readonly object _lock = new object();
        private readonly ConcurrentDictionary<string, UserPermissions> _userIndex = new ConcurrentDictionary<string, UserPermissions>();
        /// <summary>
        /// The same users sequence is enumerated again inside each UserPermissions.Initialize, so
        /// it must be re-enumerable. A UserID that appears twice shares one entry, which ends up
        /// built from its last occurrence.
        /// </summary>
        public void Initialize(IEnumerable<UserInfo> users)
        {
            lock (_lock)
            {
                _userIndex.Clear();
                foreach (var user in users)
                {
                    UserPermissions permissions;
                    if (!_userIndex.TryGetValue(user.UserID, out permissions))
                    {
                        permissions = new UserPermissions();
                        permissions.UserId = user.UserID;
                        _userIndex.TryAdd(user.UserID, permissions);
                    }
                    permissions.Initialize(users, user);
                }
            }
        }
        /// <summary>
        /// Only refreshes a user already in the index; an unknown UserID is ignored, never added.
        /// </summary>
        public void ResetByUser(IEnumerable<UserInfo> allUsers, UserInfo user)
        {
            lock (_lock)
            {
                UserPermissions permissions;
                if (_userIndex.TryGetValue(user.UserID, out permissions))
                {
                    permissions.Initialize(allUsers, user);
                }
            }
        }
        /// <summary>
        /// Yields every folder key whose value is true. Because this is an iterator, the lock is
        /// taken when enumeration starts and released when it ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<string> GetAll(UserInfo user)
        {
            lock (_lock)
            {
                UserPermissions permissions;
                if (_userIndex.TryGetValue(user.UserID, out permissions))
                {
                    foreach (var item in permissions.PermissionIndex)
                    {
                        if (item.Value)
                        {
                            yield return item.Key;
                        }
                    }
                }
            }
        }
        public string GetRoot(UserInfo user)
        {
            UserPermissions permissions = null;
            lock (_lock)
            {
                _userIndex.TryGetValue(user.UserID, out permissions);
            }
            // GetRoot runs after this lock is released and takes the entry's own lock instead.
            return permissions?.GetRoot();
        }
        public bool CanRemove(UserInfo user, string directory)
        {
            lock (_lock)
            {
                UserPermissions permissions;
                if (_userIndex.TryGetValue(user.UserID, out permissions))
                {
                    return permissions.CanRemove(directory);
                }
            }
            // Reached only when the user was not found; GetPermission looks the user up again
            // under a fresh lock.
            return GetPermission(user, directory);
        }
        /// <summary>
        /// Write and read share the GetPermission check: any folder inside or above a permitted
        /// folder passes.
        /// </summary>
        public bool CanWrite(UserInfo user, string directory)
        {
            return GetPermission(user, directory);
        }
        public bool CanRead(UserInfo user, string directory)
        {
            return GetPermission(user, directory);
        }
        public bool GetPermission(UserInfo user, string directory)
        {
            lock (_lock)
            {
                UserPermissions permissions;
                if (_userIndex.TryGetValue(user.UserID, out permissions))
                {
                    return permissions.GetPermission(directory);
                }
            }
            return false;
        }
    }
}
