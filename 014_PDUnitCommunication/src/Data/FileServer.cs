/*
 * FileServer sits on top of one communication interface and acts as both client and server of a
 * frame-based file, stream and authorization protocol. Outgoing requests are wrapped into frames
 * and written, then the caller polls a private field until DataReceived fills it, the peer sends
 * an Error frame, the link drops or the time span runs out. DataReceived splits incoming bytes
 * into frames and switches on each command: responses set those fields, requests are answered from
 * DataSource, and thrown auth or error exceptions become AuthResponse or Error frames. Most public
 * async calls first run Authorize, which fetches the peer's RSA public key, sends the encrypted
 * user and waits for an AuthResponse. Each field holds one pending answer, and _isError is shared
 * by all waits.
 */
using PDUnit.Communication;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
namespace PDUnit.Communication.Data {
	public class FileServer : IDisposable {
		private readonly ICommunicationInterface _communicationInterface;
		/// <summary>
		/// MaxFrameSize is int.MaxValue because whole files travel as the payload of a single
		/// FilePush or FileResponse frame.
		/// </summary>
		private readonly FrameProcessor _frameProcessor = new FrameProcessor() { MaxFrameSize = int.MaxValue };

		public Encoding DefaultEncoding { get; } = Encoding.UTF8;
		public Guid ServerId { get; } = Guid.NewGuid();
		public FileServer(ICommunicationInterface communicationInterface) {
			_communicationInterface = communicationInterface;
			_communicationInterface.DataReceived += DataReceived;
		}
		public ICommunicationInterface CommunicationInterface => _communicationInterface;
		/// <summary>
		/// Set by an incoming Confirmation frame and read by Push; Push clears it before sending so
		/// an old confirmation cannot end a new wait.
		/// </summary>
		private bool _isConfirmed = false;
		public StreamList _streamInfoResponse;
		private FileList _response = null;
		private byte[] _responseFile = null;
		private bool _removeResponse = false;
		/// <summary>
		/// Set by any incoming Error frame, so an Error frame ends whichever wait is running,
		/// whatever request it answers.
		/// </summary>
		private bool _isError;
		/// <summary>
		/// None means this side is authorized; Authorize sets Undefined while an exchange is in
		/// progress, and AuthResponse frames overwrite it with the peer's byte.
		/// </summary>
		private AuthError _authError = AuthError.None;
		private readonly object _keyLock = new object();
		private EncryptorRSAKeys _keyEncrypt = null;
		/// <summary>
		/// Filled by an RSAResponse frame and never cleared here, so later Authorize calls proceed
		/// with the stored key as soon as the request frame is written.
		/// </summary>
		private string _publicKey = string.Empty;
		private string _pendingTaskXml = null;
		public const string PENDINGTASKFILE = "pendingusertasks.ptl";
		/// <summary>
		/// Receiver-side state: FilePushPrepare stores the target list here and the following
		/// FilePush pairs it with the received bytes.
		/// </summary>
		private FileList _pushFile;
		private byte[] _pushFileData;
		/// <summary>
		/// A false result from Push covers timeout, a dropped link and an Error frame alike, and
		/// all three surface as TimeoutException.
		/// </summary>
		public async Task PushAsync(string path, string remoteDirectory, TimeSpan span) {
			await Authorize(span);
			var confirm = await Task.Run(() => {
				return Push(path, remoteDirectory, span);
			});
			if (!confirm) {
				throw new TimeoutException();
			}
		}
		public async Task PushAsync(string path, FileList list, TimeSpan span) {
			await Authorize(span);
			var confirm = await Task.Run(() => {
				return Push(path, list, span);
			});
			if (!confirm) {
				throw new TimeoutException();
			}
		}

		/// <summary>
		/// Turns every forward slash into a backslash, e.g. "docs/sub/f.txt" becomes
		/// "docs\\sub\\f.txt"; TPL below does the reverse.
		/// </summary>
		private static string TPW(string path) {
			return path.Replace('/','\\');
		}
		private static string TPL(string path) {
			return path.Replace('\\', '/');
		}

