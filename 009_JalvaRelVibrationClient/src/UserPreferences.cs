/*
 * Holds the user's preferences in a form XmlSerializer can handle: login credentials with a
 * server, a remote-server flag, and a node id kept only in memory. UserInfo raises change
 * notifications through BaseViewModel for server, user id and password, so bound views see edits.
 */
using JalvaRel.Vibration.Client.ViewModels;
using System.Xml.Serialization;

namespace JalvaRel.Vibration.Client
{
    public class UserPreferences
    {
        public UserInfo User { get; set; } = new UserInfo();
        public bool UseRemoteServer { get; set; } = true;
        /// <summary>
        /// XmlIgnore keeps this id out of the serialized XML, so it is null after loading.
        /// </summary>
        [XmlIgnore]
        public long? SchematicCallerNodeId { get; set; }
    }

    public class UserInfo : BaseViewModel
    {
        public UserInfo() { }
        public UserInfo(string userId, string password)
        {
            UserID = userId;
            Password = password;
        }

        string _server;
        string _userID;
        string _password;

        public string Server
        {
            get => _server;
            set
            {
                _server = value;
                OnPropertyChanged();
            }
        }

        public string UserID
        {
            get => _userID;
            set
            {
                _userID = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the other three properties, Role raises no change notification.
        /// </summary>
        public string Role { get; set; }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Compares user id, password and server only, and Role is ignored. A null other throws a
        /// NullReferenceException.
        /// </summary>
        public bool IsSame(UserInfo other)
        {
            return UserID == other.UserID && Password == other.Password && Server == other.Server;
        }

        /// <summary>
        /// True when any of the three values is null or empty; Sync sends the user to the login
        /// page in that case.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(UserID) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(Server);

        public UserInfo Clone()
        {
            return new UserInfo { UserID = this.UserID, Password = this.Password, Server = this.Server, Role = this.Role };
        }
    }
}
