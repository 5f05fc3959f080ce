/*
 * Carries a request and response protocol over a single ICommunicationInterface, framing each
 * message with a StackCommand and sending or parsing it through FrameProcessor. The same class
 * serves as the calling side, which sends requests and polls fields until a reply arrives, and as
 * the serving side, which answers incoming requests through DataSource and StreamOwnerSelector.
 * DataReceived is the only place replies are stored: it writes into shared fields such as
 * _response, _responseFile, _publicKey, _authError, _isConfirmed, _isError and ResponseData, and
 * the request methods read those fields. Because every request clears and watches the same fields,
 * only one request of a kind can be outstanding at a time. Authorize runs an RSA key exchange
 * followed by an AuthRequest before most calls.
 */
#region using

using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PDUnit.Communication.Auth;
using JalvaRel.Data;
using netExtensionLib.Xml;

#endregion

namespace PDUnit.Communication.Data
{
    /// <summary>
    /// Each instance wraps one connection. Request methods reset their result field, write a frame,
    /// then loop until the connection drops, an Error frame sets _isError, the result field is
    /// filled, or the span runs out.
    /// </summary>
    public class CloudClient : IDisposable
    {
        /// <summary>
        /// The frame limit is set to the largest int, so whole files sent as one FilePush or
        /// FileResponse frame fit under it.
        /// </summary>
        private readonly FrameProcessor _frameProcessor = new FrameProcessor{MaxFrameSize = int.MaxValue};

        /// <summary>
        /// Set once in the constructor; DataReceived is attached to its DataReceived event there,
        /// and Dispose disposes it.
        /// </summary>
        private readonly ICommunicationInterface _communicationInterface;

        /// <summary>
        /// Set by any Confirmation frame and polled by Push; reset before each push.
        /// </summary>
        private bool _isConfirmed;
        /// <summary>
        /// Filled from a StreamInfoResponse frame and polled by RequestStreamOwners, which sets it
        /// to null before sending.
        /// </summary>
        public StreamList _streamInfoResponse;

        /// <summary>
        /// Filled by FileStructureResponse and polled by FileListRequest; null means no answer yet.
        /// </summary>
        private FileList _response;
        /// <summary>
        /// The payload of the last FileResponse frame; RequestFile treats null as still waiting.
        /// </summary>
        private byte[] _responseFile;

        /// <summary>
        /// Set true by a RemoveResponse frame and polled by RemoveFile.
        /// </summary>
        private bool _removeResponse;

        /// <summary>
        /// Set by any incoming Error frame, whatever request it answers; every waiting loop clears
        /// it before sending and gives up once it is true.
        /// </summary>
        private bool _isError;
        /// <summary>
        /// Set to Undefined when a wait starts and filled from AuthResponse on the calling side or
        /// from DataSource.Authorize on the serving side; None means the handshake succeeded.
        /// </summary>
        private AuthError _authError;
        /// <summary>
        /// The serving side's RSA key pair, created lazily by KeyEncrypt under _keyLock.
        /// </summary>
        private EncryptorRSAKeys _keyEncrypt;
        /// <summary>
        /// Set from a TaskResponse payload; an empty payload gives an empty string, which still
        /// counts as an answer.
        /// </summary>
        private string _pendingTaskXml;

        /// <summary>
        /// File name looked up under DataSource.UserRoot when a TaskRequest arrives.
        /// </summary>
        public const string PENDINGTASKFILE = "pendingusertasks.ptl";

        // Client Push
        private FileList _pushFile;
        /// <summary>
        /// The payload of the last FilePush frame, paired with _pushFile from the preceding
        /// FilePushPrepare frame.
        /// </summary>
        private byte[] _pushFileData;

        /// <summary>
        /// Used for every XML and text payload on both sides, so both peers must use the same
        /// encoding.
        /// </summary>
        public Encoding DefaultEncoding { get; } = Encoding.UTF8;

        //  Last response from server
        public Stopwatch FrameWatch { get; } = new Stopwatch();

        /// <summary>
        /// A new random id for each instance; nothing here reads it.
        /// </summary>
        public Guid ServerId { get; } = Guid.NewGuid();

        /// <summary>
        /// Public span that nothing in this class reads.
        /// </summary>
        public TimeSpan RegularTimeSpan { get; set; } = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Timeout for authorization and for file-structure and remove requests started through the
        /// async wrappers.
        /// </summary>
        private TimeSpan RequestSpan { get; set; } = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Longer timeout used only for downloading a file, since the reply carries the whole file.
        /// </summary>
        private TimeSpan RequestEntrySpan { get; set; } = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Timeout for RemoveFile.
        /// </summary>
        private TimeSpan RemoveSpan { get; set; } = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Timeout that PushAsync(path, remoteDirectory) passes to Push.
        /// </summary>
        public TimeSpan PushSpan { get; set; } = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Set at the end of every DataReceived call and in Dispose; SetStreamInfo and
        /// ClearStreamInfo wait on it for at most 5 seconds.
        /// </summary>
        private CustomAutoReset ResponseAre { get; } = new CustomAutoReset();
        /// <summary>
        /// Guards the lazy creation of _keyEncrypt, because DataReceived may read KeyEncrypt from
        /// more than one thread.
        /// </summary>
        private readonly object _keyLock = new object();

