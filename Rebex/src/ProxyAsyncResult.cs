using System;
using System.Net.Sockets;
using System.Threading;

namespace Rebex
{
	/// <summary>
	/// Internal class to implement async operations.
	/// </summary>
	internal class ProxyAsyncResult : IAsyncResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProxyAsyncResult"/> class. 
		/// </summary>
		public ProxyAsyncResult(object asyncObject, string method, AsyncCallback callback, object state)
		{
			_result = null;
			_error = null;
			_completed = false;
			_endCalled = false;
			// Manual-reset, so once set it stays signalled and releases every waiter.
			_resetEvent = new ManualResetEvent(false);
				
			_asyncObject = asyncObject;
			_callback = callback;
			_stateObject = state;
			_method = method;
		}

		/// <summary>
		/// Ends this operation.
		/// </summary>
		public object End(string method)
		{
			// End may be called only once, and throws the operation's error. It does not wait,
			// so callers wait first, as ProxyBase.End does.
			if(_endCalled)
				throw new InvalidOperationException(Messages.GetString("EndAlreadyCalled", method));
				
			_endCalled = true;
			if(_error != null)
				throw _error;
			return _result;
		}

		/// <summary>
		/// Finishes the operation.
		/// </summary>
		public void Finish()
		{
			// Completion is marked before the event and the callback, so the callback already sees
			// IsCompleted true.
			_completed = true;
			_resetEvent.Set();
			
			if (_callback != null)
				_callback(this);
		}

		/// <summary>
		/// Sets an error.
		/// </summary>
		/// <param name="error"></param>
		public void SetError(Exception error)
		{
			// SetError and SetResult each clear the other's field, so the last call wins.
			_result = null;
			_error = error;
		}

		/// <summary>
		/// Sets the result.
		/// </summary>
		/// <param name="result"></param>
		public void SetResult(object result)
		{
			_result = result;
			_error = null;
		}


		/// <summary>
		/// Waits for the operation to complete.
		/// </summary>
		public void Wait()
		{
			Wait(this);
		}

		/// <summary>
		/// Waits for the operation to complete.
		/// </summary>
		/// <param name="result"></param>
		public static void Wait(IAsyncResult result)
		{
			// Polls IsCompleted every millisecond instead of blocking on the wait handle.
			while (!result.IsCompleted)
				Thread.Sleep(1);
		}

		/// <summary>
		/// Waits for the operation to complete, or for the timeout to elapse.
		/// </summary>
		/// <param name="timeout"></param>
		/// <returns>Returns whether the operation completed (true) or not (false).</returns>
		public bool Wait(int timeout)
		{
			return Wait(this, timeout);
		}

		/// <summary>
		/// Waits for the operation to complete, or for the timeout to elapse.
		/// </summary>
		/// <param name="result"></param>
		/// <param name="timeout"></param>
		/// <returns>Returns whether the operation completed (true) or not (false).</returns>
		public static bool Wait(IAsyncResult result, int timeout)
		{
			long ts;
			// Deadline in ticks, e.g. 500 ms -> now + 5,000,000 ticks. A timeout of 0 or less sets
			// no deadline and waits until completion.
			if (timeout > 0)
				ts = DateTime.Now.Ticks + (timeout * TimeSpan.TicksPerMillisecond);
			else
				ts = long.MaxValue;

			while (!result.IsCompleted)
			{
				if (timeout >= 0 && DateTime.Now.Ticks > ts)
					return false;
				Thread.Sleep(1);
			}

			return true;
		}


		/// <summary>
		/// Gets the asynchronous object.
		/// </summary>
		public object AsyncObject
		{
			get { return _asyncObject; }
		}

		/// <summary>
		/// Gets the user-assigned state.
		/// </summary>
		public object AsyncState
		{
			get { return _stateObject; }
		}

		/// <summary>
		/// Gets the wait handle.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get { return _resetEvent; }
		}

		/// <summary>
		/// Gets the async callback method.
		/// </summary>
		public AsyncCallback Callback
		{
			get { return _callback; }
		}

		/// <summary>
		/// Gets always false.
		/// </summary>
		public bool CompletedSynchronously
		{
			get { return false; }
		}

		/// <summary>
		/// Gets whether the operation has completed or not.
		/// </summary>
		public bool IsCompleted
		{
			get { return _completed; }
		}

		/// <summary>
		/// Gets the name of the method.
		/// </summary>
		public string Method
		{
			get { return _method; }
		}
		

		//the object that initiated the operation
		private	object _asyncObject;

		//the callback method to invoke
		private	AsyncCallback _callback;

		//operation has completed
		private bool _completed;

		//EndXXX has been called
		private bool _endCalled;
		
		//stores the operation error
		private Exception _error;

		//the name of the method this async result is associated with
		private string _method;

		//used to signal the completion of the operation
		private ManualResetEvent _resetEvent;

		//will store a result of the operation (when successful) 
		private	object _result;

		//the user defined state
		private	object _stateObject;
      }
}
