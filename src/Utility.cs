using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Collections;
using System.Reflection;

namespace Sydavan.ClientMgt
{
	/**********
	 * Utility
	 **********/
	internal partial class Utility
	{
		/**********
		 * For delegates in loop invocations which cannot be called in-line (for example they
		 * don't implement ICustomEventDispatch / they don't match the target form type), we call
		 * the delegate on a thread pool thread to prevent nesting of handler calling other
		 * handlers.
		 * Rather than creating a thread for each call, we use a threadpool thread and keep
		 * driving it as long as there is more items in the queue.
		 **********/

		static WaitCallback queuedWorkCallback = new WaitCallback(ExecQueuedWork);
		/// <summary>
		/// workQueue and workerActive are touched only under workQueue.SyncRoot. workerActive is
		/// true while one pool thread drains the queue, so queued handlers run one at a time in
		/// FIFO order.
		/// </summary>
		static Queue workQueue = new Queue(10);
		static bool workerActive = false;
    
		class FireAndForgetWorkItem
		{
			private Delegate	    delegate_;
			private object[]		args;

			public FireAndForgetWorkItem(Delegate delegate_, object[] args)
			{
				this.delegate_ = delegate_;

				this.args = args;
			}

			public void DoWork()
			{
				object target						= null;
				ICustomEventDispatch			target_form	= null;
				Type							delegate_type	= null;
				MethodInfo						method = null;
				// Every exception is caught here. One escaping would end ExecQueuedWork's loop
				// with workerActive still true, leaving later items with no drainer.
				try
				{
					target = delegate_.Target;
					if (target == null)
					{
						//
						// static method - invoke it directly
						//
						delegate_.DynamicInvoke(args);
						return;
					}
					method = delegate_.Method;
					delegate_type = method.DeclaringType;

					// The test uses the method's declaring type, so a handler declared on an
					// ICustomEventDispatch type goes through its target's Invoke.
					if (typeof(ICustomEventDispatch).IsAssignableFrom(delegate_type))
					{
						//
						// InvokeRequired == true && ICustomEventDispatch supported
						//
						target_form = (ICustomEventDispatch)target;
						target_form.Invoke(delegate_, args);
					}
					else
					{
						//
						// InvokeRequired == true && Target doesn't support ICustomEventDispatch,
						// just call directly
						//
						delegate_.DynamicInvoke(args);
					}
				}
				catch (ObjectDisposedException)
				{
					//
					// just ignore it - form is gone - we're outta here
					//
				}
				catch (ThreadAbortException)
				{
					//
					// just ignore it - form closed out from under us - we're outta here
					//				
				}
				catch (Exception e)
				{
					//
					// caution:
					// delegate_.Target is null when delegate_.Method is a static method whose
					// .DynamicInvoke() above threw, so only name its type when there is one
					//
					Debug.WriteLine("Executing delegate failed: " + 
						delegate_.Method.DeclaringType.FullName + "." +
						delegate_.Method.Name);
					Debug.WriteLine(e.ToString());
					if (delegate_.Target != null)
						Debug.WriteLine(delegate_.Target.GetType().FullName);
				}
			}
		}

		private static void ExecQueuedWork(object ignored)
		{
			FireAndForgetWorkItem fireItem = null;

			// take the next work item off the queue 
			fireItem = GetNextWorkItem();

			while (fireItem != null)
			{
				fireItem.DoWork();
				fireItem = GetNextWorkItem();
			}
		}

		private static FireAndForgetWorkItem GetNextWorkItem()
		{
			FireAndForgetWorkItem fireItem = null;

			Monitor.Enter(workQueue.SyncRoot);
			try
			{
				if (workQueue.Count > 0)
				{
					fireItem = (FireAndForgetWorkItem)workQueue.Dequeue();
				}
				else
				{
					// workerActive is cleared under the same lock as the emptiness test. An item
					// enqueued after this point therefore makes FireEvent start a new drainer.
					workerActive = false;
					fireItem = null;
				}
			}
			finally
			{
				Monitor.Exit(workQueue.SyncRoot);
			}

			return fireItem;
		}

