using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// The RemoteStore class is one of the core ClientMgt classes representing a 
    /// remote store that the host is connected to. Each instance of a RemoteStore
    /// describes the status of the connection from the local host to a remote one.
    /// </summary>
    /// <remarks>
    /// Developers are advised not to construct new instances of RemoteStore. A facility
    /// provided by the library through the RemoteStoreCollection class allows the 
    /// library user to receive notification of a new remote store being added through
    /// RemoteStoreAdded events.
    /// </remarks>
    public partial class RemoteStore : IRemoteStore
    {
        // events
        private RemoteStoreChangedEventHandler _remoteStoreStatusChanged;
        private RemoteStoreChangedEventHandler _remoteStoreStatisticsChanged;

        // remote store attributes
        private String					_name;
        private int 					_managementPort;
        private GatewayCollection		_gateways;
        private MGTI_REM_STORE_STATS	storeStats;

        private RemoteStoreChangedEventHandler _storeStatusHandler;
        private RemoteStoreChangedEventHandler _storeStatisticsHandler;

        /// <summary>
        /// The RemoteStoreStatusChanged event is fired anytime the 
        /// remote store configuration changes.
        /// </summary>
        public virtual event RemoteStoreChangedEventHandler RemoteStoreStatusChanged
        {
            add
            {
                RemoteStoreChangedEventHandler handler = null;
                RemoteStoreChangedEventHandler oldHandler = null;
                do
                {
                    // This is a lock-free add. It reads the current list, builds a new one, and
                    // swaps it in only if the field still holds what was read. Otherwise another
                    // thread changed the list and the loop retries. Combining with a null list
                    // returns value alone.
                    handler = _remoteStoreStatusChanged;
                    RemoteStoreChangedEventHandler newHandler = (RemoteStoreChangedEventHandler) System.Delegate.Combine (handler, value);
                    oldHandler = Interlocked.CompareExchange<RemoteStoreChangedEventHandler> (ref _remoteStoreStatusChanged, newHandler, handler);
                }
                while ((oldHandler != handler));
                return;
            }
            remove
            {
                RemoteStoreChangedEventHandler handler = null;
                RemoteStoreChangedEventHandler oldHandler = null;
                do
                {
                    handler = _remoteStoreStatusChanged;
                    // Removal uses the same retry loop. Remove returns null once the last handler
                    // is gone, which leaves the event with no subscribers.
                    RemoteStoreChangedEventHandler newHandler = (RemoteStoreChangedEventHandler) System.Delegate.Remove (handler, value);
                    oldHandler = Interlocked.CompareExchange<RemoteStoreChangedEventHandler> (ref _remoteStoreStatusChanged, newHandler, handler);
                }
                while ((oldHandler != handler));
                return;
            }
        }

        public virtual event RemoteStoreChangedEventHandler RemoteStoreStatisticsChanged
        {
            add
            {
                RemoteStoreChangedEventHandler handler = null;
                RemoteStoreChangedEventHandler oldHandler = null;
                do
                {
                    // The statistics handler list uses the same compare-and-swap pattern as
                    // RemoteStoreStatusChanged.
                    handler = _remoteStoreStatisticsChanged;
                    RemoteStoreChangedEventHandler newHandler = (RemoteStoreChangedEventHandler) System.Delegate.Combine (handler, value);
                    oldHandler = Interlocked.CompareExchange<RemoteStoreChangedEventHandler> (ref _remoteStoreStatisticsChanged, newHandler, handler);
                }
                while ((oldHandler != handler));
                return;
            }
            remove
            {
                RemoteStoreChangedEventHandler handler = null;
                RemoteStoreChangedEventHandler oldHandler = null;
                do
                {
                    handler = _remoteStoreStatisticsChanged;
                    // The loop retries until the removal is swapped in against an unchanged list.
                    RemoteStoreChangedEventHandler newHandler = (RemoteStoreChangedEventHandler) System.Delegate.Remove (handler, value);
                    oldHandler = Interlocked.CompareExchange<RemoteStoreChangedEventHandler> (ref _remoteStoreStatisticsChanged, newHandler, handler);
                }
                while ((oldHandler != handler));
                return;
            }
        }

        /// <summary>
        /// Constructs located remote store.
        /// </summary>
        /// <param name="name">Remote store name.</param>
        /// <exception cref="ConnectionFailedException">
        /// A communication error occured while constructing remote store.
        /// </exception>
        protected internal unsafe RemoteStore				(String name, MGTI_REM_STORE_INFO* storeInfo)
        {
            // The information comes from the caller, so no info query is made. Init still
            // refreshes the status with one blocking call.
            Init (name, storeInfo);
        }

        /// <summary>
        /// This is the callback for the refresh started by UpdateLocalStoreAvailability. No caller
        /// waits on it, so a failure in EndRefresh is dropped here. EndRefresh also raises the
        /// change events on this callback's thread.
        /// </summary>
        private void FinishUpdatingLocalStoreAvailability (IAsyncResult ar)
        {
            try
            {
                EndRefresh (ar);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refreshes the status of the remote store
        /// </summary>
        /// <exception cref="RemoteStoreNotFoundException">
        /// The name of this store not known to the underlying service.
        /// </exception>
        /// <exception cref="ConnectionFailedException">
        /// A communication error occured while querying the status.
        /// </exception>
        /// <remarks>
        /// This method is for implementing the Sychronized factory pattern
        /// and is identical to calling EndRefresh (BeginRefresh (null, null))
        /// </remarks>
		public virtual void Refresh ()
        {
            // This blocks until the service answers, and change events are raised on the calling
            // thread.
            EndRefresh (BeginRefresh (null, null));
        }

        /// <summary>
        /// Updates the status of this remote store based on current 
        /// local host availability. If the local host is unavailable,
        /// the status is set to Unknown. If local host is available, the
        /// remote store's status is refreshed asynchronously; errors
        /// during that refresh are ignored.
        /// </summary>
        protected internal void UpdateLocalStoreAvailability
            ([MarshalAs( UnmanagedType.U1)] bool isUnavailable)
        {
            // Unknown is set locally without asking the service, since the local host is reported
            // unavailable.
            if(isUnavailable)
                SetStatus(StoreStatus.Unknown);
            else
            {
                // The result is not awaited. Completion and any error are handled in
                // FinishUpdatingLocalStoreAvailability.
                BeginRefresh( 
                    new AsyncCallback(FinishUpdatingLocalStoreAvailability),
                    null);
            }
        }

		/// <summary>
		/// Begins an asychronous request to query the current status of
		/// this remote store. 
		/// </summary>
		/// <param name="callback">
		/// An AsyncCallback delegate that references the method to be 
		/// invoked when the operation completes.
		/// </param>
		/// <param name="asyncState">
		/// An Object that contains state information for this asynchronous 
		/// request.
		/// </param>
		/// <exception cref="ConnectionFailedException">
		/// A communication error occured while querying the status.
		/// </exception>
		/// <returns>An IAsyncResult that references the asynchronous request.</returns>
		public virtual IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState)
        {
			// Stats are requested by name, so _name has to be set before the first refresh.
			return ManagementServices.Instance.BeginGetRemoteStoreStats(Name, callback, asyncState);
		}

		/// <summary>
		/// Gets the name of the remote store
		/// </summary>
		public virtual String Name
        {
			get
            {
				return _name;
			}
		}

		/// <summary>
		/// Get the gateways this remote store connects to.
		/// </summary>
		/// <value>
		/// The gateways that this remote store is configured to
		/// initiate communications with.
		/// </value>
		public virtual IGatewayCollection Gateways
        {
			get
            {

				return _gateways;
			}
		}

		/// <summary>
		/// Gets the port over which remote store management communications
		/// are conducted.
		/// </summary>
		/// <value>
		/// The TCP port number over which management messages for 
		/// this remote store are conducted.
		/// </value>
		public virtual int ManagementPort
        {
			get
            {
				return _managementPort;
			}
			set
            {
				// The current auto start flag is sent along because SetInfo writes both values at
				// once.
				SetInfo (value, _autoStart);
			}
		}

		/// <summary>
		/// Manually invokes the test action of this remote store
		/// </summary>
		/// <exception cref="RemoteStoreNotFoundException">
		/// The name of this store not known to the underlying service.
		/// </exception>
		/// <exception cref="ConnectionFailedException">
		/// A communication error occured while performing the test.
		/// </exception>
		/// <remarks>
		/// This method is identical to calling:
		/// "EndInvokeClientCommand (BeginInvokeClientCommand (name, ClientCommand.TEST, null, null));"
		/// </remarks>
		public virtual void Test()
        {
			// The End call waits for the command to finish, so Test, Start, Sync and Stop all
			// block the caller.
			ManagementServices.Instance.EndInvokeClientCommand (ManagementServices.Instance.BeginInvokeClientCommand (Name, (uint) ClientCommand.TEST, null, null));
		}

		/// <summary>
		/// Manually invokes the start action of this remote store
		/// </summary>
		/// <exception cref="RemoteStoreNotFoundException">
		/// The name of this store not known to the underlying service.
		/// </exception>
		/// <exception cref="ConnectionFailedException">
		/// A communication error occured while starting the store.
		/// </exception>
		/// <remarks>
		/// This method is identical to calling:
		/// "EndInvokeClientCommand (BeginInvokeClientCommand (name, ClientCommand.START, null, null));"
		/// </remarks>
		public virtual void Start()
        {
			ManagementServices.Instance.EndInvokeClientCommand (ManagementServices.Instance.BeginInvokeClientCommand (Name, (uint) ClientCommand.START, null, null));
		}

		/// <summary>
		/// Manually invokes the sync action of this remote store
		/// </summary>
		/// <exception cref="RemoteStoreNotFoundException">
		/// The name of this store not known to the underlying service.
		/// </exception>
		/// <exception cref="ConnectionFailedException">
		/// A communication error occured while synchronizing the store.
		/// </exception>
		/// <remarks>
		/// This method is identical to calling:
		/// "EndInvokeClientCommand (BeginInvokeClientCommand (name, ClientCommand.SYNC, null, null));"
		/// </remarks>
		public virtual void Sync()
        {
			ManagementServices.Instance.EndInvokeClientCommand (ManagementServices.Instance.BeginInvokeClientCommand (Name, (uint) ClientCommand.SYNC, null, null));
		}

		/// <summary>
		/// Manually invokes the stop action of this remote store
		/// </summary>
		/// <exception cref="RemoteStoreNotFoundException">
		/// The name of this store not known to the underlying service.
		/// </exception>
		/// <exception cref="ConnectionFailedException">
		/// A communication error occured while stoping the store.
		/// </exception>
		/// <remarks>
		/// This method is identical to calling:
		/// "EndInvokeClientCommand (BeginInvokeClientCommand (name, ClientCommand.STOP, null, null));"
		/// </remarks>
		public virtual void Stop()
        {
			ManagementServices.Instance.EndInvokeClientCommand (ManagementServices.Instance.BeginInvokeClientCommand (Name, (uint) ClientCommand.STOP, null, null));
		}

		/// <summary>
		/// Remote Stores are sorted by name
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public virtual int CompareTo(Object obj)
        {
			int result;

			// Are we comparing to ourselves?
			if (obj == this)
            {
				result = 0;
			}
            else if (obj == null)
            {
				// Any instance sorts after null.
				result = 1;
			}
            else
            {
                // An argument that is not a RemoteStore fails the cast with InvalidCastException.
                // Names are compared with the invariant culture, so the order does not depend on
                // the current thread's culture.
                result = Comparer.DefaultInvariant.Compare(Name, ((RemoteStore) obj).Name);
			}

			return result;
		}

	}
}
