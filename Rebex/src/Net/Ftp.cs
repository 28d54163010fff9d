/*
 * Implements an FTP client that holds one control connection and, for each transfer, one data
 * connection, and offers blocking calls alongside Begin/End pairs. Each public operation first
 * takes a non-blocking, one-at-a-time lock (Lock/Unlock over the shared FtpSync flags), then sends
 * a command through WriteCommand and reads the reply through ReadResponse, which also pumps any
 * active data connection while it waits. SetState advances the connection state and rejects
 * illegal transitions, and Reset tears down both sockets and returns the instance to Disconnected.
 * BeginAsync takes the lock, records a worker thread and starts it, and the matching End call
 * collects the result and releases the lock. Abort sets a flag that the worker checks, and arms a
 * timer that aborts the thread outright if it has not finished.
 */
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System;
using System.Reflection;
using Rebex;
namespace Rebex.Net
{
	/// <summary>   
	/// The Ftp class implements an FTP-client.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public class Ftp
			: IDisposable
	{
		/// <summary>
		/// Remote paths and names containing any of these characters are rejected before they are
		/// spliced into a command line. WriteCommand terminates each command with CR LF, so a CR or
		/// LF inside a path would end the command early and send the remainder as a separate line.
		/// </summary>
		static internal readonly char[] InvalidPathChars = new char[]{
				'\0',
				'\b',
				'\r', '\n',
				(char) 0x10, (char) 0x11, (char) 0x12, (char) 0x14, (char) 0x15, (char) 0x16, (char) 0x17, (char) 0x18, (char) 0x19 };

		/// <summary>
		/// Converts command text to bytes in WriteCommand and decodes listings in GetNameList and
		/// GetRawList. Defaults to UTF-8, and the setter refuses null.
		/// </summary>
		private Encoding _encoding;
		/// <summary>
		/// Selects PASV (true) or PORT (false) in Transfer. An HttpConnect proxy forces the passive
		/// branch whatever this flag says.
		/// </summary>
		private bool _passive;
		/// <summary>
		/// Records the type the server last accepted. SetTransferType updates it only after a
		/// completion reply, and nothing resends it automatically after a reconnect.
		/// </summary>
		private FtpTransferType _transferType;
		/// <summary>
		/// Command and transfer timeout in milliseconds, measured from _timerStart by CheckTimeout.
		/// A value of -1 (which the Timeout setter stores for any value below 1) switches the check
		/// off for synchronous calls.
		/// </summary>
		private int _timeout;
		/// <summary>
		/// Limit in milliseconds for the abort phase. It is used both by CheckTimeout while
		/// _sync._aborting is set and by Abort for its watchdog timer, which gets double this value
		/// during a transfer.
		/// </summary>
		private int _abortTimeout;
		/// <summary>
		/// Current protocol state. Apart from the direct write in Dispose, it is changed only
		/// through SetState, which enforces the allowed transitions.
		/// </summary>
		private FtpState _state;
		/// <summary>
		/// Direction of the running transfer, or None. It is written under the _sync lock because
		/// Abort reads it from another thread to choose the watchdog delay.
		/// </summary>
		private FtpTransferState _transferState;
		/// <summary>
		/// Serves both as the monitor for every lock(_sync) block and as the holder of the flags
		/// shared between the caller thread and the async worker.
		/// </summary>
		private FtpSync _sync;

		/// <summary>
		/// Null whenever no connection exists. Unlock uses that null to force the state back to
		/// Disconnected.
		/// </summary>
		private FtpControl _control;
		/// <summary>
		/// Non-null only while Transfer runs, so that every ReadResponse loop also moves data on
		/// the data connection.
		/// </summary>
		private FtpData _data;	// for transfers

		/// <summary>
		/// The worker thread of the current Begin call. Lock compares it with the current thread to
		/// allow that worker one nested Lock, and Abort and Dispose target it.
		/// </summary>
		private Thread _asyncThread;
		/// <summary>
		/// Records which operation the worker is running. It is reset to FtpMethod.Disconnect
		/// whenever no async operation is current.
		/// </summary>
		private FtpMethod _asyncMethod;
		/// <summary>
		/// Holds the one-shot watchdog created by Abort. Unlock drops the reference when the
		/// operation ends.
		/// </summary>
		private System.Threading.Timer _timer;
		/// <summary>
		/// Environment.TickCount at the last sign of progress (a command sent, a reply awaited,
		/// data moved). CheckTimeout measures elapsed time from here.
		/// </summary>
		private long _timerStart;

		/// <summary>
		/// The proxy configuration the user set. Connect consults it only to decide whether to
		/// bypass it and which proxy type applies.
		/// </summary>
		private FtpProxy _proxy;
		/// <summary>
		/// The proxy actually in use for the live connection. After a successful Connect it is
		/// always a fresh or cloned object, never _proxy itself, so later changes to Proxy do not
		/// touch the open session.
		/// </summary>
		private FtpProxy _activeProxy;
		/// <summary>
		/// Suffix appended to the USER argument (and _appendPassword to PASS) for the FtpUser proxy
		/// style. Connect resets both to empty strings, and a completed Login clears them again.
		/// </summary>
		private string _appendUser;
		private string _appendPassword;
		
		// for restarting transfers
		private long _lastOffset;


		/// <summary>
		/// Groups the cross-thread flags in one object that also acts as their monitor. Every read
		/// or write of these fields in the shown code happens inside lock(_sync), apart from the
		/// constructor.
		/// </summary>
		class FtpSync
		{
			/// <summary>
			/// True while any operation owns the instance. Lock sets it, Unlock clears it, and
			/// Dispose sets it permanently so that nothing can start after disposal.
			/// </summary>
			public bool _locked;
			/// <summary>
			/// True while the current operation was started by BeginAsync. It switches CheckTimeout
			/// from the regular timeout to the abort-only check.
			/// </summary>
			public bool _async;
			/// <summary>
			/// Permission for the registered worker thread to call Lock once more while the Begin
			/// call still holds the lock. Lock consumes the permission, and Unlock reads it to tell
			/// a nested release from the final one.
			/// </summary>
			public bool _asyncCanLock;
			/// <summary>
			/// Abort request for the worker. ReadResponse consumes it (resets it to false) at the
			/// moment it throws FtpAbortException.
			/// </summary>
			public bool _abort;
			/// <summary>
			/// Set by Abort and cleared by Reset or by the nested Unlock. It blocks a second Abort
			/// and makes CheckTimeout apply _abortTimeout.
			/// </summary>
			public bool _aborting;

			/// <summary>
			/// All flags start false, meaning no operation is pending and no abort is in progress.
			/// </summary>
			public FtpSync()
			{
				this._locked = false;
				this._async = false;
				this._asyncCanLock = false;
				this._abort = false;
				this._aborting = false;
			}
		}

		/// <summary>
		/// Value returned by Transfer: the byte count taken from the data object and the reply kept
		/// for the caller. That reply is the final one, or the preliminary one for STOU.
		/// </summary>
		struct TransferInfo
		{
			public long Length;
			public FtpResponse Response;
		}

		/// <summary>   
		/// The Ftp class implements an FTP-client.
		/// </summary>
		/// <overloads>   
		/// The Ftp class represents an FTP-client.
		/// </overloads>
		public Ftp()
		{
			// No sockets exist until Connect creates the control connection. Transfer creates the
			// data connection.
			this._control = null;
			this._data = null;

			// defaults
			this._encoding = System.Text.Encoding.UTF8;
			// Passive mode is the default, so the client opens the data connection itself after
			// PASV.
			this._passive = true;
			// Only a local record: no TYPE command is sent here. The server keeps its own default
			// until SetTransferType is called.
			this._transferType = FtpTransferType.Ascii;
			// timeout for poll and command responses, in milliseconds
			this._timeout = 60000;
			// This 3000 ms default is also the floor that Abort doubles while a transfer is under
			// way (6000 ms).
			this._abortTimeout = 3000;

			// Disconnected is the only state from which SetState allows Connecting.
			this._state = FtpState.Disconnected;
			this._transferState = FtpTransferState.None;

			// Created once and never replaced, because its identity is the monitor used by every
			// lock(_sync) block.
			this._sync = new FtpSync();
			this._asyncThread = null;
			// FtpMethod.Disconnect is the value these fields carry whenever no async operation is
			// current.
			this._asyncMethod = FtpMethod.Disconnect;

			this._timer = null;

			// An empty FtpProxy is the configured default. Connect asks it whether the target is
			// bypassed.
			this._proxy = new FtpProxy();
			this._activeProxy = null;
			this._appendUser = null;
			this._appendPassword = null;

			// Zero means no REST has been sent yet, so Restart skips the command for transfers
			// that start at offset 0.
			this._lastOffset = 0;
		}


		/// <summary>   
		/// Aborts the current data operation.
		/// </summary>
		/// <remarks>   
		/// <para>When thrown in the context of asynchronous call, the 'Abort' must not immediately fail, 
		/// but rather take effect as soon as the next packet is processed - sent/received.</para>  
		/// <para>Both synchronous and asynchronous disconnect call the Abort method on failure.</para>
		/// </remarks>
		public void Abort() {
			// Stops only an async operation: with no worker thread registered it returns at once,
			// and a repeated call during an abort returns too. It raises _abort, which
			// ReadResponse turns into FtpAbortException at its next poll, and arms a one-shot
			// timer. If the worker has not finished after the chosen delay, the timer calls
			// AbortCallback, which kills the thread. For example, with the default AbortTimeout of
			// 3000 the delay is 3000 ms with no transfer and 6000 ms during an upload or download.
			int abortTimeout;
			Thread thread = null;

			// The flags, the thread reference and the transfer state are read and written together
			// under the lock, so the worker cannot finish and clear _asyncThread halfway through.
			lock(_sync)
			{
				// no recursive aborting please
				if (_sync._aborting) return;

				// no async request can just leave
				if (_asyncThread == null) return;

				// tell everyone we are aborting
				_sync._aborting = true;

				// tell async thread to abort himself
				_sync._abort = true;
				// The thread is copied while still locked. Unlock or Reset may null _asyncThread
				// afterwards, but the timer still holds the thread it must check.
				thread = _asyncThread;
				// A transfer has a data connection and its replies to drain, so it gets twice the
				// abort time before the forced kill.
				if (_transferState == FtpTransferState.None) {
					abortTimeout = _abortTimeout;
				} else {
					abortTimeout = _abortTimeout * 2;
				}
			}

			// if the operation is not closed in specified time, kill it
			_timer = new System.Threading.Timer(new TimerCallback(AbortCallback), thread, abortTimeout, -1);
		}

		/// <summary>
		/// Called by time after timeout if graceful abort fails.
		/// </summary>
		/// <param name="state"></param>
		void AbortCallback(object state)
		{
			// Runs once on a timer thread (the period passed is -1). The state object is the
			// worker thread captured by Abort.
			Thread thread = (Thread)state;

			// Only the exact Stopped or Aborted values skip the kill. Any other ThreadState value,
			// including combinations of flags, ends in Thread.Abort, and EndAsync later reports
			// the resulting ThreadAbortException as FtpAbortException.
			switch (thread.ThreadState)
			{
				case ThreadState.Stopped :
				case ThreadState.Aborted :
					break;

				default:
					thread.Abort();
					break;
			}
		}

		/// <summary>   
		/// Appends the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <returns>Number of bytes appended.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long AppendFile(Stream sourceStream, string remotePath)
		{
			// APPE goes through the same upload path as STOR, with remote offset 0 and length -1.
			// A length of -1 makes UploadFile choose the uploader that sends the stream until its
			// end.
			return UploadFile("APPE", remotePath, sourceStream, 0, -1).Length;
		}


		/// <summary>   
		/// Appends the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="localPath">The path of the file to upload.</param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <returns>Number of bytes appended.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long AppendFile(string localPath, string remotePath)
		{
			// The localPath overload opens the file and reads it from byte 0 (localOffset 0),
			// again with length -1 for the whole file.
			return UploadFile("APPE", remotePath, localPath, 0, 0, -1).Length;
		}


		/// <summary>   
		/// Appends the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="length">The number of bytes to upload.</param>
		/// <returns>Number of bytes appended.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long AppendFile(Stream sourceStream, string remotePath, long length)
		{
			// A non-negative length selects the bounded uploader, so at most that many bytes are
			// appended.
			return UploadFile("APPE", remotePath, sourceStream, 0, length).Length;
		}


		/// <summary>   
		/// Appends the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="localPath">The path of the file to upload.</param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="localOffset">The byte offset at which to start reading from the source.</param>
		/// <param name="length">The number of bytes to upload.</param>
		/// <returns>Number of bytes appended.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long AppendFile(string localPath, string remotePath, long localOffset, long length)
		{
			// The file is read from localOffset. For example, localOffset 1000 and length 500
			// append bytes 1000 to 1499 of the local file.
			return UploadFile("APPE", remotePath, localPath, 0, localOffset, length).Length;
		}


		/// <summary>   
		/// Starts the upload of the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginAppendFile(Stream sourceStream, string remotePath, AsyncCallback callback, object state)
		{
			// Arguments are checked on the caller's thread before any lock is taken, so a bad path
			// throws here and never reaches the worker or the End call.
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			// All four BeginAppendFile overloads use FtpMethod.AppendFile. Only the number, order
			// and types of entries in parameters differ between them.
			object[] parameters = new object[2] { sourceStream, remotePath};
			return BeginAsync(callback, state, FtpMethod.AppendFile, parameters);
		}


		/// <summary>   
		/// Starts the upload of the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="localPath">The path of the file to upload.</param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginAppendFile(string localPath, string remotePath, AsyncCallback callback, object state)
		{
			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			// Local paths are checked against the framework's own invalid-path set, and remote
			// paths against InvalidPathChars.
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[2] { localPath, remotePath};
			return BeginAsync(callback, state, FtpMethod.AppendFile, parameters);
		}


		/// <summary>   
		/// Starts the upload of the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="length">The number of bytes to upload.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginAppendFile(Stream sourceStream, string remotePath, long length, AsyncCallback callback, object state)
		{
			if (sourceStream == null) throw new ArgumentNullException("sourceStream", Messages.GetString("ArgumentNullStream"));

			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			// A length of -1 means the whole stream. Any value from 0 up is a byte count, and
			// anything below -1 is rejected.
			if (length < -1) throw new ArgumentOutOfRangeException("length");

			object[] parameters = new object[3] { sourceStream, remotePath, length};
			return BeginAsync(callback, state, FtpMethod.AppendFile, parameters);
		}


		/// <summary>   
		/// Starts the upload of the contents of the file to the specified document stored on the server.
		/// </summary>
		/// <param name="localPath">The path of the file to upload.</param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="localOffset">The byte offset at which to start reading from the source.</param>
		/// <param name="length">The number of bytes to upload.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginAppendFile(string localPath, string remotePath, long localOffset, long length, AsyncCallback callback, object state)
		{
			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			// A negative offset could not be used with Seek, so it is refused here instead of
			// failing later on the worker thread.
			if (localOffset < 0) throw new ArgumentOutOfRangeException("localOffset");
			if (length < -1) throw new ArgumentOutOfRangeException("length");

			object[] parameters = new object[4] { localPath, remotePath, localOffset, length};
			return BeginAsync(callback, state, FtpMethod.AppendFile, parameters);
		}


		/// <summary>
		/// Lock comes first, so a second concurrent Begin call fails with an FtpException of status
		/// Pending before any thread is created. If the RebexAsyncResult constructor throws, result
		/// stays null, the finally block releases the lock so the instance is not left locked, and
		/// the exception reaches the caller.
		/// </summary>
		private IAsyncResult BeginAsync(AsyncCallback callback, object state, FtpMethod method, params object[] parameters) {
			Lock();
			RebexAsyncResult result = null;
			try
			{
				// create the result before spawning a working thread to assure consistence & correctness
				result = new RebexAsyncResult(this, method.ToString(), callback, state, parameters);
			}
			finally
			{
				if (result == null) 
				{
					Unlock();
				}
			}
			// These flags are set before the thread starts, so the worker's first Lock already
			// sees itself as the registered async thread with a nesting permission. A stale _abort
			// left over from an earlier abort is cleared so that it cannot kill this operation.
			lock (_sync)
			{
				_sync._async = true;
				_sync._asyncCanLock = true;
				_sync._abort = false;
				// The worker thread is recorded before Start. Abort and Dispose can therefore
				// reach it even if it begins running immediately.
				_asyncThread = result.Thread;
				_asyncMethod = method;
			}
			// The thread starts only after all bookkeeping is in place. The returned result is how
			// EndAsync later retrieves the outcome and releases the lock.
			result.Thread.Start();
			return result;
		}
		
		/// <summary>   
		/// Starts the request to change the client's current working directory to the specified path.
		/// </summary>
		/// <param name="remotePath">A path to the requested directory.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginChangeDirectory(string remotePath, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[1] { remotePath};
			return BeginAsync(callback, state, FtpMethod.ChangeDirectory, parameters);
		}
		