		public bool Push(string path, string remoteDirectory, TimeSpan span) {
			// Only the file name of the local path is kept; with remoteDirectory "docs/sub" and
			// path ending in "f.txt", whatever separator Path.Combine inserts, TPW yields
			// "docs\\sub\\f.txt".
			var fileName = TPW(Path.Combine(remoteDirectory, Path.Combine(Path.GetFileName(path))));
			var item = FileList.FromPath(fileName, FileType.File);
			return Push(path, item, span);
		}
		/// <summary>
		/// Sends two frames in order: FilePushPrepare with the target list as XML, then FilePush
		/// with the whole file. The receiver matches the data to the list stored from the earlier
		/// frame, so reversing them leaves the data without a target.
		/// </summary>
		private bool Push(string path, FileList list, TimeSpan span) {
			_pushFile = null;
			_pushFileData = null;
			_isConfirmed = false;
			_isError = false;
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			Write(Frame.Wrap(DefaultEncoding.GetBytes(list.ToXml()), StackCommand.FilePushPrepare));
			Write(Frame.Wrap(System.IO.File.ReadAllBytes(path), StackCommand.FilePush));
			// The stopwatch starts before the writes, so the span includes sending; the loop polls
			// every 10 ms and returns false on disconnect, error or timeout.
			while (stopwatch.Elapsed < span) {
				if (_communicationInterface.Connected == false) {
					return false;
				}
				if (_isConfirmed) {
					return true;
				}
				if (_isError) {
					return false;
				}
				Thread.Sleep(10);
			}
			return false;
		}

		public async Task<FileList> RequestAsync(string path, TimeSpan span) {
			await Authorize(span);
			var fileList = await Task.Run(() => {
				return Request(path, span);
			});
		
			if (fileList == null) {
				// A null result is reported as an auth failure only when _authError holds a value
				// other than None and its default; otherwise it is a timeout.
				if (_authError != default(AuthError) && _authError != AuthError.None) {
					throw new AuthException(_authError);
				}
				throw new TimeoutException();
			}
			return fileList;
		}
		/// <summary>
		/// Asks for the directory at path and waits for a FileStructureResponse; disconnect, Error
		/// frame and timeout all leave _response null, which is returned.
		/// </summary>
		private FileList Request(string path, TimeSpan span) {
			_isError = false;
			_response = null;
			Write(Frame.Wrap(DefaultEncoding.GetBytes(FileList.FromPath(path, FileType.Directory).ToXml()), StackCommand.FileStructureRequest));
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			while (stopwatch.Elapsed < span) {
				if (_communicationInterface.Connected == false || _response != null || _isError) {
					break;
				}
				Thread.Sleep(10);
			}
			return _response;
		}

		public async Task RemoveFileAsync(FileList path, TimeSpan span) {
			await Authorize(span);
			await Task.Run(() => {
				RemoveFile(path, span);
			});
		}
		/// <summary>
		/// Unlike the other helpers, failure is thrown rather than returned: disconnect, Error
		/// frame and timeout all raise TimeoutException.
		/// </summary>
		private void RemoveFile(FileList path, TimeSpan span) {
			_removeResponse = false;
			_isError = false;

			Write(Frame.Wrap(DefaultEncoding.GetBytes(path.ToXml()), StackCommand.RemoveRequest));
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			while (stopwatch.Elapsed < span) {
				if (_communicationInterface.Connected == false) {
					throw new TimeoutException();
				}
				if (_isError) {
					throw new TimeoutException();
				}
				if (_removeResponse) {
					return;
				}
				Thread.Sleep(10);
			}
			throw new TimeoutException();
		}

		public async Task<byte[]> RequestFileAsync(FileList path, TimeSpan span) {
			await Authorize(span);
			var result = await Task.Run(() => {
				return RequestFile(path, span);
			});			
			if (result == null) {
				throw new TimeoutException();
			}
			return result;
		}
		/// <summary>
		/// Returns the raw bytes of a FileResponse frame, or null on disconnect, Error frame or
		/// timeout.
		/// </summary>
		private byte[] RequestFile(FileList path, TimeSpan span) {
			_responseFile = null;
			_isError = false;

			Write(Frame.Wrap(DefaultEncoding.GetBytes(path.ToXml()), StackCommand.FileReqyest));
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			while (stopwatch.Elapsed < span) {
				if (_communicationInterface.Connected == false) {
					return null;
				}
				if (_isError) {
					return null;
				}
				if (_responseFile != null) {
					break;
				}
				Thread.Sleep(10);
			}
			return _responseFile;
		}
		/// <summary>
		/// Passing register makes Authorize send a Register command, or ChangePassword when that
		/// property is set.
		/// </summary>
		public async Task Register(UserInfo register, TimeSpan span) {
			await Authorize(span, register);
		}