        /// <summary>
        /// The peer's public key as received in RSAResponse; Authorize sets it to null before
        /// asking, so an empty or null value means no key yet.
        /// </summary>
        private string _publicKey = string.Empty;

        /// <summary>
        /// The handler is attached before any request is made, so replies to the first request are
        /// not missed.
        /// </summary>
        public CloudClient(ICommunicationInterface communicationInterface)
        {
            _communicationInterface = communicationInterface;
            _communicationInterface.DataReceived += DataReceived;
            // Starts the inactivity clock so that IsInactive counts from construction until the
            // first frame arrives.
            FrameWatch.Restart();
        }

        // streaming
        #region Cloud Push Client

        public async Task PushAsync(string path, string remoteDirectory)
        {
            // Authorizes with RequestSpan first, then runs the blocking Push on the thread pool; a
            // false result from a drop, an Error frame or the time running out becomes a
            // TimeoutException.
            await Authorize(RequestSpan);
            var result = await Task.Run(() => Push(path, remoteDirectory, PushSpan));
            if (!result)
                throw new TimeoutException();
        }

        /// <summary>
        /// Same as the other overload, but the caller supplies the target FileList and one span
        /// that is used for both authorization and the push.
        /// </summary>
        public async Task PushAsync(string path, FileList list, TimeSpan span)
        {
            await Authorize(span);
            var result = await Task.Run(() => Push(path, list, span));
            if (!result)
                throw new TimeoutException();
        }

        /// <summary>
        /// Turns every forward slash into a backslash, so "logs/day/a.txt" becomes
        /// "logs\day\a.txt".
        /// </summary>
        private static string TPW(string path)
        {
            return path.Replace('/', '\\');
        }

