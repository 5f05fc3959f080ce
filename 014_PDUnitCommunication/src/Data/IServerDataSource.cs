/*
 * Server-side contract for user operations: reading and writing user settings, password
 * authorization, and asynchronous file listing, download and removal, each for the requesting
 * user. It also gives the user's root folder, per-user stream information keyed by user ID, and
 * AuthNeeded, which tells whether authorization is required.
 */
using System.Threading.Tasks;
using PDUnit.Communication.Auth;

namespace PDUnit.Communication.Data
{
    public interface IServerDataSource
    {
        UserInfoCollection GetUserSettings(UserInfo user);
        void SetUserSettings(UserInfo user, UserInfoCollection settings);
        AuthError Authorize(AuthInfo info);
        bool AuthNeeded { get; }
        Task<FileList> GetFileStructure(FileList request, UserInfo user);
        Task<byte[]> GetFile(FileList request, UserInfo user);
        Task RemoveFile(FileList request, UserInfo user);
        string UserRoot(UserInfo user);
        void SetStreamInfo(string userId, ClientStreamInformation info);
        ClientStreamInformation GetStreamInfo(string userId);
    }
}
