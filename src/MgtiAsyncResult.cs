/*
 * Implements IAsyncResult for one asynchronous operation. It carries the caller's state object, a
 * completion flag, and either a result or an exception stored by whoever finishes the work. A wait
 * handle is made only when a caller asks for one. SetComplete marks completion and signals that
 * handle if it already exists. Both steps take the same lock, so a handle made after completion
 * starts signaled and a handle made before it is set.
 */
using System;
using System.Threading;

namespace Sydavan.ClientMgt
{
    internal class MgtiAsyncResult : IAsyncResult
    {
        private Object _asyncState;
        private OneShotManualResetEvent _waitHandle; 
        private bool _completedSynchronously;
        private bool _isCompleted;

        // Exception / Result
        private Exception _exception;
        private Object _result;

	    public MgtiAsyncResult(Object asyncState) {
			_asyncState				= asyncState;
			_completedSynchronously = false;
		    _isCompleted            = false;
			_waitHandle				= null;
 
			// Null state
			_exception				= null;
			_result					= null;
		}

	    public virtual Object AsyncState {
		    get {
			    return (_asyncState);
		    }
	    }

        public virtual WaitHandle AsyncWaitHandle 
        {
		    get 
            {
                if (null == _waitHandle) 
                {
                    lock(this) 
                    {
                        if (null == _waitHandle) 
                        {
                            // Seeding the event with _isCompleted, read under the lock shared with
                            // SetComplete, means a caller arriving after completion gets a handle
                            // that is already signaled and never blocks on it.
                            _waitHandle = new OneShotManualResetEvent(_isCompleted);
                        }
                    }           
                }
			    return _waitHandle;
		    }
	    }

        // This will always return false, since we wrap the non-blocking
        // counterpart to the blocking call we are trying to model.
	    public virtual bool CompletedSynchronously
        {
            get 
            {
			    return (_completedSynchronously);
		    }
	    }

	    public virtual bool IsCompleted 
        {
		    get 
            {
			    return (_isCompleted);
		    }
	    }

        // Exception / Result access
        public Exception Exception {
            get {
                return (_exception);
            }

            set { 
                _exception = value;
            }
        }

        /// <summary>
        /// Result and Exception are plain fields with no lock or completion check, so either one
        /// read before IsCompleted is true can still be null.
        /// </summary>
        public Object Result {
            get {
                return (_result);
            }

            set {
                _result = value;
            }
        }
          
        public void SetComplete()
        {
            lock (this)
            {
                _isCompleted = true;

                // Wake any waiters if we created a WaitHandle
                if (null != _waitHandle) {
                    _waitHandle.Set();
                }
            }            
        }
	}
}
