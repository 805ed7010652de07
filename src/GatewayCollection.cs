using System;
using System.Collections;
using System.Net;
using System.Threading;

namespace Sydavan.ClientMgt
{
    /// <summary>
	/// Implements an ordered collection of Gateway objects.  Typically used to manage the '.servers' 
	/// property within a remote store.
	/// </summary>
	/// <remarks>
	/// Although the attribute for RemoteStore is called the 'servers' attribute, it can
	/// also be thought of as the 'gateways' because they serve as the route for connecting
	/// to the remote store.  The term 'gateway' is used because this seems to be most 
	/// concise way to refer to the concept, and that is the way it is referenced throughout the Management API.
	/// </remarks>
	public partial class GatewayCollection : IGatewayCollection
	{
        // Private member variables
        private RemoteStore _remoteStore;
        /// <summary>
        /// This list is also the lock object and is handed out as SyncRoot. Every change to it must
        /// hold that lock.
        /// </summary>
        private ArrayList _gatewayList;

		/// <summary>
		/// Refreshes the collection of Gateway objects maintained by a GatewayCollection, based on changes made to
		/// the GatewayCollection by an external agent or method.  Normally you do not need to call this method, as
		/// it is called by any method that results in a modification to the GatewayCollection from within the
		/// Management API.
		/// </summary>
		virtual public void Refresh()
		{
            // This blocks until the remote store's information arrives.
            EndRefresh(BeginRefresh(null, null));
		}

        /// <summary>
		/// Merges the given list of gateway descriptions into the collection of Gateway objects
		/// maintained by this GatewayCollection.
		/// </summary>
        unsafe protected internal void Refresh(int numGateways, MGTI_GATEWAY_DESCR* gatewayList)
		{
			GatewayCollection refreshList = null;
			int n, diff;
			ArrayList saveList = null;

			// The fresh, sorted list is built before the lock is taken. A parse failure therefore
			// throws while the live list is still untouched.
			refreshList = new GatewayCollection(_remoteStore, numGateways, gatewayList);
            
            Monitor.Enter(_gatewayList);
            try
            {
                // Sorted merge: an existing entry smaller than the fresh one is gone, so it is
                // removed and the same index is checked again. A larger one means the fresh entry
                // is new and is inserted. An equal one keeps the existing object. Example:
                // existing [A, C], fresh [B, C]: A is removed, B is inserted ahead of C, and C is
                // kept.
                for (n = 0; n < refreshList.Count; n++)
			    {
				    if (n >= _gatewayList.Count)
				    {
					    _gatewayList.Add (refreshList[n]);
					    continue;
				    }
				    diff = ((IComparable)_gatewayList[n]).CompareTo(refreshList[n]);
				    if (diff < 0)
				    {
					    if (n < _gatewayList.Count)
					    {
						    _gatewayList.RemoveAt(n);
						    n--;
						    continue;
					    }
				    }
				    else if (diff > 0)
				    {
					    _gatewayList.Insert(n, refreshList[n]);
					    continue;
				    }
				    // else, nothing to do, objects are the same
			    }

			    // Refresh list should be the same size as _gatewayList.  If it's not, then
			    // remove the extra objects from _gatewayList.  This ensures that the
			    // sizes match, though it doesn't guarantee that their contents match.
			    if (_gatewayList.Count > refreshList.Count)
			    {
				    // The copy is used only for its count. Each pass removes the entry at index
				    // refreshList.Count: with 5 existing and 3 fresh, index 3 is removed twice.
				    saveList = new ArrayList(_gatewayList);
				    for (n = refreshList.Count; n < saveList.Count; n++)
				    {
					    _gatewayList.RemoveAt(refreshList.Count);
				    }
			    }
            }
            finally
            {
                Monitor.Exit(_gatewayList);
            }
        }

        /// <summary>
		/// Gets an IEnumerator object that can be used to iterate through the collection.
		/// </summary>
		/// <returns>The IEnumerator object for enumerating the collection.</returns>
		virtual public IEnumerator GetEnumerator()
		{
			// The enumerator walks a snapshot and holds no lock, so later Refresh, Add or Remove
			// calls are not seen by it.
			IEnumerator retVal = null;

			Monitor.Enter(_gatewayList);
            try
            {
                // Create a copy so it's bounded in time.
                retVal = new ArrayList(_gatewayList).GetEnumerator();
            }
            finally
            {
                Monitor.Exit(_gatewayList);
            }
			return retVal;
		}
        
		/// <summary>
		/// Copies the elements of the ICollection to an Array. 
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from ICollection.</param>
		/// <param name="index">A 32-bit integer that represents the index in the Array at which copying starts.</param>
		virtual public void CopyTo(Array array, int index)
		{
			Monitor.Enter(_gatewayList);
            try
            {
                _gatewayList.CopyTo(array, index);
            }
            finally
            {
                Monitor.Exit(_gatewayList);
            }
		}

