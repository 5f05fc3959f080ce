/*
 * Describes one user account. Credentials, display name, roles, an assigned folder Path and
 * editor/viewer/removed flags persist through XmlSerializer, while stream state, the authorization
 * flag and the requested-streams map stay in memory only. Role comparisons here decide which other
 * users' folders UserPermissions grants. Credentials can be turned into a hashed copy, or sent
 * through RSA string encryption and back; both produce new objects carrying only login fields,
 * plus the display name for RSA.
 */
using PDUnit.Communication.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace PDUnit.Communication.Auth
{
    public class UserInfo
    {
        private ConcurrentDictionary<Guid, UserInfo> _requestedStreams = new ConcurrentDictionary<Guid, UserInfo>();
        private UserNameChoise _nameChoise;
        [XmlIgnore]
        public ConcurrentDictionary<Guid, UserInfo> RequestedStreams => _requestedStreams;
        [XmlIgnore]
        public Guid StreamerId { get; set ; } = Guid.NewGuid();
        [XmlAttribute("id")]
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public List<UserRole> Roles { get; set; } = new List<UserRole>();
        public UserInfo()
        {
        }
        public UserInfo(string userId, string password)
        {
            UserID = userId;
            Password = password;
        }
        [XmlIgnore]
        public ClientStreamInformation StreamInfo { get; set; }
        [XmlIgnore]
        public bool IsStreamOwner { get; set; }
        [XmlAttribute("rem")]
        public bool IsRemoved { get; set; }
        [XmlAttribute("editor")]
        public bool IsEditor { get; set; }
        [XmlAttribute("viewer")]
        public bool IsViewer { get; set; }
        public string Path { get; set; }

        [XmlIgnore]
        public bool IsAuthorized { get; set; }
        [XmlType(IncludeInSchema = false)]
        public enum UserNameChoise
        {
            UserID,
            UsernID
        }

        /// <summary>
        /// XmlSerializer reads this to pick the element name for UserID. Any non-empty UserID
        /// forces the UserID choice, so a written UserID always uses the UserID element, while
        /// input named UsernID still fills UserID.
        /// </summary>
        [XmlIgnore]
        public UserNameChoise NameChoise
        {
            get 
            {
                if (!string.IsNullOrEmpty(UserID))
                    _nameChoise = UserNameChoise.UserID;
                return _nameChoise; 
            }
            set 
            { 
                _nameChoise = value; 
            }
        }        
        [XmlChoiceIdentifier("NameChoise")]
        [XmlElement("UserID")]
        [XmlElement("UsernID")]
        public string UserID { get; set; }
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        /// <summary>
        /// Role names this user holds as admin are intersected with all of other's role names, by
        /// exact, case-sensitive match. Example: this user has {ops admin, qa user} and other has
        /// {qa admin}, giving {ops} ∩ {qa}, so the result is false.
        /// </summary>
        public bool HasCommonRolesAsAdmin(UserInfo other)
        {
            if (Roles.Count == 0 || other.Roles.Count == 0)
            {
                return false;
            }
            return Roles.Where(r => r.Type == UserRole.TYPE_ADMIN).Select(r => r.Role).Intersect(other.Roles.Select(o => o.Role)).Any();
        }
        /// <summary>
        /// Same check, except that a viewer compares all of its roles, so in the example above a
        /// viewer would match on qa. No roles on either side gives false, even against itself.
        /// </summary>
        public bool HasCommonRolesAsAdminOrViewer(UserInfo other)
        {
            if (Roles.Count == 0 || other.Roles.Count == 0)
            {
                return false;
            }

            IEnumerable<string> roles;
            if(IsViewer)
                roles = Roles.Select(r => r.Role);
            else
                roles = Roles.Where(r => r.Type == UserRole.TYPE_ADMIN).Select(r => r.Role);

            return roles.Intersect(other.Roles.Select(o => o.Role)).Any();
        }
        /// <summary>
        /// Compares the stored strings as they are, without hashing either side.
        /// </summary>
        public bool IsSame(UserInfo other)
        {
            return UserID == other.UserID && Password == other.Password;
        }
        /// <summary>
        /// Only UserID and the hashed Password carry over; roles, Path and flags fall back to
        /// defaults, and Id is new.
        /// </summary>
        public UserInfo ToHashed()
        {
            return new UserInfo(UserID, SecurePasswordHasher.Hash(Password));
        }
        /// <summary>
        /// Text goes to UTF-8 bytes, through EncryptorRSA, then to Base64; DecryptString reverses
        /// each step. Null text throws in GetBytes.
        /// </summary>
        public static string EncryptString(string text, string key)
        {
            return Convert.ToBase64String(EncryptorRSA.Encrypt(Encoding.UTF8.GetBytes(text), key));
        }
        public static string DecryptString(string text, string key)
        {
            return Encoding.UTF8.GetString(EncryptorRSA.Decrypt(Convert.FromBase64String(text), key));
        }
        public UserInfo Encrypt(string key)
        {
            return EncryptRsa(this, key);
        }
        /// <summary>
        /// UserID and Password must be set. NewPassword is encrypted only when non-empty,
        /// DisplayName stays plain, and roles, Path and flags are not carried over.
        /// </summary>
        public static UserInfo EncryptRsa(UserInfo user, string key)
        {
            UserInfo encUser = new UserInfo()
            {
                UserID = EncryptString(user.UserID, key),
                Password = EncryptString(user.Password, key),
            };
            if (!String.IsNullOrEmpty(user.NewPassword))
            {
                encUser.NewPassword = EncryptString(user.NewPassword, key);
            }
            encUser.DisplayName = user.DisplayName;
            return encUser;
        }
        /// <summary>
        /// Expects the shape EncryptRsa produces and drops the same fields it drops.
        /// </summary>
        public static UserInfo DecryptRsa(UserInfo user, string key)
        {
            UserInfo encUser = new UserInfo()
            {
                UserID = DecryptString(user.UserID, key),
                Password = DecryptString(user.Password, key),
            };
            if (!String.IsNullOrEmpty(user.NewPassword))
            {
                encUser.NewPassword = DecryptString(user.NewPassword, key);
            }
            encUser.DisplayName = user.DisplayName;
            return encUser;
        }
        /// <summary>
        /// Shallow copy: Roles and StreamInfo are shared references, IsStreamOwner resets to false,
        /// and RequestedStreams and IsAuthorized start fresh.
        /// </summary>
        public UserInfo Clone()
        {
            return new UserInfo()
            {
                IsStreamOwner = false,
                DisplayName = DisplayName,
                NameChoise = NameChoise,
                NewPassword = NewPassword,
                Password = Password,
                StreamerId = StreamerId,
                Roles = Roles,
                UserID = UserID,
                IsRemoved = IsRemoved,
                IsEditor = IsEditor,
                Path = Path,
                Id = Id,
                IsViewer = IsViewer,
                StreamInfo = StreamInfo, 
            };
        }
        /// <summary>
        /// Gives "Display (id)", or just the UserID when no display name is set.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(DisplayName))
            {
                return DisplayName + " (" + UserID + ")";
            }
            return UserID;
        }
    }
}