		/// <summary>
		/// Payload layout is a 2-byte content description in machine byte order followed by the
		/// data, so 100 data bytes give a 102-byte payload; the receiver strips the same 2 bytes.
		/// No reply is awaited.
		/// </summary>
		public async Task Stream(byte[] data, StreamContentDescription contentDescription) {
			if (_authError != AuthError.None) {
				await Authorize(TimeSpan.FromSeconds(10));
			}
			using (var ms = new MemoryStream()) {
				var cdBytes = BitConverter.GetBytes(((UInt16)(contentDescription)));
				ms.Write(cdBytes, 0, cdBytes.Length);				//header
				ms.Write(data, 0, data.Length);                     //contents
				Write(Frame.Wrap(ms.ToArray(), StackCommand.Stream));
            }				
		}
		/// <summary>
		/// Sends the subscription and returns at once; no answer is waited for.
		/// </summary>
		public async Task StreamRequest(StreamList streamList,TimeSpan timeout) {
			await Authorize(timeout);
			Write(Frame.Wrap(streamList.ToByteArray(DefaultEncoding),StackCommand.StreamSubscribe));
		}
		public event StreamEventHandler StreamReceived;
		protected void OnStreamReceived(byte[] data, StreamContentDescription contentDescription) {
			StreamReceived?.Invoke(this, new StreamEventArgs(data, contentDescription));
		}
		public event StreamReceiverEventHandler StreamReceiverAdded;
		protected virtual void OnStreamReceiverAdded(StreamList streamList, UserInfo streamReceiver) {
			StreamReceiverAdded?.Invoke(this, new StreamReceiverEventArgs(streamList, streamReceiver));
		}
		/// <summary>
		/// Unlike the file requests, a timeout or failure here returns null instead of throwing.
		/// </summary>
		public async Task<StreamList> RequestStreamOwnersAsync(TimeSpan timeout) {
			await Authorize(timeout);
			var streamList = await Task.Run(() => {
				return RequestStreamOwners(timeout);
			});
			return streamList;
		}
		private StreamList RequestStreamOwners(TimeSpan span) {
			_streamInfoResponse = null;
			_isError = false;
			Write(Frame.GetCommand(StackCommand.StreamInfo));
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			while (stopwatch.Elapsed < span) {
				if (_communicationInterface.Connected == false) {
					return null;
				}
				if (_isError) {
					return null;
				}
				if (_streamInfoResponse != null) {
					break;
				}
				Thread.Sleep(10);
			}
			return _streamInfoResponse;
		}
		public bool ChangePassword { get; set; } = false;
		/// <summary>
		/// Without register it returns at once when already authorized, and treats a missing
		/// ClientUser as authorized by setting None. With register it always runs the full key and
		/// request exchange.
		/// </summary>
		public async Task Authorize(TimeSpan span, UserInfo register = null) {
			var authCommand = AuthCommand.None;
			UserInfo user;
			if (register == null) {
				user = ClientUser;
				if(_authError == AuthError.None) {
					return;
				}
				if(user == null) {
					_authError = AuthError.None;
					return;
				}
			}
			else {
				user = register;
				authCommand = AuthCommand.Register;
				if (ChangePassword) {
					 authCommand = AuthCommand.ChangePassword;
				}
			}
			// Undefined replaces any earlier None so that the wait below only succeeds on a fresh
			// AuthResponse.
			_authError = AuthError.Undefined;
			_isError = false;
			Write(Frame.GetCommand(StackCommand.RSARequest));
			if(await WaitFor(span, ()=> !string.IsNullOrEmpty(_publicKey), 10) ==false) {
				throw new AuthException(_authError);
			}
			// The user is encrypted with the peer's public key before it is wrapped in AuthInfo
			// XML; the peer decrypts it with its own private key.
			var data = DefaultEncoding.GetBytes(AuthInfo.FromUser(user.Encrypt(_publicKey), authCommand, AuthError.None).ToXml());
			Write(Frame.Wrap(data, StackCommand.AuthRequest));
			// Keeps waiting only while _authError equals default(AuthError) and no Error frame has
			// come; None ends the wait successfully and any other value throws AuthException.
			if (await WaitFor(span, ()=> {
				if (_authError == AuthError.None) {
					return true;
				}
				if(_authError != default(AuthError)) {
					throw new AuthException(_authError);
				}
				if (_isError) {
					throw new AuthException(_authError);
				}
				return false;
			}, 10)){
				return;
			}
			throw new AuthException(_authError);
		}
		/// <summary>
		/// Polls exitCondition every delay ms with Task.Delay instead of blocking a thread. A
		/// dropped link throws AuthException, timeout returns false, and exceptions from the
		/// condition propagate to the caller.
		/// </summary>
		private async Task<bool> WaitFor(TimeSpan span, Func<bool> exitCondition, int delay=10) {
			var timer = new Stopwatch();
			timer.Start();
			while (timer.Elapsed < span) {
				if (_communicationInterface.Connected == false) {
					throw new AuthException(AuthError.AuthError);
				}
				if (exitCondition()) {
					return true;
				}
				await Task.Delay(delay);
			}
			return false;
		}
		public System.Func<StreamList> StreamOwnerSelector { get; set; }
		public UserInfo ClientUser { get; set; }
		public AuthError AuthError => _authError;
		public IServerDataSource DataSource { get; set; }
		/// <summary>
		/// The 1024-bit key pair is made on first use under a lock, so concurrent first callers
		/// share one pair; its public key answers RSARequest and its private key decrypts
		/// AuthRequest users.
		/// </summary>
		public EncryptorRSAKeys KeyEncrypt {
			get {
				lock (_keyLock) {
					if (_keyEncrypt == null) {
						_keyEncrypt = EncryptorRSA.GenerateKeys(1024);
					}
					return _keyEncrypt;
				}
			}
		}
		/// <summary>
		/// With no DataSource nothing is checked; otherwise a connection without an authorized user
		/// is rejected when AuthNeeded, and DataReceived turns the exception into an AuthResponse
		/// and a disconnect.
		/// </summary>
		private void CheckResponseAuth() {
			if (DataSource == null) {
				return;
			}
			if (DataSource != null && DataSource.AuthNeeded && _communicationInterface.UserInfo == null) {
				throw new AuthException(AuthError.AuthError);
			}
		}