		/// <summary>   
		/// Starts an FTP connection to a specified host. The connection is established using the default FTP control port (21).
		/// </summary>
		/// <param name="serverName">The DNS name of the server. </param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginConnect(string serverName, AsyncCallback callback, object state)
		{
			if (serverName == null) throw new ArgumentNullException("serverName", Messages.GetString("ArgumentNullHostname"));

			// Port 21 is passed boxed as an int, the same shape as the explicit-port overload.
			object[] parameters = new object[2] { serverName, 21 };
			return BeginAsync(callback, state, FtpMethod.Connect, parameters);
		}


		/// <summary>   
		/// Starts an FTP connection to a specified port on a specified host.
		/// </summary>
		/// <param name="serverName">The DNS name of the server.</param>
		/// <param name="serverPort">The number of the port on the server to establish a connection.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			if (serverName == null) throw new ArgumentNullException("serverName", Messages.GetString("ArgumentNullHostname"));
			// Only ports 1 to 65535 are accepted. For example, 0 or 70000 throws
			// ArgumentOutOfRangeException.
			if (serverPort < 1 || serverPort > 65535) throw new ArgumentOutOfRangeException("serverPort");

			object[] parameters = new object[2] { serverName, serverPort };
			return BeginAsync(callback, state, FtpMethod.Connect, parameters);
		}


		/// <summary>   
		/// Starts the creation of a new directory on the FTP server.
		/// </summary>
		/// <param name="remotePath">A path or name of the new directory on the FTP server.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginCreateDirectory(string remotePath, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[1] { remotePath};
			return BeginAsync(callback, state, FtpMethod.CreateDirectory, parameters);
		}


		/// <summary>   
		/// Starts the deletion of the specified document stored on the server.
		/// </summary>
		/// <param name="remotePath">The path for the FTP file to be deleted.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginDeleteFile(string remotePath, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[1] { remotePath};
			return BeginAsync(callback, state, FtpMethod.DeleteFile, parameters);
		}


		/// <summary>   
		/// Starts the closing the data and control sockets used in the FTP session with remote host.
		/// </summary>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginDisconnect(AsyncCallback callback, object state)
		{
			// No parameters are passed. Disconnect's own checks run on the worker thread once it
			// starts.
			return BeginAsync(callback, state, FtpMethod.Disconnect);
		}


		/// <summary>   
		/// Starts the retrieval of the current location in the file system on the server.
		/// </summary>
		/// <overloads>   
		/// This member overloads the BeginGetCurrentDirectory method.
		/// </overloads>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetCurrentDirectory(AsyncCallback callback, object state)
		{
			return BeginAsync(callback, state, FtpMethod.GetCurrentDirectory);
		}


		/// <summary>   
		/// Starts the copying of the contents of the file on the host file system to a specified stream.
		/// </summary>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="outputStream">The stream used to store all the data read from the file being transferred to the FTP server. </param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetFile(string remotePath, Stream outputStream, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (outputStream == null) throw new ArgumentNullException("outputStream", Messages.GetString("ArgumentNullStream"));

			object[] parameters = new object[2] { remotePath, outputStream };
			return BeginAsync(callback, state, FtpMethod.GetFile, parameters);
		}


		/// <summary>   
		/// Starts the copying of the contents of the file on the host file system to a specified file.
		/// </summary>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="localPath">The path of the file in the local file system.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetFile(string remotePath, string localPath, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			// Both offsets are passed as zero, so this call has the same four-entry shape as the
			// overload that takes explicit offsets.
			object[] parameters = new object[4] { remotePath, localPath, 0, 0};
			return BeginAsync(callback, state, FtpMethod.GetFile, parameters);
		}


		/// <summary>   
		/// Starts the copying of the contents of the file on the host file system to a specified stream.
		/// </summary>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="outputStream">The stream used to store all the data read from the file being transferred to the FTP server. </param>
		/// <param name="remoteOffset">The byte offset at which to start reading from the remote file and outputStream.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetFile(string remotePath, Stream outputStream, long remoteOffset, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (outputStream == null) throw new ArgumentNullException("outputStream", Messages.GetString("ArgumentNullStream"));
			// remoteOffset becomes a REST argument, so it must not be negative. Zero means the
			// file is read from the start.
			if (remoteOffset < 0) throw new ArgumentOutOfRangeException("remoteOffset");

			object[] parameters = new object[3] { remotePath, outputStream, remoteOffset };
			return BeginAsync(callback, state, FtpMethod.GetFile, parameters);
		}


		/// <summary>   
		/// Starts the copying of the contents of the file on the host file system to a specified file.
		/// </summary>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="localPath">The path of the file in the local file system.</param>
		/// <param name="remoteOffset">The byte offset at which to start reading from the remote file.</param>
		/// <param name="localOffset">The byte offset at which to start writing to the local file.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetFile(string remotePath, string localPath, long remoteOffset, long localOffset, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			if (remoteOffset < 0) throw new ArgumentOutOfRangeException("remoteOffset");
			if (localOffset < 0) throw new ArgumentOutOfRangeException("localOffset");

			object[] parameters = new object[4] { remotePath, localPath, remoteOffset, localOffset};
			return BeginAsync(callback, state, FtpMethod.GetFile, parameters);
		}


		/// <summary>   
		/// Starts the request to retrieve the last-modified time of the specified document stored 
		/// on the FTP server in the coordinated universal time (UTC) format.
		/// </summary>
		/// <param name="remotePath">A path of the file on the FTP server.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetFileDateTime(string remotePath, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[1] { remotePath};
			return BeginAsync(callback, state, FtpMethod.GetFileDateTime, parameters);
		}


		/// <summary>   
		/// Starts the request to retrieve the length of the specified document stored on the FTP server.
		/// </summary>
		/// <param name="remotePath">A path of the file on the FTP server.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetFileLength(string remotePath, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[1] { remotePath};
			return BeginAsync(callback, state, FtpMethod.GetFileLength, parameters);
		}


		/// <summary>   
		/// Starts a request to obtain a collection of descriptions of the files in the current working directory on the FTP server.
		/// </summary>
		/// <overloads>   
		/// This member overloads the BeginGetList method.
		/// </overloads>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.EndGetList(IAsyncResult)">Ends an asynchronous GetList call.</seealso>
		public IAsyncResult BeginGetList(AsyncCallback callback, object state)
		{
			return BeginAsync(callback, state, FtpMethod.GetList);
		}


		/// <summary>   
		/// Starts a request to obtain detailed descriptions of the files in the current working directory on the FTP server.
		/// </summary>
		/// <param name="arguments">A series of flags or parameters to pass to the server.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.EndGetList(IAsyncResult)">Ends an asynchronous GetList call.</seealso>
		public IAsyncResult BeginGetList(string arguments, AsyncCallback callback, object state)
		{
			// arguments may be null and is not validated. The listing command is then sent with no
			// argument.
			object[] parameters = new object[1] { arguments};
			return BeginAsync(callback, state, FtpMethod.GetList, parameters);
		}


		/// <summary>   
		/// Starts a request to obtain short file names of files in a directory on the FTP server.
		/// </summary>
		/// <overloads>   
		/// This member overloads the BeginGetNameList method.
		/// </overloads>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.EndGetNameList(IAsyncResult)">Ends an asynchronous GetNameList call.</seealso>
		public IAsyncResult BeginGetNameList(AsyncCallback callback, object state)
		{
			return BeginAsync(callback, state, FtpMethod.GetNameList);
		}


		/// <summary>   
		/// Starts a request to obtain short file names of files in a directory on the FTP server.
		/// </summary>
		/// <param name="arguments">A series of names or parameters to pass to the server.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.EndGetNameList(IAsyncResult)">Ends an asynchronous GetNameList call.</seealso>
		public IAsyncResult BeginGetNameList(string arguments, AsyncCallback callback, object state)
		{
			object[] parameters = new object[1] { arguments};
			return BeginAsync(callback, state, FtpMethod.GetNameList, parameters);
		}


		/// <summary>   
		/// Starts a request to obtain a collection of descriptions of the files in the current working directory on the FTP server.
		/// </summary>
		/// <overloads>   
		/// This member overloads the BeginGetRawList method.
		/// </overloads>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.EndGetRawList(IAsyncResult)">Ends an asynchronous GetRawList call.</seealso>
		public IAsyncResult BeginGetRawList(AsyncCallback callback, object state)
		{
			return BeginAsync(callback, state, FtpMethod.GetRawList);
		}


		/// <summary>   
		/// Starts a request to obtain detailed descriptions of the files in the current working directory on the FTP server.
		/// </summary>
		/// <param name="arguments">A series of flags or parameters to pass to the server.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.EndGetRawList(IAsyncResult)">Ends an asynchronous GetRawList call.</seealso>
		public IAsyncResult BeginGetRawList(string arguments, AsyncCallback callback, object state)
		{
			object[] parameters = new object[1] { arguments};
			return BeginAsync(callback, state, FtpMethod.GetRawList, parameters);
		}


		/// <summary>   
		/// Starts the request to identify the operating system of the server.
		/// </summary>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginGetSystemName(AsyncCallback callback, object state)
		{
			return BeginAsync(callback, state, FtpMethod.GetSystemName);
		}


		/// <summary>   
		/// Starts the request to keep the control connection active to prevent the FTP server from closing the connection.
		/// </summary>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginKeepAlive(AsyncCallback callback, object state)
		{
			return BeginAsync(callback, state, FtpMethod.KeepAlive);
		}



		/// <summary>   
		/// Starts the login to remote FTP server with the specified user credentials.
		/// </summary>
		/// <param name="userName">A user's name on the FTP server.</param>
		/// <param name="password">A user's password.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginLogin(string userName, string password, AsyncCallback callback, object state)
		{
			// A null userName is allowed here. Login substitutes the anonymous account on the
			// worker thread.
			object[] parameters = new object[2] { userName, password};
			return BeginAsync(callback, state, FtpMethod.Login, parameters);
		}


		/// <summary>   
		/// Starts the logoff of user from remote FTP server and reinitializes the connection.
		/// </summary>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		[Obsolete("The Logoff method is obsolete and does not do anything. There is no need to use it. Its original functionality was moved to Reinitialize method.", false)]
		public IAsyncResult BeginLogoff(AsyncCallback callback, object state)
		{
			// Still queues a worker, although the synchronous Logoff does nothing.
			return BeginAsync(callback, state, FtpMethod.Logoff);
		}


		/// <summary>   
		/// Starts storing a file on the FTP server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginPutFile(Stream sourceStream, string remotePath, AsyncCallback callback, object state)
		{
			if (sourceStream == null) throw new ArgumentNullException("sourceStream", Messages.GetString("ArgumentNullStream"));

			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[2] { sourceStream, remotePath};
			return BeginAsync(callback, state, FtpMethod.PutFile, parameters);
		}



		/// <summary>   
		/// Starts storing a file on the FTP server.
		/// </summary>
		/// <param name="localPath">The path of a file to transfer.</param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginPutFile(string localPath, string remotePath, AsyncCallback callback, object state)
		{
			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[2] { localPath, remotePath};
			return BeginAsync(callback, state, FtpMethod.PutFile, parameters);
		}


		/// <summary>   
		/// Starts storing a file on the FTP server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="remoteOffset">The byte offset at which to start writing to the remote file.</param>
		/// <param name="length">The number of bytes to transfer.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginPutFile(Stream sourceStream, string remotePath, long remoteOffset, long length, AsyncCallback callback, object state)
		{
			if (sourceStream == null) throw new ArgumentNullException("sourceStream", Messages.GetString("ArgumentNullStream"));

			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (remoteOffset < 0) throw new ArgumentOutOfRangeException("remoteOffset");
			// remoteOffset is sent as REST before STOR, and length follows the same -1 convention
			// as the append overloads.
			if (length < -1) throw new ArgumentOutOfRangeException("length");

			object[] parameters = new object[4] { sourceStream, remotePath, remoteOffset, length};
			return BeginAsync(callback, state, FtpMethod.PutFile, parameters);
		}


		/// <summary>   
		/// Starts storing a file on the FTP server.
		/// </summary>
		/// <param name="localPath">The path of a file to transfer.</param>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <param name="localOffset">The byte offset at which to start reading from the source.</param>
		/// <param name="remoteOffset">The byte offset at which to start writing to the remote file.</param>
		/// <param name="length">The number of bytes to transfer.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginPutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length, AsyncCallback callback, object state)
		{
			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (localOffset < 0) throw new ArgumentOutOfRangeException("localOffset");
			if (remoteOffset < 0) throw new ArgumentOutOfRangeException("remoteOffset");
			if (length < -1) throw new ArgumentOutOfRangeException("length");

			object[] parameters = new object[5] { localPath, remotePath, localOffset, remoteOffset, length};
			return BeginAsync(callback, state, FtpMethod.PutFile, parameters);
		}


		/// <summary>   
		/// Starts storing a file on the FTP server so as not to overwrite an existing file in the current working directory.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginPutUniqueFile(Stream sourceStream, AsyncCallback callback, object state)
		{
			if (sourceStream == null) throw new ArgumentNullException("sourceStream", Messages.GetString("ArgumentNullStream"));

			// No remote path is passed, because STOU lets the server choose the name.
			object[] parameters = new object[1] { sourceStream};
			return BeginAsync(callback, state, FtpMethod.PutUniqueFile, parameters);
		}


		/// <summary>   
		/// Starts storing a file on the FTP server so as not to overwrite an existing file in the current working directory.
		/// </summary>
		/// <param name="localPath">The path of a file to transfer.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public IAsyncResult BeginPutUniqueFile(string localPath, AsyncCallback callback, object state)
		{
			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			object[] parameters = new object[1] { localPath};
			return BeginAsync(callback, state, FtpMethod.PutUniqueFile, parameters);
		}


		/// <summary>   
		/// Starts the reading of a response — also referred to as a reply — sent from an FTP 
		/// server to client over FTP server's control connection.
		/// </summary>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginReadResponse(AsyncCallback callback, object state)
		{
			// ReadResponse on the worker requires the state to be Reading, so it only succeeds
			// after a command such as the one SendCommand leaves awaiting its reply.
			return BeginAsync(callback, state, FtpMethod.ReadResponse);
		}


		/// <summary>   
		/// Starts the request to reinitialize the connection including the user identification 
		/// and password procedure, sothat either a new user may be specified or r 
		/// further authentication information may be supplied.
		/// </summary>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginReinitialize(AsyncCallback callback, object state)
		{
			return BeginAsync(callback, state, FtpMethod.Reinitialize);
		}


		/// <summary>   
		/// Starts the deletes a specified directory from the FTP server.
		/// </summary>
		/// <param name="remotePath">A path or name of the directory to delete.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginRemoveDirectory(string remotePath, AsyncCallback callback, object state)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			object[] parameters = new object[1] { remotePath};
			return BeginAsync(callback, state, FtpMethod.RemoveDirectory, parameters);
		}


		/// <summary>   
		/// Starts the state of a specified file on the FTP server.
		/// </summary>
		/// <param name="fromPath">A path or name of file to rename.</param>
		/// <param name="toPath">A path or name of new file name.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginRename(string fromPath, string toPath, AsyncCallback callback, object state)
		{
			if (fromPath == null) throw new ArgumentNullException("fromPath", Messages.GetString("ArgumentNullPath"));
			if (fromPath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "fromPath");
			if (fromPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "fromPath");

			if (toPath == null) throw new ArgumentNullException("toPath", Messages.GetString("ArgumentNullPath"));
			if (toPath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "toPath");
			if (toPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "toPath");

			object[] parameters = new object[2] { fromPath, toPath};
			return BeginAsync(callback, state, FtpMethod.Rename, parameters);
		}


		/// <summary>   
		/// Starts the request to send a command that specifies an operation to be performed on the FTP server.
		/// </summary>
		/// <param name="command">A command for execution by the FTP server.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginSendCommand(string command, AsyncCallback callback, object state)
		{
			if (command == null) throw new ArgumentNullException("command");
			// An empty command is refused, but the text is not checked against InvalidPathChars.
			if (command.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentZeroLengthCommand"), "command");

			object[] parameters = new object[1] { command};
			return BeginAsync(callback, state, FtpMethod.SendCommand, parameters);
		}


		/// <summary>   
		/// Starts the change of the data representation type such as ASCII and 
		/// image - binary representations) to be used for the transfer of files.
		/// </summary>
		/// <param name="transferType">An FtpTransferType, specifying the data representation style.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginSetTransferType(FtpTransferType transferType, AsyncCallback callback, object state)
		{
			// Enum.IsDefined rejects integer values cast to FtpTransferType that match no named
			// member. For example, (FtpTransferType)99 throws.
			if (!Enum.IsDefined(typeof(FtpTransferType), transferType)) throw new ArgumentOutOfRangeException("transferType");

			object[] parameters = new object[1] { transferType};
			return BeginAsync(callback, state, FtpMethod.SetTransferType, parameters);
		}



		/// <summary>   
		/// Starts the execution of a SITE command on the FTP server.
		/// </summary>
		/// <param name="command">The command specific to the FTP server that will be executed.</param>
		/// <param name="callback">Must specify an AsyncCallback. <b>Must not</b> be null.</param>
		/// <param name="state">type 'object'.</param>
		/// <returns>A FtpAsyncResult-object.</returns>
		public IAsyncResult BeginSite(string command, AsyncCallback callback, object state)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (command.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentZeroLengthCommand"), "command");

			object[] parameters = new object[1] { command};
			return BeginAsync(callback, state, FtpMethod.Site, parameters);
		}


		/// <summary>   
		/// Changes the client current working directory to the specified path.
		/// </summary>
		/// <param name="remotePath">A path to the requested directory.</param>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void ChangeDirectory(string remotePath)
		{
			// Null is checked first, then the empty path, then the illegal characters. Each check
			// throws before any lock is taken.
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");

			// "." is the current directory, so the call returns without taking the lock or sending
			// anything, even when disconnected.
			if (remotePath == ".") return;
			// ".." is mapped to CDUP rather than sent as "CWD ..".
			if (remotePath == "..")
			{
				Execute("CDUP");
				return;
			}
			// Execute requires a completion reply, so a refused CWD raises FtpException while the
			// connection stays open.
			Execute("CWD " + remotePath);
		}


		/// <summary>
		/// Guards ReadResponse: a reply may only be read after WriteCommand, Connect or Flush has
		/// moved the state to Reading.
		/// </summary>
		private void CheckState(FtpState state)
		{
			// The current state is inserted into the message so the caller can see which state was
			// wrong.
			if (_state != state) throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "InvalidState", _state));
		}


		/// <summary>
		/// Applies one of two limits, based on how long ago _timerStart was set. A synchronous call
		/// with a positive _timeout uses the regular timeout. An async call, or a disabled timeout,
		/// is checked only while an abort is in progress, and then against _abortTimeout. For
		/// example, with _timerStart 1000, TickCount 61500 and _timeout 60000, the elapsed 60500
		/// exceeds the limit and a Timeout FtpException is thrown.
		/// </summary>
		void CheckTimeout()
		{
			lock (_sync) 
			{
				if (!_sync._async && _timeout > 0) 
				{
					// The subtraction uses int arithmetic, which by default is unchecked. The
					// difference therefore stays correct when TickCount wraps past int.MaxValue,
					// as long as the real interval is under about 24.8 days.
					if (Environment.TickCount - _timerStart > _timeout) throw new FtpException(Messages.GetString(typeof(FtpStrings), "Timeout"), FtpExceptionStatus.Timeout );
				} 
				else 
				{
					if (_sync._aborting && _abortTimeout > 0) 
					{
						// This branch carries the abort limit for async operations, which
						// otherwise have no regular timeout here.
						if (Environment.TickCount - _timerStart > _abortTimeout) throw new FtpException(Messages.GetString(typeof(FtpStrings), "AbortTimeout"), FtpExceptionStatus.Timeout );
					}
				}
			}
		}


		/// <summary>   
		/// Starts an FTP connection to a specified host. The connection is established using the default FTP control port (21).
		/// </summary>
		/// <param name="serverName">The DNS name of the server. </param>
		/// <returns>The response of the target server.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string Connect(string serverName)
		{
			// Uses the standard FTP control port 21.
			return Connect(serverName, 21);
		}


		/// <summary>   
		/// Starts an FTP connection to a specified port on a specified host.
		/// </summary>
		/// <param name="serverName">The DNS name of the server.</param>
		/// <param name="serverPort">The number of the port on the server to establish a connection.</param>
		/// <returns>The response of the target server.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string Connect(string serverName, int serverPort)
		{
			if (serverName == null) throw new ArgumentNullException("serverName", Messages.GetString("ArgumentNullHostname"));
			// Trim rejects a whitespace-only host name such as "   ", not just the empty string.
			if (serverName.Trim().Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyHostname"), "serverName");
			if (serverPort < 1 || serverPort > 65535) throw new ArgumentOutOfRangeException("serverPort");

			// The lock is held through the whole connect, including any proxy handshake commands,
			// so nothing else can interleave.
			Lock();
			try
			{
				try
				{
					// Throws AlreadyConnected unless the state is Disconnected. A second Connect
					// without a Disconnect in between therefore fails before any socket is opened.
					SetState(FtpState.Connecting);

					// decide whether to use proxy or not
					if (_proxy.IsBypassed(new System.Uri("ftp://" + serverName + ":" + serverPort))) 
					{
						// The target is bypassed, so a blank FtpProxy is used and the connection
						// goes straight to the server.
						_activeProxy = new FtpProxy();
					} 
					else 
					{
						// Temporarily shares the configured object. Every branch of the switch
						// below then replaces it with a fresh or cloned proxy.
						_activeProxy = _proxy;
					}

					// Time spent waiting for the greeting counts from here.
					ResetTimeout();

					// Now the control stream - uses _activeProxy again!
					_control = new FtpControl(this, serverName, serverPort);

					// Connecting to Reading is the only transition out of Connecting, and it lets
					// the greeting be read.
					SetState(FtpState.Reading);

					// The greeting must belong to the completion group, otherwise ReadResponse
					// throws with a copy of the reply. Either way the state has already left
					// Reading.
					FtpResponse response = ReadResponse(FtpResponse.CodeComplete);

					// Reset to empty strings rather than null on every Connect, so Login always
					// runs its retry path and appends nothing unless a proxy style sets a suffix
					// below.
					_appendUser = "";
					_appendPassword = "";
					FtpProxyType type = _activeProxy.Type;
					// The proxy forms below need host and port together. For example, "srv" on
					// port 2121 becomes "srv:2121", while port 21 leaves "srv" unchanged.
					if (serverPort != 21) serverName = serverName + ":" + serverPort;

					switch (type)
					{
						// Already connected to the proxy, so SITE names the real host. The proxy
						// object is then replaced by a blank one that keeps only the type.
						case FtpProxyType.FtpSite:
							// we are connected to the proxy - use the SITE command
							WriteCommand("SITE " + serverName);
							response = ReadResponse(FtpResponse.CodeComplete);
								
							// drop the proxy
							_activeProxy = new FtpProxy();
							_activeProxy.Type = type;
							break;
						// No command is sent here. Instead Login appends the target to the user
						// name. For example, proxy user "pu" and server "srv" give _appendUser
						// "@pu@srv", so Login sends "USER name@pu@srv". A proxy password, when
						// both the proxy user and the password are set, becomes "@pw" after PASS.
						case FtpProxyType.FtpUser:
							// entered once until next Reinitialize()
							_appendUser = "@" + serverName;
							if (_activeProxy.UserName != null && _activeProxy.UserName.Length > 0) 
							{
								// attach proxy user only if specified
								_appendUser = "@" + _activeProxy.UserName + _appendUser;
								
								// password only if username specified
								if (_activeProxy.Password != null && _activeProxy.Password.Length > 0) 
								{
									_appendPassword = "@" + _activeProxy.Password;
								}
							}

							// drop the proxy
							_activeProxy = new FtpProxy();
							_activeProxy.Type = type;
							break;
						// The OPEN form asks the proxy to open the target host before login, and
						// requires a completion reply.
						case FtpProxyType.FtpOpen:
							WriteCommand("OPEN " + serverName);
							response = ReadResponse(FtpResponse.CodeComplete);
							
							// drop the proxy
							_activeProxy = new FtpProxy();
							_activeProxy.Type = type;
							break;
						// Direct or other proxy types keep their settings, as a copy, so the live
						// connection is unaffected by later edits to Proxy.
						default:
							// create a clone of current proxy description
							_activeProxy = _activeProxy.Clone();
							break;
					}

					// Returns the raw text of the last reply read: the SITE or OPEN answer for
					// those proxy styles, otherwise the server greeting.
					return response.Raw;
				}
				catch (SocketException ex)
				{
					// A socket failure during connect is reported as SocketError. The finally
					// block below still resets the half-built connection.
					throw new FtpException(ex.Message, ex, FtpExceptionStatus.SocketError);
				}
				catch (ProxySocketException ex)
				{
					// Proxy failures are mapped one to one where an FTP status exists. Any other
					// proxy status becomes SocketError.
					FtpExceptionStatus status;
					switch(ex.Status) {
                        case ProxySocketExceptionStatus.ConnectFailure:
							status = FtpExceptionStatus.ConnectFailure;
							break;
                        case ProxySocketExceptionStatus.ConnectionClosed:
							status = FtpExceptionStatus.ConnectionClosed;
							break;
                        case ProxySocketExceptionStatus.NameResolutionFailure:
							status = FtpExceptionStatus.NameResolutionFailure;
							break;
                        case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
							status = FtpExceptionStatus.ProxyNameResolutionFailure;
							break;
						default:
							status = FtpExceptionStatus.SocketError;
							break;
					}
					throw new FtpException(ex.Message, ex, status);
				}
			}
			finally
			{
				// A successful connect ends with the greeting's completion reply, which sets
				// Ready. Any other state here means a failure, and Reset then disposes the control
				// connection and returns to Disconnected before the lock is released.
				if (_state != FtpState.Ready) Reset();
				Unlock();
			}
		}


		/// <summary>   
		/// Creates a new directory on the FTP server.
		/// </summary>
		/// <param name="remotePath">A path or name of the new directory on the FTP server.</param>
		/// <returns>On success, partial path if the new directory. On failure, exception is thrown.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		/// <seealso cref="Ftp.RemoveDirectory">Removes the directory from the FTP server.</seealso>
		public string CreateDirectory(string remotePath)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");
			// MKD must get a completion reply. Whatever ParseReplyDirectory extracts from the raw
			// reply text is returned unchanged.
			return FtpParse.ParseReplyDirectory(Execute("MKD " + remotePath).Raw);
		}


		/// <summary>   
		/// Deletes the specified document stored on the server.
		/// </summary>
		/// <param name="remotePath">The path for the FTP file to be deleted.</param>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void DeleteFile(string remotePath)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");
			// DELE requires a completion reply. A refusal raises FtpException but leaves the
			// connection open.
			Execute("DELE " + remotePath);
		}


		/// <summary>   
		/// Closes the data and control sockets used in the FTP session with remote host.
		/// </summary>
		/// <returns>The FTP server acknowledgment message for disconnection from session.</returns>
		public string Disconnect()
		{
			// There is no corresponding part in async methods.
			//	"async Disconnect() || Dispose()" -> did never cascade dispose
			//	"Dispose > async Disconnect()" -> will throw exception
			Lock();

			// disconnect is the only operation that can be called at any state
			if (this._state == FtpState.Disconnected) 
			{
				// Disconnecting an already disconnected instance is a no-op that returns an empty
				// string. The lock must still be free, otherwise Lock throws Pending.
				Unlock();
				return "";
			}

			// disconnect is allowed to re-try from the ready state (e.g. preceding timeout)
			if (this._state != FtpState.Ready && this._state != FtpState.Processing)
			{
				// Only Ready or Processing can send QUIT. Any other state (Connecting, Sending,
				// Reading) returns an empty string without touching the connection.
				Unlock();
				return "";
			}

			// Stays null if QUIT fails before any reply arrives, and the method then returns an
			// empty string.
			FtpResponse response = null;
			try
			{
				// Sending QUIT moves the state through Sending to Reading, and the reply must be
				// in the completion group.
				WriteCommand("QUIT");
				response = ReadResponse(FtpResponse.CodeComplete);
			}
			catch(FtpException)
			{
				// iresist more timeout after sending quit
				if (this._control != null) response = this._control.GetPartialResponse();
			}
			finally
			{
				// clean even if the operation failed
				Reset();
				// Reset runs in every case, so after this call the sockets are gone and the state
				// is Disconnected even if QUIT failed or timed out.
				Unlock();
			}
			
			// Both a missing reply and a reply without raw text give an empty string, never null.
			if (response == null) return "";
			if (response.Raw == null) return "";
			return response.Raw;
		}


		/// <summary>   
		/// Releases the resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			// Dispose can run while an operation is still going on. Repeated calls return at once
			// after the first, once the state is Disposed.
			FtpState oldState;
			Thread abortThread = null;

			lock(_sync) 
			{
				if (this._state == FtpState.Disposed) return;
				// If another operation holds the lock, its async worker (if any) is aborted. If
				// not, the lock is taken and never released, so every later Lock throws Pending.
				if (_sync._locked) 
				{
					abortThread = _asyncThread;
				} 
				else 
				{
					_sync._locked = true;
				}
			}

			if (abortThread != null) 
			{
				// Only an async worker can be aborted here. A synchronous operation running on
				// another thread leaves abortThread null and is not interrupted.
				abortThread.Abort();
			}

			// raise state-changed event
			try {
				// The state is forced to Disposed directly, because SetState would reject some
				// transitions. Exceptions from StateChanged handlers are swallowed so disposal
				// always continues.
				oldState = this._state;
				this._state = FtpState.Disposed;
				OnStateChanged(new FtpStateChangedEventArgs(oldState, FtpState.Disposed));
			} catch { };

			// Reset inside Dispose(true) keeps the Disposed state, because it only switches to
			// Disconnected when the state is not Disposed.
			Dispose(true);
			GC.SuppressFinalize(this);
		}


		/// <summary>   
		/// Releases the resources used by this instance.
		/// </summary>
		/// <param name="disposing">True when called from Dispose, false when called from the finalizer.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Only an explicit Dispose closes the control and data connections. The finalizer path
			// skips Reset and just clears the thread bookkeeping.
			if (disposing) 
			{
				Reset();
			}

			// clean the socket - nothing can be done from the finalizer
			_asyncThread = null;
			// No async operation is considered current after disposal.
			_asyncMethod = FtpMethod.Disconnect;
		}



		/// <summary>   
		/// Ends an asynchronous AppendFile call.
		/// </summary>
		/// <param name="asyncResult">A FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginAppendFile(Stream, string, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginAppendFile(string, string, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginAppendFile(Stream, string, long, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginAppendFile(string, string, long, long, AsyncCallback, object)"/>.</param>
		/// <returns>Number of bytes transferred.</returns>
		public long EndAppendFile(IAsyncResult asyncResult)
		{
			// The worker's result is unboxed to long, the byte count of the transfer.
			return (long) EndAsync(asyncResult, FtpMethod.AppendFile);
		}

		/// <summary>
		/// Shared end of every Begin call. It returns the worker's value, rethrows its exception on
		/// the caller's thread, and always releases the lock that BeginAsync took.
		/// </summary>
		private object EndAsync(IAsyncResult asyncResult, FtpMethod method) {
			RebexAsyncResult result = asyncResult as RebexAsyncResult;
			// Any IAsyncResult not created by BeginAsync is rejected before Finish is called.
			if (result == null) throw new ArgumentException(Messages.GetString("InvalidEndCall", method));
			// Finish receives the method name so that a result can be matched to its End method.
			// The returned object is either the value or an exception.
			object ret = result.Finish(this, method.ToString());
			// Unlock runs whether or not the operation failed, so the instance is free for the
			// next call. Any exception from Unlock is swallowed so that the operation's own result
			// or error is what the caller sees.
			try 
			{
				// unlock call for the next call - even if this call failed
				Unlock();
			} 
			catch {};
			Exception ex = ret as Exception;
			if (ex != null) {
				// A worker killed by Abort's watchdog surfaces as ThreadAbortException. It is
				// wrapped as FtpAbortException so callers see an FTP abort.
				if (ex is ThreadAbortException) throw new FtpAbortException(ex);
				throw ex;
			}
			return ret;
		}

		/// <summary>   
		/// Ends an asynchronous ChangeDirectory call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginChangeDirectory(string, AsyncCallback, object)"/>.</param>
		public void EndChangeDirectory(IAsyncResult asyncResult)
		{
			// The returned value is discarded. Only a failure, rethrown by EndAsync, reaches the
			// caller.
			EndAsync(asyncResult, FtpMethod.ChangeDirectory);
		}

		/// <summary>   
		/// Ends an asynchronous Connect call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginConnect(string, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginConnect(string, int, AsyncCallback, object)"/>.</param>
		/// <returns>The response of the target server.</returns>
		public string EndConnect(IAsyncResult asyncResult)
		{
			// Unboxed to the raw greeting or proxy reply text, as returned by Connect.
			return (string) EndAsync(asyncResult, FtpMethod.Connect);
		}

		/// <summary>   
		/// Ends an asynchronous CreateDirectory call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginCreateDirectory(string, AsyncCallback, object)"/>.</param>
		/// <returns>A string containig the response from the server, that contains the absolute path of new directory.</returns>
		public string EndCreateDirectory(IAsyncResult asyncResult)
		{
			return (string) EndAsync(asyncResult, FtpMethod.CreateDirectory);
		}

		/// <summary>   
		/// Ends an asynchronous DeleteFile call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginDeleteFile(string, AsyncCallback, object)"/>.</param>
		public void EndDeleteFile(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.DeleteFile);
		}

		/// <summary>   
		/// Ends an asynchronous Disconnect call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginDisconnect(AsyncCallback, object)"/>.</param>
		/// <returns>The FTP server acknowledgment message for disconnection from session.</returns>
		public string EndDisconnect(IAsyncResult asyncResult)
		{
			return (string) EndAsync(asyncResult, FtpMethod.Disconnect);
		}


		/// <summary>   
		/// Ends an asynchronous GetCurrentDirectory call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginGetCurrentDirectory(AsyncCallback, object)"/>.</param>
		/// <returns>The current working directory.</returns>
		public string EndGetCurrentDirectory(IAsyncResult asyncResult)
		{
			return (string) EndAsync(asyncResult, FtpMethod.GetCurrentDirectory);
		}

		/// <summary>   
		/// Ends an asynchronous GetFile call.
		/// </summary>
		/// <param name="asyncResult">A FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginGetFile(string, Stream, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginGetFile(string, string, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginGetFile(string, Stream, long, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginGetFile(string, string, long, long, AsyncCallback, object)"/>.</param>
		/// <returns>Number of bytes transferred.</returns>
		public long EndGetFile(IAsyncResult asyncResult)
		{
			return (long) EndAsync(asyncResult, FtpMethod.GetFile);
		}

		/// <summary>   
		/// Ends an asynchronous GetFileDateTime call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginGetFileDateTime(string, AsyncCallback, object)"/>.</param>
		/// <returns>File's modification time in GMT.</returns>
		public DateTime EndGetFileDateTime(IAsyncResult asyncResult)
		{
			// Unboxes a DateTime, so the worker must have produced a value rather than an
			// exception for this cast to run.
			return (DateTime) EndAsync(asyncResult, FtpMethod.GetFileDateTime);
		}

		/// <summary>   
		/// Ends an asynchronous GetFileLength call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginGetFileLength(string, AsyncCallback, object)"/>.</param>
		/// <returns>File's length</returns>
		public long EndGetFileLength(IAsyncResult asyncResult)
		{
			return (long) EndAsync(asyncResult, FtpMethod.GetFileLength);
		}

		/// <summary>   
		/// Ends an asynchronous GetList call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginGetList(AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginGetList(string, AsyncCallback, object)"/>.</param>
		/// <returns>An FtpList object containing the details of the files in the current directory.</returns>
		public FtpList EndGetList(IAsyncResult asyncResult)
		{
			return (FtpList) EndAsync(asyncResult, FtpMethod.GetList);
		}

		/// <summary>   
		/// Ends an asynchronous GetNameList call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginGetNameList(AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginGetNameList(string, AsyncCallback, object)"/>.</param>
		/// <returns>The generated array of short file names that contains a list of files and 
		/// subdirectories of the specified directory.</returns>
		public string[] EndGetNameList(IAsyncResult asyncResult)
		{
			// The same string[] shape as EndGetRawList, holding the names produced by splitting
			// the NLST output.
			return (string[]) EndAsync(asyncResult, FtpMethod.GetNameList);
		}

		/// <summary>   
		/// Ends an asynchronous GetRawList call.
		/// </summary>
		/// <remarks>EndGetRawList must be called for this operation exactly once.
		/// </remarks>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginGetRawList(AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginGetRawList(string, AsyncCallback, object)"/>.</param>
		/// <returns>An array of strings containing the details of the files in the current directory.</returns>
		public string[] EndGetRawList(IAsyncResult asyncResult)
		{
			return (string[]) EndAsync(asyncResult, FtpMethod.GetRawList);
		}

		/// <summary>   
		/// Ends an asynchronous GetSystemName call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginGetSystemName(AsyncCallback, object)"/>.</param>
		/// <returns>On success operating system of the server, null otherwise.</returns>
		public string EndGetSystemName(IAsyncResult asyncResult)
		{
			return (string) EndAsync(asyncResult, FtpMethod.GetSystemName);
		}

		/// <summary>   
		/// Ends an asynchronous KeepAlive call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginKeepAlive(AsyncCallback, object)"/>.</param>
		public void EndKeepAlive(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.KeepAlive);
		}

		/// <summary>   
		/// Ends an asynchronous Login call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginLogin(string, string, AsyncCallback, object)"/>.</param>
		/// <returns>The FTP server acknowledgment message for the login and authentication information.</returns>
		public string EndLogin(IAsyncResult asyncResult)
		{
			return (string) EndAsync(asyncResult, FtpMethod.Login);
		}

        /// <summary>
        /// Ends an asynchronous Logoff call.
        /// </summary>
        /// <param name="asyncResult">An FtpAsyncResult obtained from
        /// calling <see cref="Ftp.BeginLogoff(AsyncCallback, object)"/>.</param>
		public void EndLogoff(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.Logoff);
		}

		/// <summary>   
		/// Ends an asynchronous PutFile call.
		/// </summary>
		/// <param name="asyncResult">A FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginPutFile(Stream, string, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginPutFile(string, string, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginPutFile(Stream, string, long, long, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginPutFile(string, string, long, long, long, AsyncCallback, object)"/>.</param>
		/// <returns>Number of bytes transferred.</returns>
		public long EndPutFile(IAsyncResult asyncResult)
		{
			return (long) EndAsync(asyncResult, FtpMethod.PutFile);
		}

		/// <summary>   
		/// Ends an asynchronous PutUniqueFile call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginPutUniqueFile(Stream, AsyncCallback, object)"/> or
		/// <see cref="Ftp.BeginPutUniqueFile(string, AsyncCallback, object)"/>.</param>
		/// <returns>A unique name of created file.</returns>
		public string EndPutUniqueFile(IAsyncResult asyncResult)
		{
			return (string) EndAsync(asyncResult, FtpMethod.PutUniqueFile);
		}

		/// <summary>   
		/// Ends an asynchronous ReadResponse call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginReadResponse(AsyncCallback, object)"/>.</param>
		/// <returns>An FtpResponse object describing a server response.</returns>
		/// <seealso cref="Ftp.ReadResponse()">Reads a response from an FTP server.</seealso>
		public FtpResponse EndReadResponse(IAsyncResult asyncResult)
		{
			// Returns the reply object itself rather than its raw text.
			return (FtpResponse) EndAsync(asyncResult, FtpMethod.ReadResponse);
		}

		/// <summary>   
		/// Ends an asynchronous Reinitialize call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginReinitialize(AsyncCallback, object)"/>.</param>
		public void EndReinitialize(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.Reinitialize);
		}

		/// <summary>   
		/// Ends an asynchronous RemoveDirectory call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginRemoveDirectory(string, AsyncCallback, object)"/>.</param>
		public void EndRemoveDirectory(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.RemoveDirectory);
		}

		/// <summary>   
		/// Ends an asynchronous Rename call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginRename(string, string, AsyncCallback, object)"/>.</param>
		public void EndRename(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.Rename);
		}

		/// <summary>   
		/// Ends an asynchronous SendCommand call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from calling <see cref="Ftp.BeginSendCommand(string, AsyncCallback, object)"/>.</param>
		public void EndSendCommand(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.SendCommand);
		}

		/// <summary>   
		/// Ends an asynchronous SetTransferType call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginSetTransferType(FtpTransferType, AsyncCallback, object)"/>.</param>
		public void EndSetTransferType(IAsyncResult asyncResult)
		{
			EndAsync(asyncResult, FtpMethod.SetTransferType);
		}

		/// <summary>   
		/// Ends an asynchronous Site call.
		/// </summary>
		/// <param name="asyncResult">An FtpAsyncResult obtained from
		/// calling <see cref="Ftp.BeginSite(string, AsyncCallback, object)"/>.</param>
		/// <returns>Response from the FTP server.</returns>
		public string EndSite(IAsyncResult asyncResult)
		{
			return (string) EndAsync(asyncResult, FtpMethod.Site);
		}





		/// <summary>
		/// Common single-command path: take the lock, send the command, and require a completion
		/// reply. When the async worker calls this, the Begin call already holds the lock and the
		/// nested Lock is allowed once. ReadResponse sets the state to Ready or Processing before
		/// it compares groups, so a refused command leaves the connection usable.
		/// </summary>
		private FtpResponse Execute(string command)
		{
			Lock();
			try 
			{
				WriteCommand(command);
				return ReadResponse(FtpResponse.CodeComplete);
			}
			finally 
			{
				Unlock();
			}
		}

		/// <summary>   
		/// Destructor
		/// </summary>
		~Ftp() {
			// The finalizer calls Dispose(false), which touches no sockets and only clears the
			// async thread bookkeeping.
			Dispose(false);
		}


		/// <summary>   
		/// Flushes the FTP data connection.
		/// </summary>
		/// <param name="timeLimit">Maximum time to wait for the response. In milliseconds.</param>
		/// <returns>The flushed response.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
		public FtpResponse Flush(int timeLimit)
		{
			// Collects a stray reply on the control connection, waiting at most timeLimit
			// milliseconds, and returns null when nothing arrives. Ready with nothing buffered
			// only probes the socket. Sending, Processing and Ready with bytes waiting all switch
			// to Reading and share the reading branch.
			Lock();
			try
			{
				ProxySocket socket = _control.ControlSocket;
				FtpState state = _state;
				switch (state)
				{
					// With nothing buffered, a 1000 µs (1 ms) read poll decides. False means
					// nothing to read, so null is returned. True with no bytes means the peer
					// closed, and the code breaks out to the ConnectionClosed check after the
					// switch.
					case FtpState.Ready:
						if (socket.Available == 0) 
						{
							if (!socket.Socket.Poll(1000, SelectMode.SelectRead)) return null;
							break;
						}
						// Bytes are already waiting in Ready, so the state moves to Reading and
						// the reply is read.
						SetState(FtpState.Reading);
						goto case FtpState.Reading;
					case FtpState.Sending :
						SetState(FtpState.Reading);
						goto case FtpState.Reading;
					case FtpState.Processing :
						SetState(FtpState.Reading);
						goto case FtpState.Reading;
					case FtpState.Reading :
						// The variable named start actually holds the deadline. For example,
						// TickCount 5000 and timeLimit 2000 give 7000, and once TickCount passes
						// 7000 the state returns to Ready and null is returned.
						long start = Environment.TickCount + timeLimit;
						while (socket.Available == 0) 
						{
							// A socket that polls as readable while reporting zero available bytes
							// has been closed by the peer.
							if (socket.Socket.Poll(1000, SelectMode.SelectRead) && socket.Available == 0) throw new FtpException(Messages.GetString(typeof(FtpStrings), "ConnectionClosed"), FtpExceptionStatus.ConnectionClosed );
							if (Environment.TickCount > start) 
							{
								SetState(FtpState.Ready);
								return null;
							}
							// A 1 ms sleep keeps the wait loop from spinning the CPU.
							System.Threading.Thread.Sleep(1);
						}
						// Any reply group is accepted. A preliminary or intermediate reply is
						// followed by exactly one more read, and that second reply is returned.
						FtpResponse response = ReadResponse(FtpResponse.CodeNone);
						if (response.Group == FtpResponse.GroupPreliminary || response.Group == FtpResponse.GroupIntermediate) return ReadResponse(FtpResponse.CodeNone);
						return response;
					default :
						// Disconnected, Connecting and Disposed have no control connection to
						// flush.
						throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "InvalidState", _state));
				}
				// Reached only when Ready polled readable with no data, which is read as a closed
				// connection.
				if (socket.Available == 0) throw new FtpException(Messages.GetString(typeof(FtpStrings), "ConnectionClosed"), FtpExceptionStatus.ConnectionClosed );
				return null;
			}
			finally
			{
				Unlock();
			}
		}


		/// <summary>   
		/// Retrieves the client's current working directory.
		/// </summary>
		/// <returns>The client's current directory.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
		public string GetCurrentDirectory()
		{
			// PWD must succeed, and a reply from which no directory can be parsed (null) is
			// reported as a protocol violation.
			string ret = FtpParse.ParseReplyDirectory(Execute("PWD").Raw);
			if (ret == null) throw new FtpException(Messages.GetString(typeof(FtpStrings), "CannotParse", "PWD"), FtpExceptionStatus.ServerProtocolViolation);
			return ret;
		}


		/// <summary>   
		/// Creates an input stream that uses the specified FTP file for its data source.
		/// </summary>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <returns>A System.IO.Stream for the specified file.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public Stream GetDownloadStream(string remotePath)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			// No lock is taken and no command is sent here. The new stream receives this instance
			// and the remote path.
			return new FtpDownloadStream(this, false, remotePath);
		}


		/// <summary>   
		/// Copies a file from FTP server to a specified stream.
		/// </summary>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="outputStream">The stream used to store all the data read from the file being transferred to the FTP server. </param>
		/// <returns>Number of bytes transferred.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long GetFile(string remotePath, Stream outputStream)
		{
			// Offset 0 downloads the whole remote file.
			return GetFile(remotePath, outputStream, 0);
		}


		/// <summary>   
		/// Copies a file from FTP server to a local file.
		/// </summary>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="localPath">The path of the file in the local file system.</param>
		/// <returns>Number of bytes transferred.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long GetFile(string remotePath, string localPath)
		{
			// Both offsets are zero, so the local file is created or truncated, and the download
			// starts at the beginning of the remote file.
			return GetFile(remotePath, localPath, 0, 0);
		}


		/// <summary>   
		/// Copies a file from FTP server to a specified stream starting at specified offset.
		/// </summary>
		/// <remarks>If its value is zero, sets the position within the current stream to zero before 
		/// reading the copied bytes from the specified stream.</remarks>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="outputStream">The stream used to store all the data read from the file being transferred to the FTP server. </param>
		/// <param name="remoteOffset">The byte offset at which to start reading from the remote file and outputStream.</param>
		/// <returns>Number of bytes transferred.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long GetFile(string remotePath, Stream outputStream, long remoteOffset)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (outputStream == null) throw new ArgumentNullException("outputStream", Messages.GetString("ArgumentNullStream"));
			if (remoteOffset < 0) throw new ArgumentOutOfRangeException("remoteOffset");
			
			// The lock is held for the whole download. Transfer sends RETR, preceded by REST when
			// the offset requires it, and the data object writes into outputStream.
			Lock();
			try
			{
				FtpDataDownload data = new FtpDataDownload(this, outputStream);
				// Returns the data object's byte count, the number of bytes written to
				// outputStream in this call.
				return Transfer("RETR " + remotePath, data, remoteOffset).Length;
			}
			finally
			{
				Unlock();
			}
		}


		/// <summary>   
		/// Transfers a file from the remote host to a specified file starting at specified offsets.
		/// </summary>
		/// <remarks>The transfer starts at the specified remote offset and uploads to the specified offset in 
		/// a local file. The localOffset parameter can be used to resume a partially completed download or splitting file into several connections.
		/// </remarks>
		/// <param name="remotePath">A remote FTP path of the file to transfer.</param>
		/// <param name="localPath">The path of the file in the local file system.</param>
		/// <param name="remoteOffset">The byte offset at which to start reading from the remote file.</param>
		/// <param name="localOffset">The byte offset at which to start writing to the local file.</param>
		/// <returns>Number of bytes transferred.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long GetFile(string remotePath, string localPath, long remoteOffset, long localOffset)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			if (remoteOffset < 0) throw new ArgumentOutOfRangeException("remoteOffset");
			if (localOffset < 0) throw new ArgumentOutOfRangeException("localOffset");

			FileStream fs = null;
			Lock();
			try
			{
				// A positive localOffset keeps the existing file, because OpenWrite does not
				// truncate. Right after opening, the position is 0, so seeking from Current lands
				// at localOffset. For example, 4096 writes the download from byte 4096 on.
				if (localOffset > 0) 
				{
					fs = File.OpenWrite(localPath);
					fs.Seek(localOffset, SeekOrigin.Current);
				}
				else
				{
					// With localOffset 0, File.Create makes a new file or truncates an existing
					// one to zero length.
					fs = File.Create(localPath);
				}

				FtpDataDownload data = new FtpDataDownload(this, fs);
				return Transfer("RETR " + remotePath, data, remoteOffset).Length;
			}
			finally
			{
				// The file is closed before the lock is released, so it is complete on disk when
				// another call can start.
				if (fs != null) fs.Close();
				Unlock();
			}
		}

		/// <summary>
		/// Copies all files from a remote directory to a specified local directory.
		/// </summary>
		/// <param name="remotePath">A remote FTP path to copy from: a directory, or a mask such as "dir/*.lsp". If omited all files from current directory will be copied.</param>
		/// <param name="localPath">The path to the directory in the local file system.</param>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void GetFiles(string remotePath, string localPath) {
			// Builds the absolute form of the target directory with a trailing separator, used
			// below as a containment prefix. For example, "C:\dl" becomes "C:\dl\".
			string baseFull = System.IO.Path.GetFullPath(localPath + @"\");
			if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				baseFull += System.IO.Path.DirectorySeparatorChar;
			// Listed names are bare: they are fetched from the mask's directory, or from the directory named
			string remoteDir = "";
			if (remotePath != null && remotePath.Length > 0)
				remoteDir = (remotePath.IndexOfAny(new char[] { '*', '?' }) >= 0) ? remotePath.Substring(0, remotePath.LastIndexOfAny(new char[] { '/', '\\' }) + 1) : remotePath.TrimEnd('/', '\\') + "/";
			// The listing is taken with remotePath as the LIST argument. A null remotePath lists
			// the current directory.
			IEnumerator Iter = GetList(remotePath).GetEnumerator();
			while (Iter.MoveNext()) {
				FtpItem Current = (FtpItem)Iter.Current;
				// Each item is saved under the local directory using the name the server reported.
				string target = localPath + @"\" + Current.Name;
				string targetFull = System.IO.Path.GetFullPath(target);
				// Skips any name that would not resolve strictly inside the target directory. For
				// example, "..\x" resolves to "C:\x", which lacks the "C:\dl\" prefix, and "."
				// resolves to "C:\dl", which is not longer than the prefix.
				if (targetFull.Length <= baseFull.Length || !targetFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
					continue;
				// Each file is fetched with its own GetFile call, taking and releasing the lock
				// per file. Nothing holds the lock across the whole batch.
				GetFile(remoteDir + Current.Name, target);
			}
		}


		/// <summary>   
		/// Requests the last-modified time of the specified document in the FTP server.
		/// </summary>
		/// <param name="remotePath">A path of the file on the FTP server.</param>
		/// <returns>Remote file's modification time is in GMT (Greenwich Mean Time).</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public DateTime GetFileDateTime(string remotePath)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			// MDTM must succeed. The date parsing is left to FtpParse.ParseMdtm.
			return FtpParse.ParseMdtm(Execute("MDTM " + remotePath).Raw);
		}


		/// <summary>   
		/// Requests the length of the specified document in the FTP server.
		/// </summary>
		/// <param name="remotePath">A path of the file on the FTP server.</param>
		/// <returns>The file's length.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long GetFileLength(string remotePath)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			// SIZE must succeed, and the length is parsed from the raw reply.
			return FtpParse.ParseFileLength(Execute("SIZE " + remotePath).Raw);
		}


		/// <summary>   
		/// Obtains a list of descriptions of the files in the current working 
		/// directory on the FTP server by using the default "LIST" command.
		/// </summary>
		/// <returns>An FtpList object containing the details of the files in the current directory.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1818:DoNotCallPropertiesThatCloneValuesInLoops")]
		public FtpList GetList()
		{
			// Always sends "LIST -al" and wraps the raw lines in an FtpList.
			return new FtpList(GetRawList("-al"));
		}


		/// <summary>   
		/// Obtains a list of files on the FTP server by using the specified flags and expression.
		/// </summary>
		/// <param name="arguments">A series of flags or parameters to pass to the server.</param>
		/// <returns>An FtpList object containing the details of the files in the current directory.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public FtpList GetList(string arguments) {
			// The arguments go verbatim after LIST. Null sends a bare LIST.
			return new FtpList(GetRawList(arguments));
		}


		/// <summary>   
		/// Obtains a short listing of file names on the FTP server. 
		/// </summary>
		/// <returns>The generated array of short file names that 
		/// contains a list of files and subdirectories of the specified directory.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string[] GetNameList()
		{
			// Null sends a bare NLST.
			return GetNameList(null);
		}


		/// <summary>   
		/// Retrieves a short listing of file names on the FTP server that
		/// are returned from the name list ("NLST") command.
		/// </summary>
		/// <param name="arguments">A series of names or parameters to pass to the server.</param>
		/// <returns>The generated array of short file names that contains a list of files and subdirectories of the specified directory.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string[] GetNameList(string arguments)
		{
			Lock();
			try
			{
				// The whole listing is buffered in memory before it is split into lines, so a very
				// large directory is held in full.
				MemoryStream outputStream = new MemoryStream();
				FtpDataDownload data = new FtpDataDownload(this, outputStream);
				string query = "NLST";
				if (arguments != null) query += " " + arguments;
				// Offset 0 means Restart sends no REST, unless an earlier transfer left a non-zero
				// offset, in which case "REST 0" is sent first.
				this.Transfer(query, data, 0);
				// Decoded with the configured Encoding, so names containing non-ASCII bytes depend
				// on that setting.
				return FtpParse.SplitRawList(this._encoding, outputStream);
			}
			finally
			{
				Unlock();
			}
		}



		/// <summary>   
		/// Obtains a list of descriptions of the files in the current working 
		/// directory on the FTP server by using the default "LIST" command.
		/// </summary>
		/// <returns>An array of strings containing the details of the files in the current directory.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string[] GetRawList()
		{
			return GetRawList(null);
		}


		/// <summary>   
		/// Retrieves a list of descriptions of the files in 
		/// the current working directory on the FTP server by using the list ("LIST") command.
		/// </summary>
		/// <param name="arguments">A series of flags or parameters to pass to the server.</param>
		/// <returns>An array of strings containing the details of the files in the current directory.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string[] GetRawList(string arguments) {
			Lock();
			try
			{
				MemoryStream outputStream = new MemoryStream();
				FtpDataDownload data = new FtpDataDownload(this, outputStream);
				string query = "LIST";
				if (arguments != null) query += " " + arguments;
				this.Transfer(query, data, 0);
				// Same buffering and splitting as GetNameList, but for the LIST output.
				return FtpParse.SplitRawList(this._encoding, outputStream);
			}
			finally
			{
				Unlock();
			}
		}


		/// <summary>   
		/// Returns the name of the Operating System running on the server.
		/// </summary>
		/// <returns>The operating system of the server if successful or "" otherwise.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
		public string GetSystemName()
		{
			// SYST must succeed, and the description part of the raw reply is returned.
			return FtpParse.ParseDescription(Execute("SYST").Raw);
		}


		/// <summary>   
		/// Returns a stream that can be used to upload a file to the FTP server.
		/// </summary>
		/// <param name="remotePath">The path of the fike on the FTP server. </param>
		/// <returns>A System.IO.Stream for the specified file.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public Stream GetUploadStream(string remotePath)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");

			// As with GetDownloadStream, only a stream object is created here. No lock is taken
			// and no command is sent.
			return new FtpUploadStream(this, false, remotePath);
		}


		/// <summary>   
		/// Sends a "NOOP" command to server.
		/// </summary>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void KeepAlive()
		{
			// NOOP needs a completion reply. This resets the server's idle timer without changing
			// any state.
			Execute("NOOP");
		}


		/// <summary>
		/// Never blocks: if another operation holds the instance, an FtpException with status
		/// Pending is thrown immediately. The single exception is the registered async worker,
		/// which may nest once while _asyncCanLock is true. That use clears the permission, so a
		/// third level on the same thread is refused.
		/// </summary>
		private void Lock()
		{
			lock (_sync) 
			{
				if (_sync._locked) 
				{
					if(_sync._asyncCanLock && object.ReferenceEquals(_asyncThread, Thread.CurrentThread)) 
					{
						// allow one nesting level with Progress
						_sync._asyncCanLock = false;
					} 
					else 
					{
						throw new FtpException(Messages.GetString(typeof(FtpStrings), "OperationPending"), FtpExceptionStatus.Pending );
					}
				}
				// In the nested case _locked is already true. Either way the instance is marked as
				// owned.
				_sync._locked = true;
			}
		}


		/// <summary>   
		/// Logs onto the remote host using the specified user credentials.
		/// </summary>
		/// <param name="userName">A user name.</param>
		/// <param name="password">A user password.</param>
		/// <returns>The FTP server acknowledgment message for the login and authentication information.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string Login(string userName, string password)
		{
			// A null userName switches to the anonymous account with the password "guest", unless
			// a password was given. A non-null userName with a null password sends "PASS" followed
			// by the suffix only, because concatenating null yields an empty string.
			Lock();
			try
			{
				// anonymous
				if (userName == null)
				{
					userName = "anonymous";
					if (password == null) password = "guest";
				}

				FtpResponse response = null;

				// username
				WriteCommand("USER " + userName + _appendUser);
				// After any Connect, _appendUser is non-null, so this retry loop is the usual
				// path. A ServerProtocolViolation resets the control reader and the read is tried
				// again. Any other FtpException is rethrown wrapped.
				if (_appendUser != null) 
				{
                    do 
					{
						// retry in case we ran into strict 1460 limit
						try 
						{
							response = ReadResponse(FtpResponse.CodeNone);
							break;
						}
						catch(FtpException fexc)
						{
							if (fexc.Status != FtpExceptionStatus.ServerProtocolViolation) throw new FtpException(fexc);
							// The loop condition stays true until a read succeeds, because
							// response is still null after a failed read.
							_control.Reset();
						}
					} while(response == null);
				} 
				else 
				{
					response = ReadResponse(FtpResponse.CodeNone);
				}
				// Some servers log the user in right after USER. The proxy suffixes are cleared
				// then, so a later Login without reconnecting appends nothing.
				if (response.Group == FtpResponse.GroupComplete) 
				{
					_appendUser = "";
					_appendPassword = "";
					return response.Raw;
				}
				// Any reply outside the intermediate group (which asks for a password) raises
				// FtpException carrying a copy of that reply.
				if (response.Group != FtpResponse.GroupIntermediate) throw new FtpException(response.Clone() );

				// password
				WriteCommand("PASS " + password + _appendPassword);
				// A completion after PASS finishes the login. An intermediate reply means the
				// server asks for an account, and any other reply raises FtpException.
				response = ReadResponse(FtpResponse.CodeNone);
				if (response.Group == FtpResponse.GroupComplete) 
				{
					_appendUser="";
					_appendPassword="";
					return response.Raw;
				}
				if (response.Group != FtpResponse.GroupIntermediate) throw new FtpException(response.Clone());

				// account ~ useful really?
				WriteCommand("ACCT unknown");
				// The account step is the last one: only a completion is accepted, and anything
				// else raises FtpException.
				response = ReadResponse(FtpResponse.CodeNone);
				if (response.Group == FtpResponse.GroupComplete) 
				{
					_appendUser="";
					_appendPassword="";
					return response.Raw;
				}
				throw new FtpException(response.Clone());
			}
			finally 
			{
				Unlock();
			}
		}

		/// <summary>   
		/// Does nothing. To just cancel the impact of logging in, use Reinitialize.
		/// </summary>
		[Obsolete("The Logoff method is obsolete and does not do anything. There is no need to use it.", false)]
		public void Logoff()
		{
			// Kept for compatibility only. It takes no lock, sends nothing and changes no state.
			return;
		}


		/// <summary>   
		/// Raises the CommandSent event.
		/// </summary>
		/// <param name="e">A FtpCommandSentEventArgs that contains the event data.</param>
		/// <remarks>   
		/// <para>The OnCommandSent method raises the event by invoking the delegates. When overriding 
		/// OnCommandSent in a derived class, be sure to call the base class's OnCommandSent 
		/// method so that registered delegates receive the event.</para>  
		/// </remarks>
		protected virtual void OnCommandSent(FtpCommandSentEventArgs e) {
			// Raised from WriteCommand after the bytes are written, and from Transfer for the ABOR
			// notice.
			if (CommandSent != null) {
				CommandSent(this, e);
			}
		}


		/// <summary>   
		/// Raises the ResponseRead event.
		/// </summary>
		/// <param name="e">A FtpResponseReadEventArgs that contains the event data.</param>
		/// <remarks>   
		/// <para>The OnResponseRead method raises the event by invoking the delegates. When overriding 
		/// OnResponseRead in a derived class, be sure to call the base class's OnResponseRead 
		/// method so that registered delegates receive the event.</para>  
		/// </remarks>
		protected virtual void OnResponseRead(FtpResponseReadEventArgs e) {
			if (ResponseRead != null) {
				ResponseRead(this, e);
			}
		}


		/// <summary>   
		/// Raises the StateChanged event.
		/// </summary>
		/// <param name="e">A FtpStateChangedEventArgs that contains the event data.</param>
		/// <remarks>   
		/// <para>The OnStateChanged method raises the event by invoking the delegates. When overriding 
		/// OnStateChanged in a derived class, be sure to call the base class's OnStateChanged 
		/// method so that registered delegates receive the event.</para>  
		/// </remarks>
		protected virtual void OnStateChanged(FtpStateChangedEventArgs e) {
			// Raised by SetState only when the state actually changes, and once directly by
			// Dispose.
			if (StateChanged != null) {
				StateChanged(this, e);
			}
		}


		/// <summary>   
		/// Raises the DataTransferProgress event.
		/// </summary>
		/// <param name="e">A FtpTransferProgressEventArgs that contains the event data.</param>
		/// <remarks>   
		/// <para>The OnTransferProgress method raises the event by invoking the delegates. When overriding 
		/// OnTransferProgress in a derived class, be sure to call the base class's OnTransferProgress 
		/// method so that registered delegates receive the event.</para>  
		/// </remarks>
		protected virtual void OnTransferProgress(FtpTransferProgressEventArgs e) {
			if (TransferProgress != null) {
				TransferProgress(this, e);
			}
		}

		/// <summary>
		/// Skips allocating event args when nobody listens. Every event carries the current
		/// _transferState, and SetTransferState calls this with zeros so that a change of direction
		/// is announced as a zero-byte event.
		/// </summary>
		private void OnTransferProgress(long bytesTransferred, int bytesSinceLastEvent) 
		{
			if (TransferProgress == null) return;
			TransferProgress(this, new FtpTransferProgressEventArgs(_transferState, bytesTransferred, bytesSinceLastEvent));
		}


		/// <summary>   
		/// Sets the IP address and port number of the server and requests a connection using that data.
		/// </summary>
		/// <param name="endPoint">An System.Net.EndPoint that represents the IP address and port number of the client.</param>
		private void Port(IPEndPoint endPoint)
		{
			// PORT gives the server the local endpoint to connect to for active mode, and must get
			// a completion reply.
			string port = FtpParse.EndPointToString(endPoint);
			WriteCommand("PORT " + port);
			ReadResponse(FtpResponse.CodeComplete);
		}


		/// <summary>   
		/// Stores a file on the FTP server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server</param>
		/// <returns>Number of bytes transferred</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long PutFile(Stream sourceStream, string remotePath)
		{
			// STOR with remote offset 0 and length -1 uploads the whole stream.
			return UploadFile("STOR", remotePath, sourceStream, 0, -1).Length;
		}


		/// <summary>   
		/// Stores a file on the FTP server.
		/// </summary>
		/// <param name="localPath">The path of a file to transfer.</param>
		/// <param name="remotePath">The path of the fike on the FTP server</param>
		/// <returns>Number of bytes transferred</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long PutFile(string localPath, string remotePath)
		{
			return UploadFile("STOR", remotePath, localPath, 0, 0, -1).Length;
		}


		/// <summary>   
		/// Stores a file on the FTP server.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <param name="remotePath">The path of the fike on the FTP server</param>
		/// <param name="remoteOffset">The byte offset at which to start writing to the remote file</param>
		/// <param name="length">The number of bytes to transfer</param>
		/// <returns>Number of bytes transferred</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long PutFile(Stream sourceStream, string remotePath, long remoteOffset, long length)
		{
			// remoteOffset is sent as REST before STOR. For example, 1048576 asks the server to
			// start writing at 1 MiB.
			return UploadFile("STOR", remotePath, sourceStream, remoteOffset, length).Length;
		}


		/// <summary>   
		/// Stores a file on the FTP server.
		/// </summary>
		/// <param name="localPath">The path of the file to transfer.</param>
		/// <param name="remotePath">The path of the fike on the FTP server</param>
		/// <param name="localOffset">The byte offset at which to start reading from the source</param>
		/// <param name="remoteOffset">The byte offset at which to start writing to the remote file</param>
		/// <param name="length">The number of bytes to transfer</param>
		/// <returns>Number of bytes transferred</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public long PutFile(string localPath, string remotePath, long localOffset, long remoteOffset, long length)
		{
			// The local offset positions the file before reading, and the remote offset becomes
			// the REST argument. The two are independent.
			return UploadFile("STOR", remotePath, localPath, remoteOffset, localOffset, length).Length;
		}


		/// <summary>   
		/// Stores a file on the FTP server using the default command for creating such a file.
		/// </summary>
		/// <param name="sourceStream">The stream used to store the data read from the file being transferred to the server. </param>
		/// <returns>The unique name of the file created on the server. </returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string PutUniqueFile(Stream sourceStream)
		{
			if (sourceStream == null) throw new ArgumentNullException("sourceStream", Messages.GetString("ArgumentNullStream"));
			// STOU carries no path, and UploadFile accepts a null path only for that command. The
			// server's name for the file is parsed from the description of the preliminary reply,
			// which Transfer keeps for STOU.
			return FtpParse.ParseStoreUniqueFile(UploadFile("STOU", null, sourceStream, 0, -1).Response.Description);
		}


		/// <summary>   
		/// Stores a file on the FTP server using the default command for creating such a file.
		/// </summary>
		/// <param name="localPath">The path of a file to transfer.</param>
		/// <returns>The unique name of the file created on the server. </returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string PutUniqueFile(string localPath)
		{
			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			// Same as the stream overload, with the local file opened and read from byte 0.
			return FtpParse.ParseStoreUniqueFile(UploadFile("STOU", null, localPath, 0, 0, -1).Response.Description);
		}


		/// <summary>   
		/// Reads a response from an FTP server.
		/// </summary>
		/// <returns>The response read from the server.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public FtpResponse ReadResponse()
		{
			// Public reply reader. It accepts any group, but CheckState requires Reading, so it is
			// valid only after SendCommand or another call that leaves a reply pending.
			Lock();
			try
			{
				return ReadResponse(FtpResponse.CodeNone);
			}
			finally
			{
				Unlock();
			}
		}

		/// <summary>
		/// Central wait loop. On each pass it checks for an abort request, moves data on any active
		/// data connection, polls the control connection for a complete reply, and enforces the
		/// timeout. The state is updated from the reply group before that group is compared with
		/// success, which is either a group to require or CodeNone to accept anything.
		/// </summary>
		private FtpResponse ReadResponse(int success)
		{
			CheckState(FtpState.Reading);
			FtpResponse response;

			try
			{
				response = null;
				// Waiting for a reply starts a fresh timeout period.
				this.ResetTimeout();
				while (true) 
				{
					lock (_sync) 
					{
						// An abort request is honoured only in an async call and only when
						// _control.Step is 0. The flag is cleared as the exception is thrown, so
						// one request produces one FtpAbortException.
						if (_sync._abort && _sync._async && _control.Step == 0) 
						{
							_sync._abort = false;
							throw new FtpAbortException();
						}
					}
					// During a transfer every wait for a control reply also pumps the data
					// connection. A download therefore keeps flowing while the completion reply is
					// awaited.
					if (_data != null) 
					{
						int result;
						try 
						{
							// A data socket failure tears down the whole connection, including the
							// control connection, through Reset, and is reported as
							// ReceiveFailure.
							result = _data.Transfer();
						} 
						catch(SocketException ex) 
						{ 
							Reset(); 
							throw new FtpException(ex.Message, ex, FtpExceptionStatus.ReceiveFailure); 
						} 
						catch(ProxySocketException ex) 
						{
                            Reset(); FtpExceptionStatus status;
							if (ex.Status == ProxySocketExceptionStatus.ConnectionClosed)
								status = FtpExceptionStatus.ConnectionClosed;
							else
								status = FtpExceptionStatus.ReceiveFailure;
							throw new FtpException(ex.Message, ex, status);
						}
						// Data movement counts as progress, so the timeout is restarted. During an
						// abort it is not, so the abort limit still expires even while data keeps
						// arriving.
						if (result > 0)
						{
							lock (_sync) 
							{
								if (!_sync._aborting) this.ResetTimeout();
							}
							OnTransferProgress(_data.Length, result);
						}
					}
					// A null from Read means no complete reply yet, and the loop continues.
					response = this._control.Read();
					if (response != null) break;
					// The timeout check runs only when no reply is ready. The 1 ms sleep that
					// follows applies only when there is no data connection to pump.
					this.CheckTimeout();

					// keep cpu low with largish packets
					if (_data == null) System.Threading.Thread.Sleep(1);
				}

				// A preliminary reply leaves the state at Reading because more replies follow. An
				// intermediate reply moves to Processing, where the caller must send the next
				// command (PASS, RNTO). Every other group moves to Ready.
				if (response.Group != FtpResponse.GroupPreliminary) 
				{
					if (response.Group == FtpResponse.GroupIntermediate)
					{
						SetState(FtpState.Processing);
					} 
					else 
					{
						SetState(FtpState.Ready);
					}
				}
				// For example, Rename's RNFR passes GroupIntermediate, so a 3xx reply returns
				// while a 5xx reply throws. CodeNone returns any reply.
				if (response.Group == success || success == FtpResponse.CodeNone) return response;
				// The reply is copied into the exception. The state has already been updated
				// above, so the connection stays usable.
				throw new FtpException(response.Clone());
			}
			catch (SocketException ex)
			{
				// A control socket failure resets the whole connection before it is reported.
				Reset();
				throw new FtpException(ex.Message, ex, FtpExceptionStatus.SocketError);
			}
			catch (ProxySocketException ex)
			{
                Reset(); FtpExceptionStatus status;
				if (ex.Status == ProxySocketExceptionStatus.ConnectionClosed)
					status = FtpExceptionStatus.ConnectionClosed;
				else
					status = FtpExceptionStatus.SocketError;
				throw new FtpException(ex.Message, ex, status);
			}
		}


		/// <summary>   
		/// Reinitializes the connection including the user identification and password procedure, so that either a new user 
		/// may be specified or further authentication information may be supplied.
		/// </summary>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void Reinitialize()
		{
			Lock();
			try
			{
				// REIN resets the server session. A completion reply returns normally, and other
				// replies raise FtpException with a copy of the reply.
				WriteCommand("REIN");
				FtpResponse response = ReadResponse(FtpResponse.CodeNone);
				if (response.Group == FtpResponse.GroupPreliminary) ReadResponse(FtpResponse.CodeNone);
				if (response.Group == FtpResponse.GroupComplete) return;
				throw new FtpException(response.Clone());
			}
			finally 
			{
				Unlock();
			}
		}


		/// <summary>   
		/// Deletes a specified directory from the FTP server.
		/// </summary>
		/// <param name="remotePath">A path or name of the directory to delete.</param>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void RemoveDirectory(string remotePath)
		{
			if (remotePath == null) throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
			if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
			if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");
			// RMD requires a completion reply.
			Execute("RMD " + remotePath);
		}


		/// <summary>   
		/// Changes the state of a specified file on the FTP server.
		/// </summary>
		/// <param name="fromPath">A path or name of file to rename.</param>
		/// <param name="toPath">A path or name of new file name.</param>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void Rename(string fromPath, string toPath)
		{
			if (fromPath == null) throw new ArgumentNullException("fromPath", Messages.GetString("ArgumentNullPath"));
			if (fromPath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "fromPath");
			if (fromPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "fromPath");
			if (toPath == null) throw new ArgumentNullException("toPath", Messages.GetString("ArgumentNullPath"));
			if (toPath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "toPath");
			if (toPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "toPath");
			
			// One lock covers both steps, so no other command can slip between RNFR and RNTO. RNFR
			// must leave the state at Processing, the only state from which RNTO can be sent.
			Lock();
			try
			{
				WriteCommand("RNFR " + fromPath);
				ReadResponse(FtpResponse.GroupIntermediate);
				WriteCommand("RNTO " + toPath);
				ReadResponse(FtpResponse.CodeComplete);
			}
			finally 
			{
				Unlock();
			}
		}


		/// <summary>
		/// Raises ResponseRead directly for a single line of server text, without building the args
		/// when nobody listens.
		/// </summary>
		internal void ReportResponseRead(string line)
		{
			if (ResponseRead != null) ResponseRead(this, new FtpResponseReadEventArgs(line));
		}


		
		/// <summary>
		/// Tears down both connections and clears all async bookkeeping, but never touches
		/// _sync._locked. The caller that owns the lock still releases it through Unlock, which
		/// then sees _control null and confirms Disconnected.
		/// </summary>
		private void Reset()
		{
			// get rid of streams and sockets
			if (this._control != null) 
			{
				_control.Dispose();
				_control = null;
			}
			if (this._data != null) 
			{
				_data.Dispose();
				_data = null;
			}
			// Announced before the state change, so listeners see the transfer end before the
			// disconnect.
			SetTransferState( FtpTransferState.None );

			// Disposed is final, so Reset during disposal does not move the state back to
			// Disconnected.
			if (this._state != FtpState.Disposed) 
			{
				SetState(FtpState.Disconnected);
			}

			lock(_sync)
			{
				_sync._async = false;
				_sync._abort = false;
				_sync._aborting = false;
				_asyncThread = null;
				_asyncMethod = FtpMethod.Disconnect;
				_sync._asyncCanLock = false;
			}
		}


		/// <summary>
		/// Marks now as the last sign of activity for CheckTimeout.
		/// </summary>
		private void ResetTimeout()
		{
			this._timerStart = System.Environment.TickCount;
		}



		/// <summary>
		/// Sends REST only when it can matter. A negative offset is treated as 0, and the command
		/// is skipped only when both the new offset and the last one sent are 0. For example, after
		/// a REST 500 the next transfer at offset 0 sends "REST 0" and records 0, and transfers
		/// after that send nothing.
		/// </summary>
		private void Restart(long offset)
		{
			if (offset < 0) offset = 0;
			if (_lastOffset == offset && offset == 0) return;
			WriteCommand("REST " + offset);
			// REST must get an intermediate reply, which moves the state to Processing so that the
			// transfer command can be sent next.
			ReadResponse(FtpResponse.GroupIntermediate);
			_lastOffset=offset;
		}




		/// <summary>   
		/// Sends a custom FTP command to an FTP server without performing any correctness checks.
		/// </summary>
		/// <param name="command">The string containing correctly formed command to be sent to FTP server.</param>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void SendCommand(string command)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (command.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentZeroLengthCommand"), "command");

			// Only writes the command. The state is left at Reading, so the caller must collect
			// the reply with ReadResponse before the next command, because Reading cannot move to
			// Sending.
			Lock();
			try
			{
				WriteCommand(command);
			}
			finally 
			{
				Unlock();
			}
		}

		/// <summary>
		/// Enforces the transition table. Disconnected and Disposed are always allowed, and
		/// Connecting only from Disconnected. From Connecting the only move is to Reading, from
		/// Ready to Sending or Reading, from Sending to Reading, from Reading to Processing or
		/// Ready, and from Processing to Sending, Ready or Reading. A Disposed instance throws
		/// ObjectDisposedException.
		/// </summary>
		private void SetState(FtpState newState) {
			bool proceed = false;
			switch (newState)
			{
				case FtpState.Disconnected :
					proceed = true;
					break;
				case FtpState.Connecting :
					if (this._state != FtpState.Disconnected) throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "AlreadyConnected" ));
					proceed = true;
					break;
				case FtpState.Disposed :
					proceed = true;
					break;
				default :
					switch (_state)
					{
						case FtpState.Connecting :
							if (newState == FtpState.Reading) proceed = true;
							break;
						case FtpState.Ready :
							if (newState == FtpState.Sending || newState == FtpState.Reading) proceed = true;
							break;
						case FtpState.Sending :
							if (newState == FtpState.Reading) proceed = true;
							break;
						case FtpState.Reading :
							if (newState == FtpState.Processing || newState == FtpState.Ready) proceed = true;
							break;
						case FtpState.Processing :
							if (newState == FtpState.Sending || newState == FtpState.Ready || newState == FtpState.Reading) proceed = true;
							break;
						case FtpState.Disposed :
							throw new ObjectDisposedException("Ftp");
					}
					break;
			}
			// A target not allowed from the current state, including every non-special target from
			// Disconnected, throws InvalidStateChange naming both states.
			if (!proceed)
				throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "InvalidStateChange", _state.ToString(), newState.ToString()));
			// The equality check comes after validation, so a repeated state must itself be an
			// allowed move. Ready to Ready, for example, throws, while Disconnected to
			// Disconnected passes silently without an event.
			if (this._state == newState) return;
			FtpState oldState = this._state;
			this._state = newState;
			OnStateChanged(new FtpStateChangedEventArgs(oldState, newState));
		}


		/// <summary>
		/// Announces each change exactly once, as a zero-byte progress event. The field is written
		/// under the lock because Abort reads it from another thread.
		/// </summary>
		private void SetTransferState(FtpTransferState newState)
		{
			if (_transferState == newState) return;
			lock (_sync)
			{
				_transferState = newState;
			}
			OnTransferProgress(0, 0);
		}


		/// <summary>   
		/// Sets the data representation type, such as ASCII and 
		/// image - binary representations) to be used for the transfer of files.
		/// </summary>
		/// <param name="transferType">An FtpTransferType, specifying the data representation style.</param>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public void SetTransferType(FtpTransferType transferType)
		{
			if (!Enum.IsDefined(typeof(FtpTransferType), transferType)) throw new ArgumentOutOfRangeException("transferType");
			char type = 'A';
			// Ascii maps to 'A', and every other defined member maps to 'I', image or binary.
			if (transferType != FtpTransferType.Ascii) type = 'I';
			Lock();
			try
			{
				WriteCommand("TYPE " + type);
				ReadResponse(FtpResponse.CodeComplete);
				// Stored only after the server accepts TYPE, so a refused change leaves the
				// previous value in place.
				_transferType = transferType;
			}
			finally 
			{
				Unlock();
			}
		}


		/// <summary>   
		/// Executes a SITE command on the FTP server.
		/// </summary>
		/// <param name="command">The command specific to the FTP server that will be executed.</param>
		/// <returns>Response from the FTP server.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public string Site(string command)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (command.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentZeroLengthCommand"), "command");
			// SITE requires a completion reply, and the raw text is returned.
			return Execute("SITE " + command).Raw;
		}


		/// <summary>
		/// PASV must succeed. The data endpoint is parsed from the reply, with the control
		/// connection's RemoteEndPoint passed to the parser alongside it.
		/// </summary>
		private IPEndPoint StartPassive()
		{
			WriteCommand("PASV");
			return FtpParse.ParseResponseEndPoint(ReadResponse(FtpResponse.CodeComplete).Raw, (IPEndPoint) RemoteEndPoint);
		}


		/// <summary>
		/// Runs one data transfer and leaves the connection Ready or reports why it did not.
		/// Passive mode sends PASV, REST, connects, then sends the command. Active mode listens,
		/// sends PORT, REST and the command, then accepts the server's connection. The final reply
		/// is read while data is pumped, and the rest of the data is drained. An abort during the
		/// final reply goes through a recovery path that differs for upload and download.
		/// </summary>
		private TransferInfo Transfer(string command, FtpData data, long serverOffset)
		{
			// Registered before any command is sent, so every ReadResponse from here on also moves
			// this transfer's data.
			this._data = data;
			try
			{
				TransferInfo info;
				try
				{
					// An HttpConnect proxy forces the passive branch, whatever the Passive setting
					// says.
					if (_passive || _activeProxy.Type == FtpProxyType.HttpConnect)
					{
						// passive transfer
						IPEndPoint endPointPassive = StartPassive();
						// REST comes after PASV and before the transfer command, so the offset
						// applies to this transfer.
						Restart(serverOffset);
						data.Connect(endPointPassive);
						SetTransferState(data.State);
						WriteCommand(command);
						// The server must answer with a preliminary reply (data is starting) or a
						// completion reply (data already sent). Anything else throws with a copy
						// of the reply.
						info.Response = ReadResponse(FtpResponse.CodeNone);
						if (info.Response.Group != FtpResponse.GroupPreliminary && info.Response.Group != FtpResponse.GroupComplete) throw new FtpException(info.Response.Clone() );
					}
					else
					{
						// active transfer
						IPEndPoint endPointActive = data.Listen(this._control.ControlSocket);
						// The listening endpoint was taken from the control socket. Accept waits
						// until after the server's reply to the transfer command.
						Port(endPointActive);	// uses the endpoint just as last host is active proxy directly
						Restart(serverOffset);
						WriteCommand(command);
						info.Response = ReadResponse(FtpResponse.CodeNone);
						if (info.Response.Group != FtpResponse.GroupPreliminary && info.Response.Group != FtpResponse.GroupComplete) throw new FtpException(info.Response.Clone() );
						data.Accept();
						SetTransferState(_data.State);
					}

					// there can be more FTP messages after transfer
					FtpAbortException abortException = null;
					// From here on, an abort raised by ReadResponse is caught and handled below
					// instead of escaping.
					try 
					{
						// After a preliminary reply, the completion reply is awaited while
						// ReadResponse keeps pumping data.
						if (info.Response.Group == FtpResponse.GroupPreliminary) 
						{
							// STOU names the stored file in its preliminary reply ("150 FILE: name"), so that reply is the one kept
							FtpResponse preliminary = (command == "STOU") ? info.Response.Clone() : null;
							// Cleared before the read, so that if the read is aborted a null here
							// tells the recovery code that the final reply never arrived.
							info.Response = null;
							info.Response = ReadResponse(FtpResponse.CodeComplete);
							if (preliminary != null) info.Response = preliminary;
						}
						// Drains any data still pending after the completion reply. A negative
						// count ends the loop, a positive one restarts the timeout and reports
						// progress, and a zero runs the timeout check.
						while (true) 
						{
							int transferred = data.Transfer();
							if (transferred < 0) break;
							if (transferred > 0) 
							{
								this.ResetTimeout();
								this.OnTransferProgress(_data.Length, transferred);
							} 
							else 
							{
								CheckTimeout();
							}
						}
						// The byte count comes from the data object, so it counts only what moved
						// over the data connection.
						info.Length = data.Length;
						return info;
					}
					catch(FtpAbortException ex) 
					{
						abortException = ex;
					}

					// With the final reply already in hand, nothing more is expected on the
					// control connection, and the abort is reported together with the bytes moved
					// so far.
					if (info.Response != null) throw new FtpException(abortException, data.Length);

					// one more response should arrive.. most likely for immediate close. But the control socket might be closed...
					switch (_transferState) 
					{
						// Closing the upload's data connection ends the file for the server. Its
						// completion reply is then read before the abort is reported.
						case FtpTransferState.Uploading :
							// this should be quite safe for sending
							data.Dispose();
							_data = null;
							ReadResponse(FtpResponse.CodeComplete);
							throw new FtpException(abortException, data.Length);
						// A download cannot simply stop, because the server keeps sending. The
						// control connection is asked to abort (its argument is false for
						// HttpUpgrade). The ABOR notice is raised by hand here because the command
						// does not pass through WriteCommand.
						case FtpTransferState.Downloading :
							// try to gracefully abort download by sending ABOR and cleaning the channel
							_control.Abort(_activeProxy.Type != FtpProxyType.HttpUpgrade);	// for HttpUpgrade transfer connection is not being cleaned
							this.OnCommandSent(new FtpCommandSentEventArgs("ABOR"));
							bool timedOut = false;
							bool cleanUp = false;
							FtpException exReply = null;
							try 
							{
								// A reply outside the aborted group means one more reply is still
								// due, so the state goes back to Reading and cleanUp is set.
								if (this.ReadResponse(FtpResponse.CodeNone).Group != FtpResponse.GroupAborted)
								{
									// datacon might review some additional response(s), but we are done reading downloaded data
									cleanUp = true;

									this.SetState(FtpState.Reading);
								}
							}
							catch(FtpException ex)
							{
								exReply = ex;
							}
							// Any failure other than a timeout ends the transfer with that error
							// and the byte count. A timeout is only noted, and the code goes on.
							if (exReply != null) 
							{
								if (exReply.Status != FtpExceptionStatus.Timeout) 
								{
									throw new FtpException(exReply, data.Length);
								} 
								timedOut = true;
							}

							// on timeout let once more try to consume the data
							if (timedOut || cleanUp)
							{
								// The data connection is dropped and one more reply is read, with
								// a further timeout ignored. On the cleanUp path the abort is then
								// reported.
								data.Dispose();
								_data = null;
								try 
								{
									this.ReadResponse(FtpResponse.CodeNone);
								}
								catch(FtpException ex)
								{
									if (ex.Status != FtpExceptionStatus.Timeout)
									{
										throw ex;
									}
								}

								// we must have better reason to report abort since this is consider as one
								if (cleanUp) throw new FtpException(abortException, data.Length);
							}

							// On the remaining paths (an aborted-group reply, or a timeout without
							// cleanUp) the state returns to Reading, and a completion reply is
							// awaited.
							exReply = null;
							this.SetState(FtpState.Reading);
							try 
							{
								this.ReadResponse(FtpResponse.CodeComplete);
							}
							catch(FtpException ex) 
							{
								exReply = ex;
							}
							if (exReply != null) 
							{
								// A protocol error is tolerated only when it is code 500 and its
								// description contains "BOR". Any other protocol error ends the
								// transfer with that error.
								if (exReply.Status == FtpExceptionStatus.ProtocolError) 
								{
									if (exReply.Response.Code != 500 || exReply.Response.Description.IndexOf("BOR") < 0) 
									{
										// stop the data-control event log
										throw new FtpException(exReply, data.Length);
									}
								} 
								else if (exReply.Status == FtpExceptionStatus.Timeout) 
								{
									// On a timeout with no control connection left, there is
									// nothing to recover and the timeout is reported.
									if (this._control == null) 
									{
										throw new FtpException(exReply, data.Length);
									}
									// ResetControl will send an empty notification - which is good news.. something is heard
									info.Response = this._control.GetPartialResponse();
									if (info.Response.Group != FtpResponse.GroupNone && info.Response.Group != FtpResponse.GroupComplete) 
									{
										// stop the data-control event log
										throw new FtpException(exReply, data.Length);
									}
									this._control.Reset();
									SetState(FtpState.Ready);
								} 
								else 
								{
									throw new FtpException(exReply, data.Length);
								}
							}
							// The recovered connection is kept. Only the data side is closed, and
							// the abort is reported with the bytes moved.
							data.Dispose();
							_data = null;
							throw new FtpException(abortException, data.Length);
						default :
							// An abort arriving when the transfer state is neither Uploading nor
							// Downloading cannot be recovered, and raises InvalidTransfer.
							throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "InvalidTransfer"));
					}
				}
				catch (SocketException ex)
				{
					// Socket failures during setup (PASV, PORT, connect, accept) are reported as
					// SocketError.
					throw new FtpException(ex.Message, ex, FtpExceptionStatus.SocketError);
				}
				catch (ProxySocketException ex)
				{
					// Proxy failures are mapped the same way as in Connect.
					FtpExceptionStatus status;
					switch(ex.Status) {
                        case ProxySocketExceptionStatus.ConnectFailure:
							status = FtpExceptionStatus.ConnectFailure;
							break;
                        case ProxySocketExceptionStatus.ConnectionClosed:
							status = FtpExceptionStatus.ConnectionClosed;
							break;
                        case ProxySocketExceptionStatus.NameResolutionFailure:
							status = FtpExceptionStatus.NameResolutionFailure;
							break;
                        case ProxySocketExceptionStatus.ProxyNameResolutionFailure:
							status = FtpExceptionStatus.ProxyNameResolutionFailure;
							break;
						default:
							status = FtpExceptionStatus.SocketError;
							break;
					}
					throw new FtpException(ex.Message, ex, status);
				}
			}
			finally 
			{
				// Always runs: the data connection is disposed even if a recovery path already did
				// so, _data is cleared so later replies pump nothing, and the transfer state
				// returns to None.
				this._data = null;
				data.Dispose();
				SetTransferState( FtpTransferState.None );
			}
		}


		/// <summary>
		/// Releases the lock taken by Lock. Calling it without the lock throws NotLocked. The
		/// watchdog reference from Abort is dropped on every release.
		/// </summary>
		private void Unlock()
		{
			lock (_sync) 
			{
				if (!_sync._locked) throw new InvalidOperationException(Messages.GetString(typeof(FtpStrings), "NotLocked"));

				_timer = null;
				// The async worker's own nested release, recognisable because its nesting
				// permission is used up. The async bookkeeping is cleared, but _locked stays true
				// so that the End call still owns the lock. EndAsync's Unlock then finds _async
				// false and releases it.
				if (_sync._async && !_sync._asyncCanLock) 
				{
					// desperate emergency unlock!
					_sync._aborting = false;
					_sync._async = false;
					_asyncThread = null;
					_asyncMethod = FtpMethod.Disconnect;
					return;
				} 
				// The async operation never nested, so the permission is still unused. The
				// bookkeeping is cleared and the lock released in one step.
				if (_sync._asyncCanLock) 
				{
					_sync._async = false;
					_asyncThread = null;
					_asyncMethod = FtpMethod.Disconnect;
					_sync._asyncCanLock = false;
				}
				_sync._locked = false;
				// A connection that was torn down (for example by Reset) is confirmed as
				// Disconnected at release.
				if (_control != null) return;
				SetState(FtpState.Disconnected);
			}
		}


		/// <summary>
		/// Shared upload routine behind STOR, APPE and STOU. It validates the arguments again,
		/// builds the command line, picks the uploader and runs Transfer under the lock.
		/// </summary>
		private TransferInfo UploadFile(string command, string remotePath, Stream sourceStream, long remoteOffset, long length)
		{
			if (command == null) throw new ArgumentNullException("command");
			if (command.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentZeroLengthCommand"), "command");

			// Only STOU may have no remote path, because the server chooses the name.
			if (remotePath == null) 
			{
				if (command != "STOU") 
				{
					throw new ArgumentNullException("remotePath", Messages.GetString("ArgumentNullPath"));
				}
			} 
			else 
			{
				if (remotePath.IndexOfAny(InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "remotePath");
				if (remotePath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "remotePath");
			}

			if (sourceStream == null) throw new ArgumentNullException("sourceStream", Messages.GetString("ArgumentNullStream"));

			if (remoteOffset < 0) throw new ArgumentOutOfRangeException("remoteOffset");
			if (length < -1) throw new ArgumentOutOfRangeException("length");

			// STOU is sent bare. Every other command gets a space and the path, for example "STOR
			// a.txt".
			if (command != "STOU") command += " " + remotePath;
			Lock();
			try 
			{
				FtpData data;
				// A length of 0 or more selects FtpDataUploadLength, which sends at most that many
				// bytes. A length of -1 selects FtpDataUpload, which sends until the stream ends.
				if (length >= 0)
				{
					data = new FtpDataUploadLength(this, sourceStream, length);
				}
				else
				{
					data = new FtpDataUpload(this, sourceStream);
				}
				return Transfer(command, data, remoteOffset);
			}
			finally
			{
				Unlock();
			}
		}



		/// <summary>
		/// Opens the local file for reading, moves to localOffset, and hands the stream to the
		/// stream overload. The file is closed afterwards even if the upload fails.
		/// </summary>
		private TransferInfo UploadFile(string command, string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			if (localPath == null) throw new ArgumentNullException("localPath", Messages.GetString("ArgumentNullPath"));
			if (localPath.IndexOfAny(System.IO.Path.InvalidPathChars) >= 0) throw new ArgumentException(Messages.GetString("ArgumentIllegalPath"), "localPath");
			if (localPath.Length == 0) throw new ArgumentException(Messages.GetString("ArgumentEmptyPath"), "localPath");

			if (localOffset < 0) throw new ArgumentOutOfRangeException("localOffset");

			FileStream inputStream = null;
			try 
			{
				inputStream = File.OpenRead(localPath);
				if (localOffset > 0) 
				{
					// The offset is measured from the start of the file. For example, 2048 skips
					// the first 2048 bytes.
					inputStream.Seek(localOffset, SeekOrigin.Begin);
				}
				return UploadFile(command, remotePath, inputStream, remoteOffset, length);
			}
			finally
			{
				if (inputStream != null) inputStream.Close();
			}
		}

		/// <summary>   
		/// Checks remote file existence.
		/// </summary>
		/// <param name="RemoteFileName">A remote FTP path of the file to check.</param>
		/// <returns>True if file exists.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public bool FileExists(string RemoteFileName) {
			// Checks only the current working directory, using a full "LIST -al". The argument is
			// compared by exact, case-sensitive equality with each file item's Name, so a value
			// containing a directory part matches only an identical listed name.
			IEnumerator Iter = this.GetList().GetEnumerator();
			while (Iter.MoveNext()) {
				FtpItem Curr = (FtpItem) Iter.Current;
				if (Curr.IsFile && RemoteFileName == Curr.Name) return true;
			}
			return false;
		}

		/// <summary>   
		/// Checks remote directory existence.
		/// </summary>
		/// <param name="RemoteDirectoryName">A remote FTP name or path of the directory to check.</param>
		/// <returns>True if directory exists.</returns>
		/// <seealso cref="Ftp.Disconnect">Closes the FTP connection.</seealso>
		public bool DirectoryExists(string RemoteDirectoryName) {
			// Same scan as FileExists, but only directory items can match.
			IEnumerator Iter = this.GetList().GetEnumerator();
			while (Iter.MoveNext()) {
				FtpItem Curr = (FtpItem) Iter.Current;
				if (Curr.IsDirectory && RemoteDirectoryName == Curr.Name) return true;
			}
			return false;
		}

		
		/// <summary>
		/// Polls the result every 10 ms. CheckTimeout can throw from here, and for an async
		/// operation that happens only when an abort runs past its limit.
		/// </summary>
		internal void WaitForCompletion(IAsyncResult result)
		{
			while (!result.IsCompleted)
			{
				this.CheckTimeout();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Requires Ready or Processing, because only those states may move to Sending. A command
		/// sent while a reply is still pending (Reading) is therefore rejected. For example, "CWD
		/// pub" is written as the bytes of "CWD pub\r\n" in the configured Encoding, and the state
		/// is left at Reading for the reply.
		/// </summary>
		private void WriteCommand(string command)
		{
			try
			{
				SetState(FtpState.Sending);
				this.ResetTimeout();
				byte[] cmd = this.Encoding.GetBytes(command + "\r\n");
				_control.Write(cmd);
				// CommandSent is raised only after the bytes are written, so listeners never see a
				// command that failed to go out.
				OnCommandSent(new FtpCommandSentEventArgs(command));
				SetState(FtpState.Reading);
			}
			catch (SocketException ex)
			{
				// A failed write tears down the connection and reports SendFailure, or
				// ConnectionClosed when a proxy reports a closed connection.
				Reset();
				throw new FtpException(ex.Message, ex, FtpExceptionStatus.SendFailure);
			}
			catch (ProxySocketException ex)
			{
                Reset(); FtpExceptionStatus status;
				if (ex.Status == ProxySocketExceptionStatus.ConnectionClosed)
					status = FtpExceptionStatus.ConnectionClosed;
				else
					status = FtpExceptionStatus.SendFailure;
				throw new FtpException(ex.Message, ex, status);
			}
		}


		/// <summary>   
		/// Gets or sets the amount of time, in milliseconds, to wait for the server response after a user aborts an operation.
		/// </summary>
		/// <value>The time-out value, in milliseconds. The default is 3000.</value>
		public int AbortTimeout
		{
			get 
			{
				return _abortTimeout;
			}
			set 
			{
				// Values below -1 are rejected, and every other value under 1000 (including -1 and
				// 0) is raised to 1000. For example, 250 becomes 1000, so the abort limit can
				// never be switched off.
				if (value < -1) throw new ArgumentOutOfRangeException("value");
				if (value < 1000) value = 1000;
				// Goes through Lock, so changing the value while an operation runs throws Pending.
				Lock();
				_abortTimeout = value;
				Unlock();
			}
		}


		/// <summary>
		/// Null before the first Connect. After a successful Connect it is the blank, typed or
		/// cloned proxy that Connect chose for the live session.
		/// </summary>
		internal FtpProxy ActiveProxy
		{
			get
			{
				return _activeProxy;
			}
		}


		/// <summary>   
		/// Gets or sets the encoding specifying how filenames are translated between unicode and ascii.
		/// </summary>
		/// <value>The encoding used for filenames sent to and received from the server.</value>
		public Encoding Encoding
		{
			get 
			{
				return _encoding;
			}
			set 
			{
				// Null is refused, and the value is stored under the operation lock like the other
				// settings.
				if (value == null) throw new ArgumentNullException("value");
				Lock();
				_encoding = value;
				Unlock();
			}
		}		


		/// <summary>   
		/// Gets the network endpoint as an IP address and a port number of the control channel of this instance.
		/// </summary>
		/// <value>The network endpoint as an IP address and a port number of the control channel of this instance.</value>
		public EndPoint LocalEndPoint
		{
			get
			{
				// Reads from the control connection, so it is only meaningful while connected.
				return _control.LocalEndPoint;
			}
		}


		/// <summary>   
		/// Gets or sets a Boolean value that indicates if the data connection uses passive or active mode.
		/// </summary>
		/// <value>True for passive mode, false for active mode. The default is true.</value>
		public bool Passive
		{
			get 
			{
				return _passive;
			}
			set 
			{
				// Takes effect at the next transfer, because Transfer reads it when choosing PASV
				// or PORT.
				Lock();
				_passive = value;
				Unlock();
			}
		}


		/// <summary>   
		/// Gets or sets proxy for the connection.
		/// </summary>
		/// <value>The FtpProxy object defining the proxy for the connection.</value>
		public FtpProxy Proxy {
			get 
			{
				return _proxy; 
			}
			set 
			{
				// Only the next Connect looks at the new proxy. The live session keeps the copy
				// Connect made.
				if (value == null) throw new ArgumentNullException("value", Messages.GetString(typeof(FtpStrings), "ArgumentNullProxy" ));
				Lock();
				_proxy = value;
				Unlock();
			}
		}

		/// <summary>   
		///	Gets the network endpoint as an IP address and a port number of the control channel of this instance.
		/// </summary>
		/// <value>The network endpoint as an IP address and a port number of the control channel of this instance.</value>
		public EndPoint RemoteEndPoint
		{
			get
			{
				// StartPassive passes this endpoint to the PASV reply parser.
				return _control.RemoteEndPoint;
			}
		}


		/// <summary>   
		/// Gets the state of the FTP connection.
		/// </summary>
		/// <value>The state of the FTP connection.</value>
		public FtpState State
		{
			get 
			{
				// Read without the lock, so it may already be stale when a worker thread is
				// changing states.
				return _state;
			}
		}


		/// <summary>   
		/// Gets or sets the amount of time, in milliseconds, to wait for a response after each command and file transfer.
		/// </summary>
		/// <value>The default time-out value is in milliseconds. The default is 60000 milliseconds.</value>
		public int Timeout
		{
			get 
			{
				return _timeout;
			}
			set 
			{
				// Values below -1 are rejected. Zero and -1 are stored as -1, which disables the
				// regular check, and 1 to 999 are raised to 1000. For example, 0 becomes -1, 500
				// becomes 1000, and 90000 stays 90000.
				if (value < -1) throw new ArgumentOutOfRangeException("value");
                if (value < 1) value = -1;
                else if (value < 1000) 
					value = 1000;
				Lock();
				_timeout = value;
				Unlock();
			}
		}


		/// <summary>   
		/// Gets the status of the data connection.
		/// </summary>
		/// <value>The status of the data connection.</value>
		public FtpTransferState TransferState
		{
			get 
			{
				// None except during Transfer, where it follows the data object's direction.
				return _transferState;
			}
		}


		/// <summary>   
		/// Gets or sets the type of the transfer.
		/// </summary>
		/// <value>The type of data transfer. The type defines data representation. Default is FtpTransferType.Ascii.</value>
		public FtpTransferType TransferType
		{
			get 
			{
				// Read-only here. The value changes only through SetTransferType after the server
				// accepts TYPE.
				return _transferType;
			}
		}


		/// <summary>   
		/// Returns the version of this instance.
		/// </summary>
		/// <value>The <see cref="Version"/> of this instance.</value>
		public System.Version Version
		{
			get
			{
				// Reports the version of the assembly this class is compiled into.
				return Assembly.GetExecutingAssembly().GetName().Version;
			}
		}


		/// <summary>   
		/// Occurs when command is sent.
		/// </summary>
		public event FtpCommandSentEventHandler CommandSent;

		/// <summary>   
		/// Occurs when response is received.
		/// </summary>
		public event FtpResponseReadEventHandler ResponseRead;

		/// <summary>   
		/// Occurs when FTP client changes its state.
		/// </summary>
		public event FtpStateChangedEventHandler StateChanged;

		/// <summary>   
		/// Occurs periodically during transfers and indicates progress of the transfer.
		/// </summary>
		public event FtpTransferProgressEventHandler TransferProgress;

	};
}