		/// <summary>
		/// Gets the number of gateways; the number of Gateway objects in the GatewayCollection.
		/// </summary>
		virtual public int Count
		{
			get
			{
				// This is read without the lock. A caller pairing Count with the indexer should
				// lock SyncRoot around both so that a Refresh cannot change the size in between.
				return _gatewayList.Count;
			}
		}
		
        /// <summary>
		/// Gets an object that can be used to synchronize access to the GatewayCollection.
		/// </summary>
		virtual public object SyncRoot
		{
			get
			{
				// A caller holding this object blocks Refresh and every locked member of this
				// collection.
				return _gatewayList;
			}
		}
        
        /// <summary>
		/// Gets the indexed Gateway object within the GatewayCollection.
		/// </summary>
		/// <param name="index">The index to get the Gateway from.</param>
		virtual public IGateway this[int index]
		{
			get
			{
				IGateway retVal = null;
				Monitor.Enter(_gatewayList);
                try
                {
                    // An index outside 0..Count-1 throws ArgumentOutOfRangeException from
                    // ArrayList.
                    retVal = (IGateway)_gatewayList[index];
                }
                finally
                {
                    Monitor.Exit(_gatewayList);
                }
				return retVal;
			}
		}

		/// <summary>
		/// Gets a value indicating whether access to the GatewayCollection is synchronized (thread-safe).
		/// </summary>
		virtual public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}
        
        /// <summary>
		/// Queues a request for the remote store's information.  Upon completion of the request,
		/// the callback AsyncCallback delegate gets called one time.
		/// </summary>
		/// <param name="callback">The user-provided AsyncCallback delegate to call upon completion of the request.</param>
		/// <param name="asyncState">An extra object provided by the caller to hold user-defined information</param>
		/// <returns>An IAsyncResult object that can be used to poll (call the AsyncWaitHandle or IsComplete properties,
		/// or block on the call to AsyncWaitHandle) or to complete the gateway retrieval operation.</returns>
		public IAsyncResult BeginRefresh(AsyncCallback callback, object asyncState)
		{
			// The remote store is looked up by name on each call.
			return ManagementServices.Instance.BeginGetRemoteStoreInfo(_remoteStore.Name, callback, asyncState);
		}


		/// <summary>
		/// Adds a new gateway to the remote store.  Note that specifying an existing one will result
		/// in an ERR_ALREADY_DEFINED error.
		/// </summary>
		/// <param name="ip">The IP address of the route to the remote store.</param>
		/// <param name="serverPort">Which port the remote SYDAVAN machine is listening on to receiving SYDAVAN management requests</param>
		virtual public void Add(IPAddress ip, int serverPort)
		{
			// If the End call throws, Refresh is not reached and the collection stays as it was.
			ManagementServices.Instance.EndAddRemoteGateway(
				ManagementServices.Instance.BeginAddRemoteGateway(_remoteStore.Name, ip, serverPort, null, null));

			// Need to synchronously refresh our internal state -- do not call BeginRefresh here
            Refresh();
		}

		/// <summary>
		/// Removes a gateway from the remote store.  Note that specifying a non-existent gateway
		/// will result in an ERR_NOT_DEFINED error.
		/// </summary>
		/// <param name="ip">The IP address of the route to the remote store.</param>
		/// <param name="serverPort">The management port.</param>
		virtual public void Remove(IPAddress ip, int serverPort)
		{
			// If the End call throws, Refresh is not reached and the collection stays as it was.
			ManagementServices.Instance.EndRemoveRemoteGateway(
				ManagementServices.Instance.BeginRemoveRemoteGateway(_remoteStore.Name, ip, serverPort, null, null));

			// Need to synchronously refresh our internal state -- do not call BeginRefresh here
			Refresh();
		}

        /// <summary>
		/// This is a synchronous operation.  For asynchronous operation, use the BeginPopulate operation.
		///  Populates this instance's GatewayCollection based on information about
		/// the remote SYDAVAN machine.
		/// </summary>
		virtual public void Populate()
		{
			// This blocks until the command completes.
			EndPopulate(BeginPopulate(null, null));
		}

        /// <summary>
		/// Queues a request to populate the gateways of the remote store.
		/// </summary>
		/// <param name="callback">The user-provided AsyncCallback delegate to call upon completion of the request.</param>
		/// <param name="asyncState">An extra object provided by the caller to hold user-defined information</param>
		/// <returns>An IAsyncResult object that can be used to poll (call the AsyncWaitHandle or IsComplete properties,
		/// or block on the call to AsyncWaitHandle) or to complete the gateway request operation.</returns>
		virtual public IAsyncResult BeginPopulate(AsyncCallback callback, object asyncState)
		{
			return ManagementServices.Instance.BeginInvokeClientCommand(_remoteStore.Name, 
				5u, callback, asyncState);
		}

		/// <summary>
		/// Ends a pending asynchronous gateway populate request.
		/// </summary>
		/// <param name="asyncResult">An IAsyncResult object.</param>
		virtual public void EndPopulate(IAsyncResult asyncResult)
		{
			// This only completes the command and does not refresh this collection. Call Refresh
			// to see its effect.
			ManagementServices.Instance.EndInvokeClientCommand(asyncResult);
		}
	}
}