		/// <summary>
		/// Returns null on timeout and throws ErrorResponseException when the peer answers with an
		/// Error frame; the TaskResponse payload is returned as a string, possibly empty.
		/// </summary>
		public async Task<string> GetPendingTaskXmlAsync(TimeSpan span) {
			_isError = false;
			_pendingTaskXml = null;
			await Authorize(span);			
			await WriteAsync(Frame.GetCommand(StackCommand.TaskRequest));
			var timer = new Stopwatch();
			timer.Start();
			while (timer.Elapsed < span) {
				if (_isError) {
					throw new ErrorResponseException();
				}
				if (_pendingTaskXml != null) {
					return _pendingTaskXml;
				}
				await Task.Delay(10);
			}
			return null;
		}

		/// <summary>
		/// Runs as async void, so the interface does not wait for it. Per frame, AuthException
		/// sends the error byte as AuthResponse, waits 200 ms and then disconnects when possible;
		/// ErrorResponseException sends an Error frame. Any other exception reaches the outer
		/// catch, which drops it and any frames left in this chunk.
		/// </summary>
		private async void DataReceived(object sender, CommunicationInterfaceEventArgs e) {
			try {
				var frames = _frameProcessor.Parse(e.Data);
				foreach (var frame in frames) {
					try {
						switch (frame.Command) {
							case StackCommand.StreamInfoResponse:
								_streamInfoResponse = StreamList.FromByteArray(frame.Payload, DefaultEncoding);
								break;
							// Server side of RequestStreamOwners: only an authorized peer is
							// answered, and a missing StreamOwnerSelector is reported as an Error
							// frame.
							case StackCommand.StreamInfo:
								if (_communicationInterface.UserInfo == null) {
									throw new AuthException(AuthError.WrongPassword);
								}
								if(StreamOwnerSelector == null) {
									throw new ErrorResponseException();
								}
								var streamOwnerInfo = StreamOwnerSelector();
								Write(Frame.Wrap(streamOwnerInfo.ToByteArray(DefaultEncoding),StackCommand.StreamInfoResponse));
								break;
							case StackCommand.Stream:
								// Accepted when this side is authorized as a client or the peer
								// has authorized to us; in the latter case the peer is marked as a
								// stream owner.
								if ((ClientUser != null && _authError == AuthError.None) || _communicationInterface.UserInfo!=null) {
									if (_communicationInterface.UserInfo != null) {
										_communicationInterface.UserInfo.IsStreamOwner = true;
									}
									var contentFormat = (StreamContentDescription)BitConverter.ToUInt16(frame.Payload, 0);
									// A payload shorter than 2 bytes makes ToUInt16 throw, which
									// the outer catch swallows.
									var data = new byte[frame.Payload.Length - 2];
									Buffer.BlockCopy(frame.Payload, 2, data, 0, data.Length);
									OnStreamReceived(data, contentFormat);
								}
								else {
									throw new AuthException(AuthError.WrongPassword);
								}
								break;
							case StackCommand.StreamSubscribe:
								if (_communicationInterface.UserInfo == null) {
									throw new AuthException(AuthError.WrongPassword);
								}
								var subscription = StreamList.FromByteArray(frame.Payload, DefaultEncoding);
								OnStreamReceiverAdded(subscription, _communicationInterface.UserInfo);
								break;
							case StackCommand.TaskResponse:
								_pendingTaskXml = DefaultEncoding.GetString(frame.Payload);
								break;
							case StackCommand.TaskRequest:
								if(_communicationInterface.UserInfo == null) {
									throw new AuthException(AuthError.WrongPassword);
								}
								// Reads the pending task file from the user's root; when it does
								// not exist an empty TaskResponse is sent, which the requester
								// returns as an empty string.
								var taskFile = Path.Combine(DataSource.UserRoot(_communicationInterface.UserInfo), PENDINGTASKFILE);
								if (System.IO.File.Exists(taskFile)) {
									Write(Frame.Wrap(System.IO.File.ReadAllBytes(taskFile),StackCommand.TaskResponse));
								}					
								else {
									Write(Frame.Wrap(DefaultEncoding.GetBytes(string.Empty), StackCommand.TaskResponse));
								}
								break;
							case StackCommand.RSARequest:
								Write(Frame.Wrap(DefaultEncoding.GetBytes(KeyEncrypt.PublicKey),StackCommand.RSAResponse));
								break;
							case StackCommand.RSAResponse:
								_publicKey = DefaultEncoding.GetString(frame.Payload);
								break;
							// Server side of Authorize: the user is decrypted with this side's
							// private key and checked by DataSource. On success it is stored on
							// the connection and the None byte is sent back; on failure the thrown
							// AuthException sends the error and disconnects.
							case StackCommand.AuthRequest:
								var rsaUserInfo = AuthInfo.FromXml(DefaultEncoding.GetString(frame.Payload));
								if (rsaUserInfo.User != null) {
									rsaUserInfo.User = UserInfo.DecryptRsa(rsaUserInfo.User, KeyEncrypt.PrivateKey);
								}
								_authError = DataSource.Authorize(rsaUserInfo);
								if (_authError == AuthError.None) {
									_communicationInterface.UserInfo = rsaUserInfo.User;			
									Write(Frame.Wrap(new byte[] { ((byte)_authError) }, StackCommand.AuthResponse));
								}				
								else {

									throw new AuthException(_authError);
								}
								break;
							case StackCommand.AuthResponse:
								// Only the first payload byte is used; Authorize polls this field.
								_authError = (AuthError)(frame.Payload[0]);
								break;
							case StackCommand.Confirmation:
								_isConfirmed = true;
								break;
							case StackCommand.Error:
								_isError = true;
								break;
							// Read failures and null results from DataSource both become Error
							// frames, so the requester stops waiting early.
							case StackCommand.FileStructureRequest:
								CheckResponseAuth();
								var requestedPath = FileList.FromXml(DefaultEncoding.GetString(frame.Payload));
								FileList fileStructure = null;
								try {
									fileStructure = await DataSource.GetFileStructure(requestedPath, _communicationInterface.UserInfo);
								}
								catch (Exception) {
									throw new ErrorResponseException();
								}
								if (fileStructure == null) {
									throw new ErrorResponseException();
								}
								Write(Frame.Wrap(DefaultEncoding.GetBytes(fileStructure.ToXml()), StackCommand.FileStructureResponse));
								break;
							case StackCommand.FileStructureResponse:
								_response = null;
								_response = FileList.FromXml(DefaultEncoding.GetString(frame.Payload));
								break;
							case StackCommand.RemoveRequest:
								CheckResponseAuth();
								var removeRequest = FileList.FromXml(DefaultEncoding.GetString(frame.Payload));
								// An empty list gets no reply at all, so the requester waits until
								// its time span runs out.
								if (removeRequest.Items.Count <=0) {
									break;
								}
								try {
									await DataSource.RemoveFile(removeRequest, _communicationInterface.UserInfo);
								}
								catch (Exception) {
									throw new ErrorResponseException();
								}	
								Write(Frame.GetCommand(StackCommand.RemoveResponse));				
								break;
							case StackCommand.RemoveResponse:
								_removeResponse = true;
								break;
							case StackCommand.FileReqyest:
								CheckResponseAuth();
								var fileReqyest = FileList.FromXml(DefaultEncoding.GetString(frame.Payload));
								// As with removal, an empty list is answered with nothing and the
								// requester times out.
								if(fileReqyest.Items.Count <= 0) {
									break;
								}
								byte[] reqeustedFile = null;
								try {
									reqeustedFile = await DataSource.GetFile(fileReqyest, _communicationInterface.UserInfo);
								}								
								catch (Exception) {
									throw new ErrorResponseException();
								}
								if (reqeustedFile == null) {
									throw new ErrorResponseException();
								}
								var fileResponse = Frame.Wrap(reqeustedFile, StackCommand.FileResponse);
								Write(fileResponse);
								break;
							case StackCommand.FileResponse:
								_responseFile = frame.Payload;
								_frameProcessor.Flush();
								break;
							case StackCommand.FilePushPrepare:
								CheckResponseAuth();
								_pushFile = null;
								_pushFile = FileList.FromXml(DefaultEncoding.GetString(frame.Payload));
								break;
							// Confirmation is sent before the data is handed on, so the pushing
							// side succeeds even if no prepare list was stored and no event is
							// raised.
							case StackCommand.FilePush:
								CheckResponseAuth();
								_pushFileData = frame.Payload;			
								Write(Frame.GetCommand(StackCommand.Confirmation));
								PushAsync(_communicationInterface.UserInfo, _pushFile, _pushFileData);
								break;
							default:
								break;
						}
					}
					catch (AuthException ex) {
						Write(Frame.Wrap(new byte[] { (byte)ex.Error }, StackCommand.AuthResponse));
						await Task.Delay(200);
						var dis = _communicationInterface as IDisconnectable;
						if (dis != null) {
							dis.Disconnect();
						}	
					}
					catch (ErrorResponseException) {
						Write(Frame.GetCommand(StackCommand.Error));
					}
				}
			}
			catch { }
		}
		public void Write(byte[] data) {
			_communicationInterface.Write(data);
		}
		public async Task WriteAsync(byte[] data) {
			await Task.Run(() => {
				Write(data);
			});
		}
		#region File root-path control
		private static string MakeRelative(string absolute, string root) {
			return absolute.Replace(root, string.Empty).TrimStart('\\').TrimEnd('/');
			
		}
		#endregion

		/// <summary>
		/// Does nothing when list or data is missing; otherwise PushReceived is raised on a new
		/// task, so DataReceived does not wait for subscribers.
		/// </summary>
		protected void PushAsync(UserInfo user, FileList file, byte[] data) {
			if(file == null || data == null) {
				return;
			}
			var task = Task.Factory.StartNew(OnPushReceived, new PushEventArgs(user, file, data));
		}
		public event PushEventHandler PushReceived;
		protected virtual void OnPushReceived(PushEventArgs e) {
			PushReceived?.Invoke(this, e);
		}
		/// <summary>
		/// Entry point for Task.Factory.StartNew, which passes the state as object; anything other
		/// than PushEventArgs is ignored.
		/// </summary>
		protected virtual void OnPushReceived(object e) {
			if (e is PushEventArgs) {
				OnPushReceived(e as PushEventArgs);
			}	
		}
		/// <summary>
		/// Disposing the server also disposes the wrapped communication interface.
		/// </summary>
		public void Dispose() {
			_communicationInterface.Dispose();
		}
	}
}
