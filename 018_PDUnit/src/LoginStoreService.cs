using Xamarin.Essentials;

namespace PDUnit
{
    /// <summary>
    /// Keeps the file server login (user name and password) in the secure storage.
    /// </summary>
    public class LoginStoreService : ILoginStoreService
    {
        private const string USER = "fileserver_user";
        private const string PASS = "fileserver_password";

        public static ILoginStoreService Service { get; } = new LoginStoreService();

        public void SaveLogin(string userName, string password)
        {
            SecureStorage.SetAsync(USER, userName ?? string.Empty).GetAwaiter().GetResult();
            SecureStorage.SetAsync(PASS, password ?? string.Empty).GetAwaiter().GetResult();
        }

        public string GetUserName() => SecureStorage.GetAsync(USER).GetAwaiter().GetResult();

        public string GetPassword() => SecureStorage.GetAsync(PASS).GetAwaiter().GetResult();

        public bool LoginExists() => !string.IsNullOrEmpty(GetUserName());
    }
}
