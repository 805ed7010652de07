using System;
using System.Threading;

namespace Sydavan.ClientMgt
{
	/// <summary>
    /// A one shot manual reset synchronization event differs from classing ManualResetEvents
    /// in that - Once set, the Event cannot be unset and once set, future attempts to 
    /// wait on the event will indicated that the event is signaled.
	/// </summary>
	internal class OneShotManualResetEvent : WaitHandle {
		
		ManualResetEvent mre = null;
		bool isSignaled	     = false;
		int waiters		     = 0;

		/// <summary>
		/// Determines whether the caller must wait on the event.		
		/// </summary>
		/// <returns>
		/// true
		///		If the caller must wait in order to gain access
		///     to the underlying resource that the event protects.
		/// false
		///		If the caller not wait.
		///		NOTE - In this case, waiters are NOT incremented and
		///			   the underlying ManualResetEvent CANNOT be closed
		///			   with a call to ReleaseWaiters() as is normally
		///			   done.
		/// </returns>
		private bool MustWait() {

			lock(this) {
				if (isSignaled) return false;

				// One more waiter
				waiters++;
			}
			return true;
		}

		/// <summary>
		/// Indicates that the waiter is no longer waiting on the event
		/// </summary>
		private void ReleaseWaiter() {
			lock(this) {
				--waiters;
				
				// Once we are signaled and no waiters
				// are outstanding, we may safely close
				// know that we will never be un-signaled.
				if (waiters == 0 && isSignaled) {
					Close();
				}
			}
		}

		protected override void Dispose(bool isExplicitDispose) {
			if (isExplicitDispose) {
				lock(this) {
					if (null !=  mre) {
						mre.Close();
					}
					mre	= null;
					// Marking it signaled makes later waits return true at once instead of using
					// the released mre.
					isSignaled = true;
				}
			}
			base.Dispose(isExplicitDispose);
		}


		/// <summary>
		/// Initializes a new instance of the OneShotManualResetEvent class 
		/// with a Boolean value indicating whether to set the 
		/// initial state to signaled.
		/// </summary>
		public OneShotManualResetEvent(bool isInitiallySignaled) {
			if (isInitiallySignaled) {
				isSignaled	= true;
				waiters		= 0;
				mre			= null;
			}
			else {
				isSignaled	= false;
				waiters		= 0;
				mre			= new ManualResetEvent(false);
			}
		}

		/// <summary>
		/// Sets the state of the event to signaled, 
		/// allowing one or more waiting threads to proceed.
		/// </summary>
		public bool Set() {
			lock(this) {
				if (isSignaled) return true;

				// Now in a signaled state.
				isSignaled = true;

				// Are we closed yet?
				if (waiters > 0) {
					// Waiters are blocked on mre, so it stays open and the last ReleaseWaiter
					// closes it. With no waiters it can close now, since later waits see
					// isSignaled and never touch mre.
					mre.Set();
				}
				else {
					Close();
				}					
			}
			return true;
		}

		/// <summary>
        /// Blocks the current thread until the current WaitHandle receives a signal,
		/// using a TimeSpan to measure the time interval.
		/// </summary>
		public override bool WaitOne(TimeSpan timeout, bool exitContext) {
			if (MustWait()) {
				try {
					// mre is still open here because this waiter was counted before any signal,
					// and closing only happens once the count is back to zero.
					return mre.WaitOne(timeout, exitContext);
				}
				finally {
					// In finally so a timeout or exception still drops the count; otherwise the
					// event would never be closed.
					ReleaseWaiter();
				}
			}
			return true;
		}

		/// <summary>
        /// Blocks the current thread until the current instance receives a signal, 
        /// using a 32-bit signed integer to measure the time interval.
		/// </summary>
		public override bool WaitOne(int millisecondsTimeout, bool exitContext) {
			if (MustWait()) {
				try {
					return mre.WaitOne(millisecondsTimeout, exitContext);
				}
				finally {
					ReleaseWaiter();
				}
			}
			return true;
		}

		/// <summary>
		/// Blocks the current thread until the current instance receives a signal.
		/// </summary>
		public override bool WaitOne() {
			if (MustWait()) {
				try {
					return mre.WaitOne();
				}
				finally {
					ReleaseWaiter();
				}
			}
			return true;
		}

		/// <summary>
        /// Gets the native operating system handle.
		/// </summary>			
		public override IntPtr Handle {
			get {
				lock(this) {
					if (null != mre) {
						return mre.Handle;
					}
					// No native handle exists when the event was created signaled or after it has
					// closed.
					return WaitHandle.InvalidHandle;
				}
			}
		}
	}
}
