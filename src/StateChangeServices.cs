using System;
using System.Threading;

namespace Sydavan.ClientMgt
{
	/// <summary> 
	/// Handles the background state monitoring thread, and handles all user-callback invocation resulting from
	/// state changes in store or remote stores.
	/// </summary>
	/// 
	/// This class is a Singleton, although there is no class constructor that requires that it be a
	/// singleton, per se.  However, the SYDAVAN Management Infrastructure only allows one open
	/// connection to the client, so the StateChangeServices class is really a singleton
	/// by accident.
	/// 
	internal class StateChangeServices : AsyncServices
	{
		private static StateChangeServices _instance = null;

		// Whether the local host is currently known to be unavailable
		private bool localHostUnavailable;

		/// <summary>
		/// Gets notified in whenever the local host becomes malfunctioning or
		/// available again (local host unavailability is signified by the 
		/// StateServerErrors CANT_OPEN).
		/// </summary>
		/// <param name="status">StateServerErrors status indicating either
		/// OK or CANT_OPEN.</param>
		internal void UpdateLocalHostStatus(int status)
		{
			// Any status other than CANT_OPEN counts as available.
			bool localHostUnavailable = (status == (int)StateServerErrors.CANT_OPEN);

			Monitor.Enter(this);
			try
			{
				// Handlers run while this instance is locked, so notifications never overlap. The
				// flag is stored only after the handlers return, so if one throws, the same status
				// raises the event again next time.
				if (localHostUnavailable != this.localHostUnavailable)
				{
					// Status has changed -- notify listening observers
					LocalHostAvailabilityChangedHandler eventDelegate = null;
					eventDelegate = LocalHostAvailabilityChanged;
					if (eventDelegate != null)
					{
						eventDelegate(localHostUnavailable);
					}

					// Remember the currently unavailability status.
					this.localHostUnavailable = localHostUnavailable;
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Instantiates (if necessary) the singleton object and returns it.
		/// </summary>
		/// <returns>The singleton instance of the SYDAVANClientMgmt object.</returns>
		public static StateChangeServices Instance
		{
			get
			{
				// Double-checked creation locked on the type, so concurrent first calls create one
				// instance.
				if (_instance == null)
				{
					Monitor.Enter(typeof(StateChangeServices));
					try
					{
						if (_instance == null)
						{
							_instance = new StateChangeServices();
						}
					}
					finally
					{
						Monitor.Exit(typeof(StateChangeServices));
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// Instantiates a new StateChangeServices object.
		/// </summary>
		private StateChangeServices()
		{
			// Starts as available, so a first OK report raises nothing and a first CANT_OPEN
			// raises the event.
			this.localHostUnavailable = false;
		}

        public event LocalHostAvailabilityChangedHandler LocalHostAvailabilityChanged;
        
        /// <summary>
		/// Raises the LocalHostAvailabilityChanged event.
		/// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_LocalHostAvailabilityChanged(bool isUnavailable)
        {
            // The local copy guards against the last handler being removed between the check and
            // the call.
            LocalHostAvailabilityChangedHandler eventDelegate = LocalHostAvailabilityChanged;
            if (eventDelegate != null)
                eventDelegate(isUnavailable);
        }
        
        /// <summary>
		/// Instantiates a new WaitForHostChangeWorkItem object and queues it for execution.  Calls the callback functions for any observers listening on the specified host.
		/// </summary>
		/// <param name="host_id">The host which we are listening to for changes</param>
		/// <param name="callback">The user-provided AsyncCallback delegate to call when a change is detected.  This callback is called once for every change.</param>
		/// <param name="asyncState">An extra object provided by the caller to hold user-defined information</param>
		/// <returns>An IAsyncResult that gets populated after the wait for host change operation has completed.</returns>
		public IAsyncResult BeginWaitForHostChange(uint host_id, AsyncCallback callback, object asyncState)
		{
			WaitForHostChangeWorkItem workItem = null;

			// Returns the work item's result so the caller can pass it to EndWaitForHostChange.
			workItem = new WaitForHostChangeWorkItem(host_id, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}


		/// <summary>
		/// Finishes a BeginWaitForHostChange operation.
		/// </summary>
		/// <param name="asyncResult">The IAsyncResult representing the pending operation.</param>
		public void EndWaitForHostChange(IAsyncResult asyncResult)
		{
			WaitToComplete(asyncResult);
		}
	}
}
