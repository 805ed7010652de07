using System;
using System.Collections;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// The RemoteStoreStatsComparer class orders RemoteStoreStats entries by name.
    /// </summary>
    internal class RemoteStoreStatsComparer : IComparer
    {
        /// <summary>
        /// Null sorts before any entry, and the same reference, including two nulls, compares
        /// equal. Names are compared culture-invariantly, matching the key order of _remoteStores
        /// that Refresh relies on for its binary search. Any other non-null type throws
        /// InvalidCastException.
        /// </summary>
        public virtual int Compare(object x, Object y)
        {
            int result;

            // Are we comparing to ourselves?
            if (x == y)
            {
				result = 0;
			}
            else if (x == null)
            {
				result = -1;
			}
            else if (y == null)
            {
				result = 1;
			}
            else
            {
                result = Comparer.DefaultInvariant.Compare (((RemoteStoreStats) x).name, ((RemoteStoreStats) y).name);
			}

			return result;
        }
    }

    /// <summary>
    /// The RemoteStoreCollection class is one of the core ClientMgt classes representing a 
    /// collection of remote stores that the host is connected to.
    /// </summary>
    /// <remarks>
    /// Developers should not construct instances of this class directly.
    /// </remarks>
    public partial class RemoteStoreCollection : IRemoteStoreCollection
    {
        private RemoteStoreChangedEventHandler _remoteStoreAdded;
        private RemoteStoreChangedEventHandler _remoteStoreRemoved;

        private static IComparer _remoteStoreStatsComparer = new RemoteStoreStatsComparer();
        private SortedList _remoteStores;

        /// <summary>
        /// This private routine adds a new remote store to the SortedList data
        /// structure and fires the RemoteStoreAdded event.
        /// </summary>
        /// <param name="storeName">
        /// The name value of the <c>IRemoteStore</c> instance you want to add
        /// </param>
        private void AddNewStore(String storeName)
        {
            // Create a temporary to avoid unnecessary locking
            RemoteStore newStore = null;
            newStore = new RemoteStore(storeName);			

            // The store is built before the lock is taken. SortedList.Add throws ArgumentException
            // if the name is already present, and then no event is raised.
            Monitor.Enter (_remoteStores);
            try
            {
                _remoteStores.Add (storeName, newStore);
            }
            finally
            {
                Monitor.Exit (_remoteStores);
            }

            // Raised after the lock is released, so handlers do not run while holding
            // _remoteStores.
            Utility.FireEvent (_remoteStoreAdded, newStore);
        }
		
        /// <summary>
        /// Same as the other overload, but builds the store from service info. storeInfo points to
        /// a local of the caller and is valid only during this call.
        /// </summary>
        private unsafe void AddNewStore (String storeName, MGTI_REM_STORE_INFO* storeInfo)
        {
            // Create a temporary to avoid unnecessary locking
            RemoteStore newStore = null;
            newStore = new RemoteStore (storeName, storeInfo);			

            Monitor.Enter (_remoteStores);
            try
            {
                _remoteStores.Add (storeName, newStore);
            }
            finally
            {
                Monitor.Exit (_remoteStores);
            }

            Utility.FireEvent (_remoteStoreAdded, newStore);
        }



        /// <summary>
        /// Passes the local host availability on to every remote store in
        /// this collection.
        /// </summary>
        private void UpdateLocalStoreAvailability
            ([MarshalAs(UnmanagedType.U1)] Boolean isUnavailable)
        {
            // Runs as a LocalHostAvailabilityChanged handler, which StateChangeServices invokes
            // while holding its own lock. This lock is therefore always taken second.
            Monitor.Enter(_remoteStores);
            try
            {
                int i = 0;
                while(i < _remoteStores.Count)
                {
                    ((RemoteStore) _remoteStores.GetByIndex(i)).UpdateLocalStoreAvailability(isUnavailable);
                    ++i;
                }
            }
            finally
            {
                Monitor.Exit(_remoteStores);
            }
        }

        /// <summary>
        /// Synchronously refreshes the entire database based on the status of
        /// all available remote stores.
        /// </summary>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while querying the remote stores.
        /// </exception>
        /// <remarks>
        /// This method is for implementing the Sychronized factory pattern
        /// and is identical to calling EndRefresh (BeginRefresh (null, null))
        /// </remarks>
        public virtual void Refresh()
        {
            // Blocks until the service returns the stats, then applies them.
            EndRefresh (BeginRefresh (null, null));
        }

        // Protected Internal constructor: only library classes create store database
        protected internal RemoteStoreCollection ()
            : base ()
        {
            _remoteStoreAdded = null;
            _remoteStoreRemoved = null;

            // The invariant comparer keeps key order identical to RemoteStoreStatsComparer, so
            // indices and the search in Refresh agree.
            _remoteStores = new SortedList (Comparer.DefaultInvariant);

            // Subscribe to the published availability notification event
            StateChangeServices.Instance.LocalHostAvailabilityChanged += new LocalHostAvailabilityChangedHandler (UpdateLocalStoreAvailability);
            // The handler is attached before the initial synchronous Refresh. A
            // ConnectionFailedException from that Refresh propagates out of the constructor.
            Refresh ();
        }

        /// <summary>
        /// This virtual method returns a System.Collections.IEnumerator for
        /// iterating over the collection of remote stores in this store database. Items in the
        /// collections are of type IRemoteStore.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            // Enumerates a snapshot of the values taken under the lock. Later Add, Remove or
            // Refresh calls don't invalidate it, and the lock is not held while the caller
            // iterates.
            Monitor.Enter (_remoteStores);
            try
            {
                // Create a copy so it's bounded in time.
                return new ArrayList (_remoteStores.Values).GetEnumerator();
            }
            finally
            {
                Monitor.Exit (_remoteStores);
            }
        }
		
        /// <summary>
        /// Copies the database to a one dimensional System.Array instance at the specified index.
        /// </summary>
        public virtual void CopyTo(Array array, Int32 index)
        {
            // Values are copied in key order. CopyTo throws if the array has too little room from
            // index onward.
            Monitor.Enter(_remoteStores);
            try
            {
                _remoteStores.Values.CopyTo(array, index);				
            }
            finally
            {
                Monitor.Exit (_remoteStores);
            }
        }

        /// <summary>
        /// This virtual method returns the number of remote stores contained in the store database.
        /// </summary>
        public virtual Int32 Count
        {
            get
            {
                return _remoteStores.Count;
            }
        }

        /// <summary>
        /// This virtual method gets an object that can be used to synchronize access to the store
        /// database.
        /// </summary>
        public virtual Object SyncRoot
        {
            get
            {
                // This is the object every member here locks on. A caller holding it blocks Add,
                // Remove, Refresh and the indexers.
                return _remoteStores;
            }
        }

        /// <summary>
        /// This virtual method returns whether set access on the remote store
        /// database is synchronized (thread-safe).
        /// </summary>
        public virtual Boolean IsSynchronized
        {
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Find a store in the store array by name. Requires O(logn) time.
        /// </summary>
        /// <param name="name">Store name</param>
        /// <returns>
        /// Reference to a store. Null is returned if the specified name 
        /// does not exist in the store array.
        /// </returns>
        public virtual IRemoteStore this[ String name] 
        {
            get
            {
                Monitor.Enter (_remoteStores);
                try
                {
                    // Returns null for an unknown name. A null name throws ArgumentNullException
                    // from SortedList.
                    return (IRemoteStore)_remoteStores[name];
                }
                finally
                {
                    // Release the lock
                    Monitor.Exit (_remoteStores);
                }
            }
        }

        /// <summary>
        /// Gets a remote store info instance by index. Requires O(1) time.
        /// </summary>
        /// <param name="index">
        /// nonnegative index value.
        /// </param>
        /// <returns>
        /// Reference to an IRemoteStore element
        /// </returns>
        public virtual IRemoteStore this[ int index] 
        {  
            get
            {
                Monitor.Enter (_remoteStores);
                try
                {
                    // The index follows invariant name order, so it shifts when stores are added
                    // or removed. An index out of range throws ArgumentOutOfRangeException.
                    return (IRemoteStore)_remoteStores.GetByIndex(index);
                }
                finally
                {
                    // Release the lock
                    Monitor.Exit (_remoteStores);
                }
            }
        }

        // Asynchronous methods

        /// <summary>
        /// Begins an asynchronous request to refresh the database based on the status
        /// of all available remote stores.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to be invoked
        /// when the operation completes.
        /// </param>
        /// <param name="asyncState">
        /// An Object that contains state information for this asynchronous 
        /// request.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous request.
        /// </returns>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while querying the status of 
        /// remote stores known to the underlying service.
        /// </exception>
        public virtual IAsyncResult BeginRefresh (AsyncCallback callback, Object asyncState)
        {
            return ManagementServices.Instance.BeginGetClientStats (callback, asyncState);
        }
				
        /// <summary>
        /// Ends an asynchronous request to refresh the entire database based on the 
        /// status of all available remote stores, and waits for the pending asynchronous
        /// request to complete, if necessary.
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginRefresh ().
        /// </param>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while querying the status of 
        /// remote stores known to the underlying service.
        /// </exception>
        public virtual void EndRefresh (IAsyncResult asyncResult)
        {
            // Do the actual work
            Refresh (ManagementServices.Instance.EndGetClientStats(asyncResult));
        }

        /// <summary>
        /// Removes a remote store from the underlying service and from this collection.
        /// </summary>
        public virtual void Remove (String storeName)
        {
            RemoteStore removed = null;
            if (storeName == null)
            {
                throw new ArgumentNullException ("storeName");
            }
            // Names of 80 or more characters are rejected before the service is contacted.
            if (storeName.Length > 79)
            {
                throw new ArgumentException (string.Format ("RemoteStore name must not be longer than {0} characters.", 79));
            }

            // A store unknown to the service is still dropped locally. Other service errors
            // propagate and leave the collection unchanged.
            try
            {
                ManagementServices.Instance.EndRemoveRemoteStore (
                     ManagementServices.Instance.BeginRemoveRemoteStore (storeName, null, null));
            }
            catch (RemoteStoreNotFoundException)
            {
                // Although it didn't exist, it still gets removed from the local store
            }

            Monitor.Enter (_remoteStores);
            try
            {
                // For a name not in the list, the indexer yields null and Remove does nothing, so
                // RemoteStoreRemoved is then raised with null.
                removed = (RemoteStore) _remoteStores[storeName];
                _remoteStores.Remove (storeName);
            }
            finally
            {
                Monitor.Exit (_remoteStores);
            }

            Utility.FireEvent (_remoteStoreRemoved, removed);
        }
		
        /// <summary>
        /// This method sends a start command to all remote stores.
        /// </summary>    
        public virtual void StartAll ()
        {
            ManagementServices.Instance.EndInvokeClientCommand (ManagementServices.Instance.BeginInvokeClientCommand (null, (uint) ClientCommand.START, null, null));
        }


		
        /// <summary>
        /// This method sends a sync command to all remote stores. 
        /// </summary>
        public virtual void SyncAll ()
        {
            ManagementServices.Instance.EndInvokeClientCommand (ManagementServices.Instance.BeginInvokeClientCommand (null, (uint) ClientCommand.SYNC, null, null));
        }

		
        /// <summary>
        /// This method sends a stop command to all remote stores. 
        /// </summary>
        public virtual void StopAll ()
        {
            ManagementServices.Instance.EndInvokeClientCommand (ManagementServices.Instance.BeginInvokeClientCommand (null, (uint) ClientCommand.STOP, null, null));
        }




        //------------
        // EVENTS
        //------------

        public virtual event RemoteStoreChangedEventHandler RemoteStoreAdded
        {
            // Synchronized locks this instance, so concurrent subscribe and unsubscribe calls
            // don't lose handlers. The raise methods copy the field and invoke the copy outside
            // that lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _remoteStoreAdded = (RemoteStoreChangedEventHandler) 
                    Delegate.Combine (_remoteStoreAdded, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _remoteStoreAdded = (RemoteStoreChangedEventHandler) 
                    Delegate.Remove (_remoteStoreAdded, value);
            }
        }

        /// <summary>
        /// Raise the RemoteStoreAdded event with the given IRemoteStore as an argument.
        /// </summary>
        protected void raise_RemoteStoreAdded(IRemoteStore remoteStore)
        {
            // The local copy keeps a concurrent remove from nulling the field between the check
            // and the call.
            RemoteStoreChangedEventHandler eventDelegate = _remoteStoreAdded;
            if(eventDelegate != null)
            {
                eventDelegate.Invoke(remoteStore);
            }
        }

        public virtual event RemoteStoreChangedEventHandler RemoteStoreRemoved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                _remoteStoreRemoved = (RemoteStoreChangedEventHandler) 
                    Delegate.Combine(_remoteStoreRemoved, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                _remoteStoreRemoved = (RemoteStoreChangedEventHandler) 
                    Delegate.Remove(_remoteStoreRemoved, value);
            }
        }

        /// <summary>
        /// Raise the RemoteStoreRemoved event with the given IRemoteStore as an argument.
        /// </summary>
        protected void raise_RemoteStoreRemoved(IRemoteStore remoteStore)
        {
            RemoteStoreChangedEventHandler eventDelegate = _remoteStoreRemoved;
            if(eventDelegate != null)
            {
                eventDelegate.Invoke(remoteStore);
            }
        }
    }
}