        /// <summary>
        /// Turns every backslash into a forward slash, the reverse of TPW.
        /// </summary>
        private static string TPL(string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>
        ///     Sends file to the server. File is sent with prepared relative path.
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <param name="remoteDirectory">relative path to place on the server</param>
        /// <param name="span">Timeout</param>
        /// <returns></returns>
        public bool Push(string path, string remoteDirectory, TimeSpan span)
        {
            // Builds the target path from the remote directory and the bare file name, then
            // switches it to backslashes. For example, path "/tmp/a.txt" with remoteDirectory
            // "logs/day" gives "logs\day\a.txt".
            var fileList = FileList.FromPath(TPW(Path.Combine(remoteDirectory, Path.Combine(Path.GetFileName(path)))),
                FileType.File);
            return Push(path, fileList, span);
        }

        /// <summary>
        /// Sends a FilePushPrepare frame with the target list and then a FilePush frame with the
        /// whole file, which is read into memory at once. It returns true once any Confirmation
        /// frame arrives.
        /// </summary>
        private bool Push(string path, FileList list, TimeSpan span)
        {
            // Clears the stored push fields and the flags before sending, so a confirmation or
            // error left over from an earlier call cannot end this wait.
            _pushFile = null;
            _pushFileData = null;
            _isConfirmed = false;
            _isError = false;
            // The clock starts before both writes, so the time they take counts toward span.
            var watch = new Stopwatch();
            watch.Start();
            // The prepare frame must come first, because the receiving side pairs the following
            // FilePush payload with the last list it stored.
            Write(Frame.Wrap(DefaultEncoding.GetBytes(list.ToXml()), StackCommand.FilePushPrepare));
            Write(Frame.Wrap(System.IO.File.ReadAllBytes(path), StackCommand.FilePush));
            while (watch.Elapsed < span)
            {
                if (!_communicationInterface.Connected)
                    return false;

                if (_isConfirmed)
                    return true;

                if (_isError)
                    return false;

                Thread.Sleep(10);
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Asks for the structure of a directory given by path, with the same errors as
        /// FileStructureRequestAsync.
        /// </summary>
        public async Task<FileList> RequestAsync(string path)
        {
            var fileList = FileList.FromPath(path, FileType.Directory);
            return await FileStructureRequestAsync(fileList);
        }

        /// <summary>
        /// Authorizes, then waits on the thread pool for a FileStructureResponse.
        /// </summary>
        public async Task<FileList> FileStructureRequestAsync(FileList fileList)
        {
            await Authorize(RequestSpan);
            var result = await Task.Run(() => FileListRequest(RequestSpan, fileList));
            // A null result comes from a drop, an Error frame or the time running out; it is
            // reported as an AuthException when _authError holds a real error code, and otherwise
            // as a TimeoutException.
            if (result == null)
            {
                if (_authError != AuthError.Undefined && _authError != AuthError.None)
                    throw new AuthException(_authError);
                throw new TimeoutException();
            }
            return result;
        }

        /// <summary>
        /// Returns whatever _response holds when the loop ends, so a drop, an Error frame or the
        /// timeout all give null.
        /// </summary>
        private FileList FileListRequest(TimeSpan span, FileList fileList)
        {
            _isError = false;
            _response = null;
            Write(Frame.Wrap(DefaultEncoding.GetBytes(fileList.ToXml()), StackCommand.FileStructureRequest));
            var watch = new Stopwatch();
            watch.Start();
            while (watch.Elapsed < span)
            {
                if (!_communicationInterface.Connected || _response != null || _isError)
                    break;
                Thread.Sleep(10);
            }
            return _response;
        }

        /// <summary>
        /// Authorizes with RequestSpan, then removes on the thread pool with the longer RemoveSpan.
        /// </summary>
        public async Task RemoveFileAsync(FileList path)
        {
            await Authorize(RequestSpan);
            await Task.Run(() => RemoveFile(path, RemoveSpan));
        }
        /// <summary>
        /// Unlike the other waiting loops, this one throws TimeoutException on a drop, an Error
        /// frame and on running out of time alike. It returns normally only when a RemoveResponse
        /// frame arrives.
        /// </summary>
        private void RemoveFile(FileList path, TimeSpan span)
        {
            _removeResponse = false;
            _isError = false;
            Write(Frame.Wrap(DefaultEncoding.GetBytes(path.ToXml()), StackCommand.RemoveRequest));
            var watch = new Stopwatch();
            watch.Start();
            while (watch.Elapsed < span)
            {
                if (!_communicationInterface.Connected)
                    throw new TimeoutException();

                if (_isError)
                    throw new TimeoutException();

                if (_removeResponse)
                    return;

                Thread.Sleep(10);
            }
            throw new TimeoutException();
        }
        /// <summary>
        /// Downloads one entry using RequestEntrySpan; a null result from a drop, an error or a
        /// timeout becomes a TimeoutException.
        /// </summary>
        public async Task<byte[]> RequestFileAsync(FileList path)
        {
            await Authorize(RequestSpan);
            var result = await Task.Run(() => RequestFile(path, RequestEntrySpan));
            return result ??  throw new TimeoutException();
        }

        /// <summary>
        /// main request method
        /// </summary>
        /// <param name="span"></param>
        /// <param name="path"></param>
        private byte[] RequestFile(FileList path, TimeSpan span)
        {
            // Clears the previous payload so an older FileResponse cannot be returned for this
            // request.
            _responseFile = null;
            _isError = false;
            Write(Frame.Wrap(DefaultEncoding.GetBytes(path.ToXml()), StackCommand.FileReqyest));
            var watch = new Stopwatch();
            watch.Start();
            while (watch.Elapsed < span)
            {
                if (!_communicationInterface.Connected)
                    return null;

                if (_isError)
                    return null;

                if (_responseFile != null)
                    break;

                Thread.Sleep(10);
            }
            return _responseFile;
        }

        /// <summary>
        /// Forces the key exchange and sends the given user with the Register command, or with
        /// ChangePassword when ChangePassword is true.
        /// </summary>
        public async Task Register(UserInfo register)
        {
            await Authorize(RequestSpan, register);
        }

        /// <summary>
        /// Sends without any authorization check. The payload is the content description as two
        /// bytes from BitConverter (machine byte order), followed by the data, which matches the
        /// split done in DataReceived.
        /// </summary>
        public void StreamNotCheck(byte[] data, StreamContentDescription contentDescription)
        {
            using (var list = new MemoryStream())
            {
                list.Write(BitConverter.GetBytes((ushort)contentDescription), 0, 2);
                list.Write(data, 0, data.Length);
                Write(Frame.Wrap(list.ToArray(), StackCommand.Stream));
            }
        }

        /// <summary>
        /// Runs a 10-second authorization whenever _authError is not None, including after any
        /// other call has left it at Undefined, then sends the data.
        /// </summary>
        public async Task Stream(byte[] data, StreamContentDescription contentDescription)
        {
            if (_authError != AuthError.None)
                await Authorize(TimeSpan.FromSeconds(10));
            StreamNotCheck(data, contentDescription);
        }

        /// <summary>
        /// After authorizing, sends the requested stream list as a StreamSubscribe frame; the
        /// serving side raises StreamReceiverAdded and sends no reply.
        /// </summary>
        public async Task StreamRequest(StreamList streamList, TimeSpan timeout)
        {
            await Authorize(timeout);
            Write(Frame.Wrap(streamList.ToByteArray(DefaultEncoding), StackCommand.StreamSubscribe));
        }

        public event StreamEventHandler StreamReceived;

        /// <summary>
        /// Raised from DataReceived on whatever thread delivered the frame.
        /// </summary>
        protected void OnStreamReceived(byte[] data, StreamContentDescription contentDescription)
        {
            StreamReceived?.Invoke(this, new StreamEventArgs(data, contentDescription));
        }

        public event StreamReceiverEventHandler StreamReceiverAdded;

        /// <summary>
        /// Raised on the serving side when a peer subscribes, passing the peer's UserInfo from the
        /// interface.
        /// </summary>
        protected virtual void OnStreamReceiverAdded(StreamList streamList, UserInfo streamReceiver)
        {
            StreamReceiverAdded?.Invoke(this, new StreamReceiverEventArgs(streamList, streamReceiver));
        }

        /// <summary>
        /// Unlike most request methods, a drop, an Error frame or a timeout here returns null
        /// instead of throwing.
        /// </summary>
        public async Task<StreamList> RequestStreamOwnersAsync(TimeSpan timeout)
        {
            await Authorize(timeout);
            var result = await Task.Run(() => RequestStreamOwners(timeout));
            return result;
        }

        /// <summary>
        /// Sends a bare StreamInfo command; the serving side answers with the list chosen by its
        /// StreamOwnerSelector.
        /// </summary>
        private StreamList RequestStreamOwners(TimeSpan span)
        {
            _streamInfoResponse = null;
            _isError = false;
            Write(Frame.GetCommand(StackCommand.StreamInfo));
            var watch = new Stopwatch();
            watch.Start();
            while (watch.Elapsed < span)
            {
                if (!_communicationInterface.Connected)
                    return null;

                if (_isError)
                    return null;

                if (_streamInfoResponse != null)
                    break;

                Thread.Sleep(10);
            }
            return _streamInfoResponse;
        }

        /// <summary>
        /// Read only when Authorize is given a user, where it switches the command from Register to
        /// ChangePassword.
        /// </summary>
        public bool ChangePassword { get; set; }

        /// <summary>
        /// Uses RequestSpan as the span for both the key and the auth stages.
        /// </summary>
        public async Task Authorize(UserInfo register = null)
        {
            await Authorize(RequestSpan, register);
        }


        /// <summary>
        /// Without a user, it returns at once if _authError is already None, or if ClientUser is
        /// null, in which case _authError is set to None. Otherwise it asks for the peer's public
        /// key and sends the user, encrypted with that key, as an AuthRequest. It then waits for
        /// AuthResponse to set _authError. Each of the two waits may use up the whole span.
        /// </summary>
        public async Task Authorize(TimeSpan span, UserInfo register = null)
        {
            var command = AuthCommand.None;
            UserInfo user;
            // The branch with no user reuses ClientUser; passing a user always runs the full
            // handshake, even if this connection is already authorized.
            if (register == null)
            {
                user = ClientUser;
                // A finished handshake is remembered in _authError, so later calls return at once
                // until another method resets it to Undefined.
                if (_authError == AuthError.None)
                    return;
                // With no ClientUser the connection is treated as authorized, so calls go on
                // without a handshake.
                if (user == null)
                {
                    _authError = AuthError.None;
                    return;
                }
            }
            else
            {
                // The supplied user is sent as is with Register, or with ChangePassword when the
                // flag is set.
                user = register;
                command = AuthCommand.Register;
                if (ChangePassword)
                    command = AuthCommand.ChangePassword;
            }
            // request public key from server
            _authError = AuthError.Undefined;
            _isError = false;
            _publicKey = null;
            // The reply to RSARequest is handled in DataReceived, which stores the key text in
            // _publicKey.
            await WriteAsync(Frame.GetCommand(StackCommand.RSARequest));
            // WaitFor throws AuthException if the connection drops; otherwise the key field is
            // checked after the wait, whether it timed out or not.
            await WaitFor(span, () => !string.IsNullOrEmpty(_publicKey) || _isError);
            if (string.IsNullOrEmpty(_publicKey))
            {
                throw new AuthException(_authError);
            }
            // get authorization
            var bytes = DefaultEncoding.GetBytes(AuthInfo.FromUser(user.Encrypt(_publicKey), command, AuthError.None).ToXml());
            // Sent without awaiting, so the wait starts at once; any exception from the write is
            // swallowed and shows only as the wait running out.
            StartWrite(Frame.Wrap(bytes, StackCommand.AuthRequest));
            // Ends when an AuthResponse sets _authError to any value other than Undefined, or when
            // an Error frame arrives.
            await WaitFor(span, () => _authError != AuthError.Undefined || _isError);
            // Any outcome other than None throws an AuthException carrying the current _authError,
            // which stays Undefined on a timeout or an Error frame.
            if (_authError == AuthError.None)
                return;
            if (_authError != AuthError.Undefined)
                throw new AuthException(_authError);
            if (_isError)
                throw new AuthException(_authError);
            throw new AuthException(_authError);
        }

        /// <summary>
        /// Shared slot for the replies to settings, server-info and confirmation frames; it is
        /// cleared before each of those requests.
        /// </summary>
        private object ResponseData { get; set; } = null;

        /// <summary>
        /// Sends without authorizing first. It leaves _authError at Undefined unless an
        /// AuthResponse arrives, so the next Authorize or Stream call repeats the key exchange.
        /// </summary>
        public async Task<UserInfoCollection> GetCloudSettings(TimeSpan span)
        {
            // setting default auth error condition
            _authError = AuthError.Undefined;
            _isError = false;
            ResponseData = null;
            await WriteAsync(Frame.GetCommand(StackCommand.CloudSettingsRequest));
            // Exits on a settings payload, on an AuthResponse (which the serving side sends before
            // disconnecting when the peer is not logged in), or on an Error frame.
            await WaitFor(span, () => ResponseData != null || _authError != AuthError.Undefined || _isError);
            // A type test is used because ResponseData may also hold true from an unrelated
            // Confirmation or a ServerInformation object.
            if (ResponseData is UserInfoCollection uic)
                return uic;

            if (_authError != AuthError.Undefined)
                throw new AuthException(_authError);

            if (_isError)
                throw new Exception("Forbidden!");

            throw new TimeoutException();
        }

        /// <summary>
        /// Succeeds when ResponseData becomes true, which any Confirmation frame causes, not only
        /// the reply to CloudSettingsApply.
        /// </summary>
        public async Task SetCloudSettings(UserInfoCollection settings, TimeSpan span)
        {
            _authError = AuthError.Undefined;
            _isError = false;
            ResponseData = null;
            await WriteAsync(Frame.Wrap(ToByteArray(settings), StackCommand.CloudSettingsApply));
            await WaitFor(span, () => ResponseData != null || _authError != AuthError.Undefined || _isError);
            if (ResponseData is bool b && b)
                return;

            if (_authError != AuthError.Undefined)
                throw new AuthException(_authError);

            if (_isError)
                throw new Exception("Forbidden!");

            throw new TimeoutException();
        }

        /// <summary>
        /// Asks the serving side for its ServerInformation, which currently holds its Rtmp value;
        /// the errors follow the same order as GetCloudSettings.
        /// </summary>
        public async Task<ServerInformation> GetServerInfo(TimeSpan span)
        {
            // setting default auth error condition
            _authError = AuthError.Undefined;
            _isError = false;
            ResponseData = null;
            await WriteAsync(Frame.GetCommand(StackCommand.ServerInfoRequest));
            await WaitFor(span, () => ResponseData != null || _authError != AuthError.Undefined || _isError);
            if (ResponseData is ServerInformation si)
                return si;

            if (_authError != AuthError.Undefined)
                throw new AuthException(_authError);

            if (_isError)
                throw new Exception("Forbidden!");

            throw new TimeoutException();
        }

        /// <summary>
        /// Resets _isConfirmed but does not check it afterwards.
        /// </summary>
        public async Task SetStreamInfo(ClientStreamInformation info)
        {
            _isConfirmed = false;
            // Sent without awaiting, then the method waits up to 5 seconds on ResponseAre, which
            // the end of any DataReceived call sets.
            StartWrite(Frame.Wrap(ToByteArray(info), StackCommand.SetStreamLink));
            // A timeout here is not reported; the method simply returns.
            await ResponseAre.WaitOneAsync(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Asks the serving side to clear this user's stream link, then waits up to 5 seconds for
        /// the next incoming data or for Dispose.
        /// </summary>
        public async Task ClearStreamInfo()
        {
            await WriteAsync(Frame.GetCommand(StackCommand.RemoveStreamLink));
            await ResponseAre.WaitOneAsync(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Polls exitCondition every delay milliseconds without blocking a thread. It returns true
        /// when the condition holds and false on timeout, and throws
        /// AuthException(AuthError.AuthError) if the connection drops. The callers here check the
        /// fields afterwards instead of the return value.
        /// </summary>
        private async Task<bool> WaitFor(TimeSpan span, Func<bool> exitCondition, int delay = 10)
        {
            var w = new Stopwatch();
            w.Start();
            while (w.Elapsed < span)
            {
                if (!_communicationInterface.Connected)
                    throw new AuthException(AuthError.AuthError);

                if (exitCondition())
                    return true;

                await Task.Delay(delay);
            }
            return false;
        }
        #region Authentication

        /// <summary>
        /// The account used by Authorize when no user is passed; null means requests go out without
        /// a handshake.
        /// </summary>
        public UserInfo ClientUser { get; set; }

        /// <summary>
        /// Read-only view of the last handshake or auth result.
        /// </summary>
        public AuthError AuthError => _authError;

        // cloud only options
        public Func<UserInfo, StreamList> StreamOwnerSelector { get; set; }


        /// <summary>
        /// Serving-side backend. The request handlers in DataReceived call it for authorization,
        /// settings, stream links, files and the user root folder.
        /// </summary>
        public IServerDataSource DataSource { get; set; }

        /// <summary>
        /// Creates a 1024-bit key pair on first use and keeps it for this instance, so the public
        /// key sent in RSAResponse matches the private key used to decrypt AuthRequest.
        /// </summary>
        public EncryptorRSAKeys KeyEncrypt
        {
            get
            {
                lock (_keyLock)
                {
                    if (_keyEncrypt == null)
                        _keyEncrypt = EncryptorRSA.GenerateKeys(1024);
                    return _keyEncrypt;
                }
            }
        }

        /// <summary>
        /// Throws when the backend requires authorization and no user is logged in on the
        /// interface; with no DataSource, it checks nothing.
        /// </summary>
        private void CheckResponseAuth()
        {
            if (DataSource == null)
                return;
            if ((DataSource != null && DataSource.AuthNeeded) && _communicationInterface.UserInfo == null)
                throw new AuthException(AuthError.AuthError);
        }

        #endregion

        #region Task Manager

        /// <summary>
        /// Clears the result before authorizing and sending a TaskRequest. It throws
        /// ErrorResponseException on an Error frame and returns null on timeout; this loop does not
        /// watch for a drop.
        /// </summary>
        public async Task<string> GetPendingTaskXmlAsync(TimeSpan span)
        {
            _isError = false;
            _pendingTaskXml = null;
            await Authorize(span);
            await WriteAsync(Frame.GetCommand(StackCommand.TaskRequest));
            var w = new Stopwatch();
            w.Start();
            while (w.Elapsed < span)
            {
                if (_isError)
                    throw new ErrorResponseException();
                if (_pendingTaskXml != null)
                    return _pendingTaskXml;
                await Task.Delay(10);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Serializes to text with StringSerializeAs and encodes it with DefaultEncoding;
        /// FromByteArray reverses this.
        /// </summary>
        private byte[] ToByteArray<T>(T source)
        {
            return DefaultEncoding.GetBytes(source.StringSerializeAs());
        }

        /// <summary>
        /// Must be given bytes produced with the same encoding, as ToByteArray does on the peer.
        /// </summary>
        public T FromByteArray<T>(byte[] data)
        {
            return DefaultEncoding.GetString(data).StringDeserializeAs<T>();
        }

        // ReSharper disable once AsyncVoidMethod
        private async void DataReceived(object sender, CommunicationInterfaceEventArgs e)
        {
            // The outer catch swallows anything that escapes a single frame's handling, such as a
            // parse failure, so this event handler never throws.
            try
            {
                // One chunk of received data may hold several frames, or none if the frame is
                // still incomplete; each is handled in order.
                foreach (var f in _frameProcessor.Parse(e.Data))
                {
                    try
                    {
                        // Any frame counts as activity, which keeps IsInactive false for 30
                        // seconds.
                        FrameWatch.Restart();
                        switch (f.Command)
                        {
                            // Serving side: stores the peer's stream link through DataSource and
                            // confirms. Without a logged-in user, the peer gets an AuthResponse
                            // and is disconnected.
                            case StackCommand.SetStreamLink:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.Forbidden);
                                DataSource.SetStreamInfo(_communicationInterface.UserInfo?.UserID, FromByteArray<ClientStreamInformation>(f.Payload));
                                Write(Frame.GetCommand(StackCommand.Confirmation));
                                break;
                            case StackCommand.RemoveStreamLink:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.Forbidden);
                                _communicationInterface.UserInfo.StreamInfo = null;
                                DataSource.SetStreamInfo(_communicationInterface.UserInfo?.UserID, null);
                                Write(Frame.GetCommand(StackCommand.Confirmation));
                                break;
                            // Calling side: fills ResponseData for GetServerInfo.
                            case StackCommand.ServerInfoResponse:
                                ResponseData = FromByteArray<ServerInformation>(f.Payload);
                                break;
                            case StackCommand.ServerInfoRequest:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.Forbidden);
                                // Trailing slashes are trimmed, so "a/b//" is sent as "a/b".
                                var serverInformation = new ServerInformation { Rtmp = Rtmp?.TrimEnd('/') };
                                Write(Frame.Wrap(ToByteArray(serverInformation), StackCommand.ServerInfoResponse));
                                break;
                            case StackCommand.CloudSettingsRequest:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.Forbidden);
                                Write(Frame.Wrap(ToByteArray(DataSource.GetUserSettings(_communicationInterface.UserInfo)), StackCommand.CloudSettingsResponse));
                                break;
                            case StackCommand.CloudSettingsResponse:
                                ResponseData = FromByteArray<UserInfoCollection>(f.Payload);
                                break;
                            case StackCommand.CloudSettingsApply:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.Forbidden);
                                var s = FromByteArray<UserInfoCollection>(f.Payload);
                                DataSource.SetUserSettings(_communicationInterface.UserInfo, s);
                                Write(Frame.GetCommand(StackCommand.Confirmation));
                                break;
                            // Calling side: fills the field polled by RequestStreamOwners.
                            case StackCommand.StreamInfoResponse:
                                _streamInfoResponse = StreamList.FromByteArray(f.Payload, DefaultEncoding);
                                break;
                            // Serving side: with no logged-in user, this replies WrongPassword and
                            // disconnects; with no selector, it sends an Error frame.
                            case StackCommand.StreamInfo:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.WrongPassword);
                                if (StreamOwnerSelector == null)
                                    throw new ErrorResponseException();
                                var info = StreamOwnerSelector(_communicationInterface.UserInfo);
                                Write(Frame.Wrap(info.ToByteArray(DefaultEncoding), StackCommand.StreamInfoResponse));
                                break;
                            // Accepted when this side is an authorized client or the peer is
                            // logged in here. A logged-in peer that sends a stream is marked as a
                            // stream owner, and each accepted frame is answered with a Heartbeat.
                            case StackCommand.Stream:
                                // we'll try to check if we have client or user logged in
                                if ((ClientUser != null && _authError == AuthError.None) || _communicationInterface.UserInfo != null)
                                {
                                    if (_communicationInterface.UserInfo != null)
                                    {
                                        if (!_communicationInterface.UserInfo.IsStreamOwner)
                                            _communicationInterface.UserInfo.IsStreamOwner = true;
                                    }

                                    // The first two bytes hold the content description. For a
                                    // 10-byte payload, bytes 0–1 give the type and the remaining 8
                                    // bytes become data.
                                    var contentDescription = (StreamContentDescription) BitConverter.ToUInt16(f.Payload, 0);
                                    var data = new byte[f.Payload.Length - 2];
                                    Buffer.BlockCopy(f.Payload, 2, data, 0, data.Length);
                                    OnStreamReceived(data, contentDescription);
                                    Write(Frame.GetCommand(StackCommand.Heartbeat));
                                }
                                else
                                    throw new AuthException(AuthError.WrongPassword);
                                break;
                            case StackCommand.StreamSubscribe:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.WrongPassword);
                                var streamList = StreamList.FromByteArray(f.Payload, DefaultEncoding);
                                OnStreamReceiverAdded(streamList, _communicationInterface.UserInfo);
                                break;
                            // Calling side: an empty payload becomes an empty string, which ends
                            // the wait in GetPendingTaskXmlAsync.
                            case StackCommand.TaskResponse:
                                _pendingTaskXml = DefaultEncoding.GetString(f.Payload);
                                break;
                            case StackCommand.TaskRequest:
                                if (_communicationInterface.UserInfo == null)
                                    throw new AuthException(AuthError.WrongPassword);
                                // Serving side: sends the task file from the user's root folder,
                                // or an empty TaskResponse when there is none.
                                var file = Path.Combine(DataSource.UserRoot(_communicationInterface.UserInfo), PENDINGTASKFILE);
                                if (System.IO.File.Exists(file))
                                    Write(Frame.Wrap(System.IO.File.ReadAllBytes(file), StackCommand.TaskResponse));
                                else
                                    Write(Frame.Wrap(DefaultEncoding.GetBytes(string.Empty), StackCommand.TaskResponse));
                                break;
                            // Serving side: the public key is created on the first request and
                            // reused for later ones.
                            case StackCommand.RSARequest:
                                Write(Frame.Wrap(DefaultEncoding.GetBytes(KeyEncrypt.PublicKey), StackCommand.RSAResponse));
                                break;
                            // Calling side: this is the value Authorize waits for before sending
                            // the encrypted user.
                            case StackCommand.RSAResponse:
                                _publicKey = DefaultEncoding.GetString(f.Payload);
                                break;
                            case StackCommand.AuthRequest:
                                // we receive and process auth information
                                var authInfo = AuthInfo.FromXml(DefaultEncoding.GetString(f.Payload));
                                // The user was encrypted with this side's public key in Authorize,
                                // so it is decrypted with the matching private key before the
                                // backend checks it.
                                if (authInfo.User != null)
                                {
                                    authInfo.User = UserInfo.DecryptRsa(authInfo.User, KeyEncrypt.PrivateKey);
                                }
                                // ReSharper disable once UseObjectOrCollectionInitializer
                                _authError = DataSource.Authorize(authInfo);
                                if (_authError == AuthError.None)
                                {
                                    // The interface's user becomes the account returned by the
                                    // backend when there is one, otherwise the decrypted user; all
                                    // later permission checks read this.
                                    _communicationInterface.UserInfo = authInfo.AuthorizedUser == null ? authInfo.User : authInfo.AuthorizedUser;
                                    Write(Frame.Wrap(new[] {(byte) _authError}, StackCommand.AuthResponse));
                                }
                                else
                                    throw new AuthException(_authError);
                                break;
                            case StackCommand.AuthResponse:
                                // Calling side: the first payload byte is the AuthError code,
                                // which ends the auth wait in Authorize and the settings and info
                                // waits.
                                _authError = (AuthError) f.Payload[0];
                                break;
                            case StackCommand.Confirmation:
                                // One Confirmation frame both completes Push and satisfies
                                // SetCloudSettings, since each waiter looks at its own field.
                                _isConfirmed = true;
                                ResponseData = true;
                                break;
                            // Any Error frame sets the shared flag, which ends whichever request
                            // is waiting.
                            case StackCommand.Error:
                                _isError = true;
                                break;
                            // Serving side: AuthException from the backend is passed on, so the
                            // peer gets an AuthResponse and is disconnected. Any other failure, or
                            // a null result, becomes an Error frame.
                            case StackCommand.FileStructureRequest:
                                CheckResponseAuth();
                                var req = FileList.FromXml(DefaultEncoding.GetString(f.Payload));
                                FileList result = null;
                                try
                                {
                                    result = await DataSource.GetFileStructure(req, _communicationInterface.UserInfo);
                                }
                                catch (AuthException )
                                {
                                    throw;
                                }
                                catch
                                {
                                    throw new ErrorResponseException();
                                }
                                if (result == null)
                                    throw new ErrorResponseException();
                                Write(Frame.Wrap(DefaultEncoding.GetBytes(result.ToXml()), StackCommand.FileStructureResponse));
                                break;
                            case StackCommand.FileStructureResponse:
                                // Calling side: fills the field polled by FileListRequest.
                                _response = null;
                                _response = FileList.FromXml(DefaultEncoding.GetString(f.Payload));
                                break;
                            // Serving side: an empty list gets no reply. A backend failure sends
                            // an Error frame; success sends RemoveResponse.
                            case StackCommand.RemoveRequest:
                                CheckResponseAuth();
                                var fl = FileList.FromXml(DefaultEncoding.GetString(f.Payload));
                                if (fl.Items.Count > 0)
                                {
                                    try
                                    {
                                        await DataSource.RemoveFile(fl, _communicationInterface.UserInfo);
                                    }
                                    catch 
                                    {
                                        throw new ErrorResponseException();
                                    }
                                    Write(Frame.GetCommand(StackCommand.RemoveResponse));
                                }
                                break;
                            // Calling side: ends the wait in RemoveFile.
                            case StackCommand.RemoveResponse:
                                _removeResponse = true;
                                break;
                            // Serving side: an empty list gets no reply. A failure or null data
                            // sends an Error frame; otherwise the whole file goes back in one
                            // FileResponse frame.
                            case StackCommand.FileReqyest:
                                CheckResponseAuth();
                                var fileRequest = FileList.FromXml(DefaultEncoding.GetString(f.Payload));
                                byte[] fileData = null;
                                if (fileRequest.Items.Count > 0)
                                {
                                    try
                                    {
                                        fileData = await DataSource.GetFile(fileRequest, _communicationInterface.UserInfo);
                                    }
                                    catch (Exception )
                                    {
                                        throw new ErrorResponseException();
                                    }
                                    if (fileData == null)
                                        throw new ErrorResponseException();
                                    var frame = Frame.Wrap(fileData, StackCommand.FileResponse);
                                    Write(frame);
                                }
                                break;
                            // Calling side: keeps the whole payload for RequestFile, then calls
                            // Flush on the frame processor.
                            case StackCommand.FileResponse:
                                _responseFile = f.Payload;
                                _frameProcessor.Flush();
                                break;
                            // Serving side: remembers the target list for the FilePush frame that
                            // follows.
                            case StackCommand.FilePushPrepare:
                                _pushFile = null;
                                _pushFile = FileList.FromXml(DefaultEncoding.GetString(f.Payload));
                                break;
                            // Serving side: the confirmation is written before the data is handed
                            // on, so the sender's Push returns without waiting for PushReceived
                            // handlers.
                            case StackCommand.FilePush:
                                CheckResponseAuth();
                                _pushFileData = f.Payload;
                                Write(Frame.GetCommand(StackCommand.Confirmation));
                                // Pairs the data with the last FilePushPrepare list; if no list
                                // was stored, no event is raised even though the push was
                                // confirmed.
                                PushAsync(_communicationInterface.UserInfo, _pushFile, _pushFileData);
                                break;
                            // These commands are accepted, but only reset the inactivity clock.
                            case StackCommand.BroadcastClientHearbeat:
                                break;
                            case StackCommand.BroadcastServerHearbeat:
                                break;
                            case StackCommand.MethodInvoke:
                                break;
                            case StackCommand.Heartbeat:
                                break;
                            case StackCommand.TransportCommand:
                                break;
                            case StackCommand.NetworkParameterRequest:
                                break;
                            case StackCommand.NetworkParameterResponse:
                                break;
                            case StackCommand.CalculatedDelays:
                                break;
                        }
                    }
                    catch (AuthException ex)
                    {
                        // An auth failure while handling a frame tells the peer its error code. A
                        // short pause gives that frame time to go out before the connection is
                        // closed, when the interface supports it.
                        Write(Frame.Wrap(new[] {(byte) ex.Error}, StackCommand.AuthResponse));
                        await Task.Delay(200);
                        if (_communicationInterface is IDisconnectable d)
                            d.Disconnect();
                    }
                    catch (ErrorResponseException)
                    {
                        // Any other expected failure is reported with a bare Error frame, and the
                        // connection stays open.
                        Write(Frame.GetCommand(StackCommand.Error));
                    }
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Runs after every call, even a failed one, so waiters on ResponseAre are released
                // by any incoming data.
                ResponseAre?.Set();
            }
        }

        /// <summary>
        /// Writes synchronously to the interface on the calling thread.
        /// </summary>
        public void Write(byte[] data)
        {
            _communicationInterface.Write(data);
        }

        /// <summary>
        /// Runs the synchronous write on the thread pool so that callers can await it.
        /// </summary>
        public async Task WriteAsync(byte[] data)
        {
            await Task.Run(() => Write(data));
        }

        /// <summary>
        /// Fire-and-forget write; the caller does not wait for it, and any exception is discarded.
        /// </summary>
        private async void StartWrite(byte[] data)
        {
            try
            {
                await WriteAsync(data);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Removes every occurrence of root from absolute, then trims leading backslashes and
        /// trailing forward slashes. For example, "C:\r\a\b" with root "C:\r" gives "a\b".
        /// </summary>
        private static string MakeRelative(string absolute, string root)
        {
            return absolute.Replace(root, string.Empty).TrimStart('\\').TrimEnd('/');
        }

        #region RTMP

        /// <summary>
        /// Serving-side value sent, without trailing slashes, in ServerInfoResponse.
        /// </summary>
        public string Rtmp { get; set; }

        #endregion

        /// <summary>
        /// True once more than 30 seconds have passed since construction or the last received
        /// frame.
        /// </summary>
        public bool IsInactive => FrameWatch.Elapsed.TotalSeconds > 30;

        /// <summary>
        /// Exposes the wrapped connection, including the UserInfo that the serving side sets after
        /// a login.
        /// </summary>
        public ICommunicationInterface CommunicationInterface => _communicationInterface;

        /// <summary>
        /// Skips the event when either the prepared list or the data is missing; otherwise it
        /// raises PushReceived on a separate task, so a slow handler does not hold up frame
        /// parsing.
        /// </summary>
        protected void PushAsync(UserInfo user, FileList file, byte[] data)
        {
            if (file == null)
                return;
            if (data == null)
                return;
            // StartNew passes the arguments as a state object, which the object overload of
            // OnPushReceived casts back.
            Task.Factory.StartNew(OnPushReceived, new PushEventArgs(user, file, data));
        }

        /// <summary>
        /// Raised off the receiving thread with the pushing user, the target list and the file
        /// bytes.
        /// </summary>
        public event PushEventHandler PushReceived;

        protected virtual void OnPushReceived(PushEventArgs e)
        {
            // are suppose to run on separate thread
            PushReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Adapter for the Task state delegate; it ignores any argument that is not a
        /// PushEventArgs.
        /// </summary>
        protected virtual void OnPushReceived(object e)
        {
            if (e is PushEventArgs args)
                OnPushReceived(args);
        }

        /// <summary>
        /// Closing the connection is best effort; ResponseAre is set either way so that a pending
        /// SetStreamInfo or ClearStreamInfo wait ends.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _communicationInterface.Dispose();
            }
            catch
            {
                // ignored
            }
            finally
            {
                ResponseAre?.Set();
            }
            
        }
    }
}
