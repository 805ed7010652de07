using System;
using System.Threading;
using System.Collections;
using System.Reflection;

namespace Sydavan.ClientMgt
{
	/**********
	 * AsyncServices
	 **********/
	internal class AsyncServices
	{
		/// <summary>
		/// Shared by every instance so that Climgt_init runs once per process, whichever instance
		/// is created first.
		/// </summary>
		static bool isCliMgtInitialized = false;

		WorkItemQueue workQueue = new WorkItemQueue();
		/// <summary>
		/// Changed only while holding workQueue.SyncRoot. It is true from the first enqueue until a
		/// worker finds the queue empty, so only one ProcessQueue drains the queue at a time.
		/// </summary>
		bool workerThreadRunning = false;


		void ProcessQueue(object ignored) 
		{
			WorkItem workItem = null;
			WorkItem equivalentWorkItem = null;

			// take the next work item off the queue 
			Monitor.Enter(workQueue.SyncRoot);
			try
			{
				if (workQueue.Count > 0)
					workItem = (WorkItem)workQueue.Dequeue();
			}
			finally
			{
				Monitor.Exit(workQueue.SyncRoot);
			}

			//
			// At this point this method is running because some thread
			// hung an item on the queue and called QueueUserWorkItem,
			// but we might as well continue executing items on the queue as
			// long as we can find some.
			//
			while (workItem != null)
			{
				// 
				// run the work item
				//
				try
				{
					workItem.DoWork();
				}
				catch (Exception x)
				{
					// The exception is stored rather than rethrown because this runs on a pool
					// thread, where nothing could catch it. WaitToComplete rethrows it to the
					// caller.
					workItem.AsyncResult.Exception = x;
					Utility.DbgTrace("DoWork in {0} failed: {1}", this, x);
				}

				// 
				// set the complete flag and call the user's callback if any
				//
				workItem.AsyncResult.SetComplete();
				Utility.FireEvent(workItem.Callback, workItem.AsyncResult);

				//
				// the equivalent work items queued behind this one share its outcome
				//
				equivalentWorkItem = workItem.NextEquivalentWorkItem();
				// Each item in this chain copies the first item's Result and Exception and
				// completes. DoWork is not called for it.
				while (equivalentWorkItem != null)
				{
					equivalentWorkItem.AsyncResult.Result = workItem.AsyncResult.Result;
					equivalentWorkItem.AsyncResult.Exception = workItem.AsyncResult.Exception;
					equivalentWorkItem.AsyncResult.SetComplete();
					Utility.FireEvent(equivalentWorkItem.Callback, equivalentWorkItem.AsyncResult);
					equivalentWorkItem = equivalentWorkItem.NextEquivalentWorkItem();
				}


				//
				// Remove another item from the queue, quit if no more
				//
				Monitor.Enter(workQueue.SyncRoot);
				try
				{
					if (workQueue.Count > 0)
						workItem = (WorkItem)workQueue.Dequeue();
					else
					{
						workItem = null;
						// The flag is cleared in the same lock hold that found the queue empty. A
						// QueueWorkItem that enqueues just afterwards therefore sees false and
						// starts a new worker, so no item is left unserved.
						workerThreadRunning = false;
					}
				}
				finally
				{
					Monitor.Exit(workQueue.SyncRoot);
				}
			}
		}

		protected AsyncServices()
		{
			// The unlocked test skips the lock once initialization is done. The second test inside
			// the lock stops two concurrent first constructors from both calling Climgt_init.
			if (!isCliMgtInitialized)
			{
				Monitor.Enter(typeof(AsyncServices));
				try
				{
					if (!isCliMgtInitialized)
					{
                        CLIMGT_Interop.Climgt_init();
						isCliMgtInitialized = true;
					}
				}
				finally
				{
					Monitor.Exit(typeof(AsyncServices));
				}
			}
		}


		protected void QueueWorkItem(WorkItem workItem)
		{
			bool callQueueUserItem = false;

			Monitor.Enter(workQueue.SyncRoot);
			try
			{
				//
				// If there is a worker thread that is already processing items,
				// do not call QueueUserWorkItem because the item will be handled
				// by the next pass through event the work loop
				//
				if (workerThreadRunning)
					callQueueUserItem = false;
				else
					callQueueUserItem = true;
				// Set while still holding the lock, so a worker cannot clear it between this
				// enqueue and the decision made above.
				workerThreadRunning = true;
				workQueue.Enqueue(workItem);
			}
			finally
			{
				Monitor.Exit(workQueue.SyncRoot);
			}

			//
			// If there currently is no worker thread running queue up one
			//
			if (callQueueUserItem)
				ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessQueue));
		}

		protected MgtiAsyncResult WaitToComplete(IAsyncResult asyncResult)
		{
			MgtiAsyncResult ar = null;

			// Make sure the original IAsyncResult came from this class
			if (asyncResult == null)
				throw new ArgumentNullException("asyncResult");
			if (!typeof(MgtiAsyncResult).IsAssignableFrom(asyncResult.GetType()))
				throw new ArgumentException("wrong Type", "asyncResult");
			ar = (MgtiAsyncResult)asyncResult;

			// Is the operation complete: if not wait for it to complete
			if (!ar.IsCompleted)
				ar.AsyncWaitHandle.WaitOne();

			// If an exception occurred while doing query, throw it 
			if (ar.Exception != null)
				throw ar.Exception;

			// if we got here we're all happy
			return (ar);
		}

		protected void FinalizeNow()
		{
			// SuppressFinalize comes first so that the runtime does not run the finalizer again
			// later. Invoking Object.Finalize through reflection dispatches virtually, so the
			// override runs now, on this thread.
			GC.SuppressFinalize(this);
			MethodInfo finalize = typeof(object).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic);
			finalize.Invoke(this, null);
		}
	}
}
