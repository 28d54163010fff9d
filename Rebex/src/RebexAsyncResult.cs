using System;
using System.Reflection;
using System.Threading;

namespace Rebex
{
	/// <summary>
	/// Runs a public method of its owner on its own thread, for the Begin/End pairs of Ftp and
	/// FtpWebRequest.
	/// </summary>
	internal class RebexAsyncResult : IAsyncResult
	{
		private AsyncCallback _callback;
		private bool _completed;
		private bool _endCalled;
		private string _method;
		private object _owner;
		private object[] _parameters;
		private ManualResetEvent _resetEvent;
		private object _result;
		private object _state;
		private Thread _thread;

		/// <summary>
		/// The thread is made but not started; the caller starts it.
		/// </summary>
		public RebexAsyncResult(object owner, string method, AsyncCallback callback, object state, params object[] parameters)
		{
			_owner = owner;
			_method = method;
			_callback = callback;
			_state = state;
			_parameters = parameters;
			_resetEvent = new ManualResetEvent(false);
			_thread = new Thread(new ThreadStart(Run));
			_thread.IsBackground = true;
		}

		/// <summary>
		/// Calls the method. Its return value, or the exception it threw, is kept for Finish.
		/// </summary>
		private void Run()
		{
			try
			{
				_result = _owner.GetType().InvokeMember(_method,
					BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
					null, _owner, _parameters);
			}
			catch (Exception e)
			{
				TargetInvocationException te = e as TargetInvocationException;
				_result = (te != null && te.InnerException != null) ? te.InnerException : e;
				// An aborted call still completes, so that End reports the abort.
				if (e is ThreadAbortException || _result is ThreadAbortException)
					Thread.ResetAbort();
			}

			_completed = true;
			_resetEvent.Set();

			if (_callback != null)
				_callback(this);
		}

		/// <summary>
		/// Waits for the call and returns its value, or the exception object for the caller to
		/// throw. Only the owner's End call for the same method may finish it, and only once.
		/// </summary>
		public object Finish(object owner, string method)
		{
			if (owner != _owner || method != _method)
				throw new ArgumentException(Messages.GetString("InvalidEndCall", method));

			lock (this)
			{
				if (_endCalled)
					throw new InvalidOperationException(Messages.GetString("EndAlreadyCalled", method));
				_endCalled = true;
			}

			_resetEvent.WaitOne();
			return _result;
		}

		/// <summary>
		/// Gets the user-assigned state.
		/// </summary>
		public object AsyncState
		{
			get { return _state; }
		}

		/// <summary>
		/// Gets the wait handle, signalled when the call has completed.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get { return _resetEvent; }
		}

		/// <summary>
		/// Gets always false.
		/// </summary>
		public bool CompletedSynchronously
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether the call has completed.
		/// </summary>
		public bool IsCompleted
		{
			get { return _completed; }
		}

		/// <summary>
		/// Gets the thread that runs the call.
		/// </summary>
		public Thread Thread
		{
			get { return _thread; }
		}
	}
}