		internal static void FireEvent(Delegate[] invocationList, object[] args)
		{
			Delegate				currDelegate = null;
			int						count;
			bool					queuedOne = false;
			object					currTarget = null;
			MethodInfo				method = null;
			Type					currType = null;
			ICustomEventDispatch	currDispatch = null;

			if (invocationList == null)
				return;

			queuedOne = false;
			// In-line handlers run before this returns and the rest run later, so handlers need
			// not run in invocation-list order.
			for (count = 0; count < invocationList.Length; count++)
			{
				currDelegate = invocationList[count];
				//
				// get target to determine if this is a member method
				//
				currTarget = currDelegate.Target;
				if (currTarget != null)
				{
					//
					// it is a member method - discover target type
					//
					method = currDelegate.Method;
					currType = method.DeclaringType;

					//
					// if this target supports our custom dispatch, and
					// its InvokeRequired is false, just call it in-line
					//
					if (typeof(ICustomEventDispatch).IsAssignableFrom(currType))
					{
						currDispatch = (ICustomEventDispatch)currTarget;
						if (!currDispatch.InvokeRequired)
						{
							try
							{
								currDelegate.DynamicInvoke(args);
							}
							catch (Exception e)
							{
								Debug.WriteLine("InLine FireEvent failed: " + e); // warning: this code depends on the definition of Object.ToString()
							}
							continue; // to the next count
						}
					}
				}

				lock (workQueue.SyncRoot)
				{
					try
					{
						// Only the first queued delegate of a call decides whether to start a
						// drainer. An active drainer will take these items; otherwise this call
						// must start one.
						if (!queuedOne)
						{
							//
							// first time queuing - determine if already queued
							//
							if (workerActive)
								queuedOne = false;
							else
								queuedOne = true;
							workerActive = true;
						}

						//
						// queue up a work item to handle this delegate
						//
						workQueue.Enqueue(new FireAndForgetWorkItem(currDelegate, args));
					}
					catch (Exception e)
					{
						Debug.WriteLine("FireEvent failed: " + e); // warning: this code depends on the definition of Object.ToString()
						//
						// this try/catch is here just to help with some debugging
						//
					}
				}
			}

			// The pool thread is requested outside the lock, at most once per call.
			if (queuedOne)
			{
				//
				// some work would block - give it to a thread pool thread to worry about
				//
				ThreadPool.QueueUserWorkItem(queuedWorkCallback);
			}
		}

		internal static void FireEvent(Delegate[] invocationList, object arg)
		{
			object[] fireArgs = null;

			fireArgs = new object[1];
			fireArgs[0] = arg;
			FireEvent(invocationList, fireArgs);
		}

		internal static void FireEvent(MulticastDelegate eventToFire, object arg)
		{
			if (eventToFire == null)
				return;
			FireEvent(eventToFire.GetInvocationList(), arg);
		}


		static internal void DbgTrace(string format, object param1, object param2, object param3)
		{
			DbgTrace(string.Format(format, param1, param2, param3));
		}

		static internal void DbgTrace(string format, object param1, object param2)
		{
			DbgTrace(string.Format(format, param1, param2));
		}

		static internal void DbgTrace(string format, object param1)
		{
			DbgTrace(string.Format(format, param1));
		}

		internal static IPAddress IPAddressFromUInt(uint ipAddr)
		{
			// Expects a host-order value with the first octet in the high byte. On a little-endian
			// host 0x0A000001 becomes 0x0100000A, which IPAddress reads low byte first as
			// 10.0.0.1. The mask removes the sign extension from widening to long.
			return new IPAddress(IPAddress.HostToNetworkOrder(unchecked((int)ipAddr)) & 0xFFFFFFFF);
		}

		internal static uint IPAddressToUInt(IPAddress ipAddress)
		{
			uint ip;

			if (ipAddress == null)
				throw new ArgumentNullException("ipAddress");

			// This is the inverse of IPAddressFromUInt: the network-order bytes come back with the
			// first octet in the high byte.
			ip = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ipAddress.GetAddressBytes(), 0));
			if (ip == 0)
				throw new ArgumentException("all-zero IP Address not allowed", "ipAddress");

			return ip;
		}
	}
}
