/*
 * Holds an address with an optional user name and password. Credentials count as present only when
 * both are non-empty; for example, a user with an empty password gives UseCredentials false.
 */
using System;

namespace UpdateInstaller
{
    public class UpdateLink
    {
        private string _uri;
        private string _user;
        private string _password;

        public UpdateLink(string uri)
        {
            _uri = uri;
        }

        public UpdateLink(string uri, string user, string password) : this(uri)
        {
            _user = user;
            _password = password;
        }

        public bool UseCredentials => !string.IsNullOrEmpty(_user) && !string.IsNullOrEmpty(_password);

        public string Uri => _uri;

        public string User => _user;

        public string Password => _password;
    }
}
