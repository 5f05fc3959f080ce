/*
 * Holds the user list loaded from a serialized file, checks passwords against stored hashes,
 * registers users, changes passwords and applies batches of user edits under editor and admin-role
 * permissions. Initialize must run first: it loads the list, gives each user an existing folder,
 * and builds the UserID lookup and the PermissionManager. Registration and settings changes
 * rebuild these indexes and write the whole list back to the same file, some writes on a
 * background task. One lock object guards list changes, saves and folder deletion. If the file
 * could not be read at start, saving does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using netExtensionLib.Xml;
using PDUnit.Communication.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace PDUnit.Communication.Auth
{
    public class UserPermissionController
    {
        /// <summary>
        /// Built once from the platform's invalid file name characters; see GetRegexString for the
        /// pattern.
        /// </summary>
        private static readonly string INVALIDREGSTR = GetRegexString();
        private readonly string _usersPath;
        /// <summary>
        /// Built by RebuildIndexes from Users. A lookup returns an empty sequence for an unknown
        /// key, so FirstOrDefault yields null in that case rather than throwing.
        /// </summary>
        private ILookup<string, UserInfo> _userIndex;
        public PermissionManager PermissionManager { get; } = new PermissionManager();
        public List<UserInfo> Users { get; } = new List<UserInfo>();
        private readonly object _lock = new object();
        /// <summary>
        /// Set by LoadList when reading the users file threw; it makes Save return without writing.
        /// </summary>
        private bool _loadFailed;

        public UserPermissionController(string usersPath)
        {
            _usersPath = usersPath;
        }

        /// <summary>
        /// Appends the stored users, sorted by UserID, to Users. Any user whose Path is empty or
        /// names a missing folder gets defaultUserDirectory combined with the sanitized UserID, and
        /// that folder is created. An error on one user is ignored so the rest are still processed.
        /// </summary>
        public void Initialize(string defaultUserDirectory)
        {
            lock (_lock)
            {
                // A missing or unreadable file yields an empty list here.
                var users = LoadList<UserInfo>(_usersPath).OrderBy(u => u.UserID);
                Users.AddRange(users);

                foreach (var user in Users)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(user.Path) || !Directory.Exists(user.Path))
                        {
                            user.Path = CreateUserDirectory(defaultUserDirectory, user);
                            if (!Directory.Exists(user.Path))
                            {
                                Directory.CreateDirectory(user.Path);
                            }
                        }
                    }
                    catch { }
                }
                // Runs after the paths are settled, so the indexes see the final user objects.
                RebuildIndexes();
            }
        }

        /// <summary>
        /// Must follow every change to Users so lookups and permissions match the list. ToLookup
        /// keeps every user that shares a UserID, and the lookups in this class take the first of
        /// them.
        /// </summary>
        void RebuildIndexes()
        {
            PermissionManager.Initialize(Users);
            _userIndex = Users.ToLookup(u => u.UserID);
        }

        /// <summary>
        /// Finds the stored user by UserID and requires a non-empty NewPassword, otherwise it
        /// throws. It copies DisplayName only when one is given, stores the hash of the new
        /// password, clears NewPassword on the stored object and saves in the background.
        /// </summary>
        public void ChangePassword(UserInfo user)
        {
            var existingUser = _userIndex[user.UserID]?.FirstOrDefault();
            if (existingUser == null)
            {
                throw new AuthException(AuthError.UserNotExists);
            }
            if (string.IsNullOrEmpty(user.NewPassword))
            {
                throw new AuthException(AuthError.WrongPassword);
            }
            if (!string.IsNullOrEmpty(user.DisplayName))
            {
                existingUser.DisplayName = user.DisplayName;
            }
            // Authorize later checks logins against this value with SecurePasswordHasher.Verify.
            existingUser.Password = SecurePasswordHasher.Hash(user.NewPassword);
            existingUser.NewPassword = null;
            // Save takes the lock itself, so this background run waits for any edit in progress.
            Task.Factory.StartNew(Save);
        }

        /// <summary>
        /// Builds two alternatives: a run of invalid characters followed by one or more dots at the
        /// end of the name, or any run of invalid characters. With '/' invalid, "a/b." matches "/"
        /// through the second alternative and the final "." through the first, so MakeValidFileName
        /// returns "a_b_".
        /// </summary>
        private static string GetRegexString()
        {
            string invalidFileNameChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));

            return string.Format("([{0}]*\\.+$)|([{0}]+)", invalidFileNameChars);
        }

        /// <summary>
        /// Each match, however long, is replaced by a single "_".
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            return Regex.Replace(name, INVALIDREGSTR, "_");
        }

        /// <summary>
        /// Only computes root plus the sanitized UserID; callers create the folder.
        /// </summary>
        public string CreateUserDirectory(string root, UserInfo user)
        {
            return (Path.Combine(root, MakeValidFileName(user.UserID)));
        }

        /// <summary>
        /// Under the lock, throws UserAlreadyExists when the UserID is already indexed. Otherwise
        /// it creates the folder if needed, adds the object returned by ToHashed with DisplayName
        /// and Path set, rebuilds the indexes and saves in the background.
        /// </summary>
        public void RegisterUser(UserInfo user, string userFolder)
        {
            lock (_lock)
            {
                var isExist = _userIndex[user.UserID]?.FirstOrDefault();
                if (isExist != null)
                {
                    throw new AuthException(AuthError.UserAlreadyExists);
                }
                if (!Directory.Exists(userFolder))
                {
                    Directory.CreateDirectory(userFolder);
                }

                var newUser = user.ToHashed();
                if (!string.IsNullOrEmpty(user.DisplayName))
                {
                    newUser.DisplayName = user.DisplayName;
                }
                Users.Add(newUser);
                newUser.Path = (userFolder);
                // Rebuilding here lets the next registration's duplicate check see this UserID.
                RebuildIndexes();
                Task.Factory.StartNew(Save);
            }
        }

        /// <summary>
        /// Deletes child folders depth-first, then the base folder with its contents. A folder that
        /// does not exist is skipped quietly.
        /// </summary>
        public static void RecursiveDelete(DirectoryInfo baseDir)
        {
            if (!baseDir.Exists)
                return;

            foreach (var dir in baseDir.EnumerateDirectories())
            {
                RecursiveDelete(dir);
            }
            baseDir.Delete(true);
        }

        /// <summary>
        /// Background body that receives the removed users' folders as the state object. Each
        /// folder is deleted under the lock, and a failure on one folder does not stop the others.
        /// </summary>
        private void TryClearFolders(object state)
        {
            try
            {
                if (state is List<string> removedFolders)
                {
                    foreach (var fld in removedFolders)
                    {
                        try
                        {
                            if (Directory.Exists(fld))
                            {
                                lock (_lock)
                                {
                                    RecursiveDelete(new DirectoryInfo(fld));
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Editors get every user. Other users get their own entry first (matched by UserID), then
        /// every user for whom HasCommonRolesAsAdmin is true. As an iterator, it takes the lock on
        /// the first MoveNext and releases it when enumeration ends or is disposed. Monitor locks
        /// are reentrant, so SetUserSettings can enumerate it while it already holds the lock.
        /// </summary>
        public IEnumerable<UserInfo> GetControlGroup(UserInfo editor)
        {
            lock (_lock)
            {
                if (editor.IsEditor)
                {
                    foreach (var u in Users)
                    {
                        yield return u;
                    }
                }
                else
                {
                    var me = Users.FirstOrDefault(u => u.UserID == editor.UserID);
                    if (me != null)
                    {
                        yield return me;
                    }
                    foreach (var u in Users.Where(u => u.UserID != editor.UserID && editor.HasCommonRolesAsAdmin(u)))
                    {
                        yield return u;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the editor's control group with the submitted entries. It checks permissions,
        /// works out which folders to delete, keeps one entry per UserID, restricts what
        /// non-editors may grant, then re-sorts, reindexes and saves.
        /// </summary>
        public void SetUserSettings(UserInfo currentEditor, UserInfoCollection settings, string defaultUserDirectory)
        {
            lock (_lock)
            {
                // The editor is found by Id in the stored list, and the checks below use the
                // stored IsEditor and Roles, not those of currentEditor. An unknown editor returns
                // without any change.
                var editor = Users.FirstOrDefault(u => u.Id == currentEditor.Id);
                if (editor == null)
                {
                    return;
                }
                bool hasNew = false;
                foreach (var u in settings.Users)
                {
                    if (!Users.Any(e => e.Id == u.Id))
                    {
                        hasNew = true;
                        break;
                    }
                }
                // An entry is new when its Id is not in Users. Only editors may add or remove
                // users.
                bool hasRemoved = settings.Users.Any(u => u.IsRemoved);
                if ((hasNew || hasRemoved) && !editor.IsEditor)
                {
                    throw new AuthException(AuthError.Forbidden);
                }
                if (!editor.IsEditor)
                {
                    // A non-editor without any admin role may submit only their own entry.
                    if (!editor.Roles.Any(r => r.Type == UserRole.TYPE_ADMIN) && settings.Users.Any(u => u.Id != editor.Id))
                    {
                        throw new AuthException(AuthError.Forbidden);
                    }
                }
                var controlGroup = GetControlGroup(editor).ToList();
                var controlGroupInverted = Users.Except(controlGroup).ToList();
                // A non-editor must resubmit the whole group: a group of 3 with 2 submitted
                // entries is Forbidden.
                if (!editor.IsEditor && controlGroup.Count != settings.Users.Count)
                {
                    throw new AuthException(AuthError.Forbidden);
                }
                if (controlGroupInverted.Count > 0)
                {
                    var cgUids = controlGroupInverted.Select(i => i.UserID).Distinct();
                    var sUids = settings.Users.Select(u => u.UserID).Distinct();
                    // Any submitted UserID that belongs to a user outside the control group is
                    // Forbidden.
                    var intersectCount = cgUids.Intersect(sUids).Count();
                    if (intersectCount > 0)
                    {
                        throw new AuthException(AuthError.Forbidden);
                    }
                }

                // Submitted entries marked IsRemoved whose Id is in the control group; the join
                // returns the submitted entry.
                var removed = (controlGroup.Join(settings.Users.Where(i => i.IsRemoved), a => a.Id, b => b.Id, (a, b) => b));
                List<string> removedFolders = new List<string>();
                foreach (var r in removed)
                {
                    // A folder is queued for deletion only if no kept entry has the same UserID.
                    // Removing Id 5 "bob" while another kept entry is also "bob" leaves the folder
                    // alone.
                    if (!settings.Users.Any(u => !u.IsRemoved && u.UserID == r.UserID))
                    {
                        var remUser = Users.FirstOrDefault(u => u.Id == r.Id);
                        if (remUser != null)
                        {
                            removedFolders.Add(remUser.Path);
                        }
                    }
                }
                List<UserInfo> addedUsers = new List<UserInfo>();
                // Kept entries are grouped by UserID and only the first of each group is used, so
                // two entries for "ann" store only the first.
                var modified = settings.Users.Where(u => !u.IsRemoved).GroupBy(u => u.UserID);
                foreach (var m in modified)
                {
                    addedUsers.Add(m.FirstOrDefault());
                }
                // The whole group is taken out and only the kept entries go back, so a member that
                // is not resubmitted drops out of the list.
                foreach (var cgUser in controlGroup)
                {
                    Users.Remove(cgUser);
                }

                // Role names in which the editor is an admin; they limit what a non-editor may
                // assign.
                var adminRoles = editor.Roles.Where(r => r.Type == UserRole.TYPE_ADMIN).Select(r => r.Role).Distinct().ToList();
                foreach (var user in addedUsers)
                {
                    var old = controlGroup.FirstOrDefault(u => u.Id == user.Id);
                    // The stored user with the same Id supplies the folder. If there is none, or
                    // it no longer exists, the default folder for the UserID is used and created.
                    user.Path = old?.Path;
                    if (string.IsNullOrEmpty(user.Path) || !Directory.Exists(user.Path))
                    {
                        user.Path = CreateUserDirectory(defaultUserDirectory, user);
                    }
                    if (!Directory.Exists(user.Path))
                    {
                        Directory.CreateDirectory(user.Path);
                    }
                    // Non-editors cannot make a new user an editor, or make an editor of someone
                    // who was not one. Roles are trimmed to the editor's admin roles plus the
                    // user's old roles: with admin role A and old role B, submitted A, B, C keep A
                    // and B. A user left with no roles gets TYPE_USER in each admin role.
                    if (!editor.IsEditor)
                    {
                        List<UserRole> roles = new List<UserRole>();
                        if (old != null)
                        {
                            roles.AddRange(old.Roles);
                        }
                        if (old == null)
                        {
                            if (user.IsEditor)
                            {
                                user.IsEditor = false;
                            }
                        }
                        if (old != null)
                        {
                            if (!old.IsEditor && user.IsEditor)
                            {
                                user.IsEditor = false;
                            }
                        }
                        var userRolesToClear = user.Roles.ToArray();
                        foreach (var role in userRolesToClear)
                        {
                            if (!adminRoles.Concat(roles.Select(r => r.Role)).Contains(role.Role))
                            {
                                user.Roles.Remove(role);
                            }
                        }
                        if (user.Roles.Count == 0)
                        {
                            foreach (var r in adminRoles)
                            {
                                user.Roles.Add(new UserRole { Role = r, Type = UserRole.TYPE_USER });
                            }
                        }
                    }
                    Users.Add(user);
                }
                // Re-sorts by UserID, the same order Initialize produces.
                var sortedUsers = Users.ToArray();
                Users.Clear();
                foreach (var user in sortedUsers.OrderBy(i => i.UserID))
                {
                    Users.Add(user);
                }

                RebuildIndexes();
                // Saves synchronously inside the lock. Folder deletion follows on a background
                // task that waits for this lock.
                Save();
                if (removedFolders.Count > 0)
                {
                    Task.Factory.StartNew(TryClearFolders, removedFolders);
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the file is missing or deserializes to null. Any exception
        /// also returns an empty list and sets _loadFailed, which disables Save.
        /// </summary>
        private List<T> LoadList<T>(string path)
        {
            try
            {
                if (System.IO.File.Exists(path))
                {
                    var l = path.FileDeserializeAs<List<T>>();
                    if (l != null)
                    {
                        return l;
                    }
                }
                return new List<T>();
            }
            catch
            {
                _loadFailed = true;
                return new List<T>();
            }
        }

        /// <summary>
        /// Sets StreamInfo on the in-memory user; an unknown userId is ignored.
        /// </summary>
        public virtual void SetStreamInfo(string userId, ClientStreamInformation info)
        {
            var user = _userIndex[userId]?.FirstOrDefault();
            if (user != null)
            {
                user.StreamInfo = info;
            }
        }

        /// <summary>
        /// Returns null for an unknown userId.
        /// </summary>
        public virtual ClientStreamInformation GetStreamInfo(string userId)
        {
            var user = _userIndex[userId]?.FirstOrDefault();
            if (user == null)
            {
                return null;
            }
            return user.StreamInfo;
        }

        /// <summary>
        /// Looks up the user by UserID and verifies the supplied password against the stored hash.
        /// On success, info.AuthorizedUser receives the result of Clone with IsAuthorized set. Any
        /// exception, such as a null info.User, returns AuthError.AuthError.
        /// </summary>
        public virtual AuthError Authorize(AuthInfo info)
        {
            try
            {
                var user = _userIndex[info.User.UserID]?.FirstOrDefault();
                if (user != null)
                {
                    if (SecurePasswordHasher.Verify(info.User.Password, user.Password))
                    {
                        info.AuthorizedUser = user.Clone();
                        info.AuthorizedUser.IsAuthorized = true;
                        return AuthError.None;
                    }
                    else
                    {
                        return AuthError.WrongPassword;
                    }
                }
                else
                {
                    return AuthError.UserNotExists;
                }
            }
            catch
            {
                return AuthError.AuthError;
            }
        }

        /// <summary>
        /// Writes the whole list to the file it was loaded from while holding the lock; write
        /// errors are swallowed.
        /// </summary>
        public void Save()
        {
            lock (_lock)
            {
                // The stored file is not overwritten when it could not be read at start.
                if (_loadFailed)
                {
                    return;
                }
                try
                {
                    Users.FileSerializeAs(_usersPath);
                }
                catch
                {
                }
            }
        }
    }
}
