using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// The HostCollection is the core ClientMgt class for working with hosts.
    /// It holds the hosts known to the underlying management service.
    /// 
    /// To query this host database to find out information about or contact a
    /// currently available host, please see the documentation at the IHostCollection
    /// interface.
    /// </summary>
    /// <remarks>
    /// Developers should not construct instances of this class directly.
    /// </remarks>
    public partial class HostCollection : IHostCollection
    {
        /// <summary>
        /// Null while nothing is subscribed; every subscribe or unsubscribe replaces the whole
        /// delegate.
        /// </summary>
        private HostChangedEventHandler _hostAdded;
        private HostChangedEventHandler _hostRemoved;

        /// <summary>
        /// Both hold the same hosts. The list keeps insertion order for indexing and enumeration,
        /// and the map finds a host by Address. Both change under the lock on this.
        /// </summary>
        private ArrayList _hostList;
        private Hashtable _hostMap;

        //-------------------------
        // SYNCHRONOUS OPERATIONS
        //-------------------------

        /// <summary>
        /// Synchronously refreshes the entire database based on the status of
        /// all available hosts.
        /// </summary>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while querying the database.
        /// </exception>
        /// <remarks>
        /// This method is for implementing the Sychronized factory pattern
        /// and is identical to calling EndRefresh (BeginRefresh (null, null))
        /// </remarks>
        public virtual void Refresh()
        {
            // Blocks until the queued host-list request finishes. The result is consumed here, so
            // no callback is needed.
            EndRefresh (BeginRefresh (null, null));
        }

        // Protected Internal constructor: only library classes create host database
        protected internal HostCollection()
            : base()
        {
            _hostAdded = null;
            _hostRemoved = null;

            _hostList = new ArrayList();
            _hostMap = new Hashtable();
        }

        /// <summary>
        /// This protected internal method adds a new host to the host database.
        /// </summary>
        protected internal void Add(IHost host)
        {
            // Same monitor as SyncRoot and the Synchronized event accessors.
            Monitor.Enter (this);
            try
            {
                // The map is written first. Hashtable.Add throws on a duplicate or null address
                // before the list changes and before HostAdded is raised, so list and map stay in
                // step.
                _hostMap.Add(host.Address, host);
                _hostList.Add(host);
            }
            finally
            {
                Monitor.Exit(this);
            }
            // Raised after the lock is released, so handlers never run while other threads are
            // blocked on it.
            Utility.FireEvent (_hostAdded, host);
        }

        /// <summary>
        /// This protected internal method removes a given host from the host database, 
        /// allowing for synchronized garbage memory collection.
        /// </summary>
        protected internal void Remove(IHost host)
        {
            Monitor.Enter (this);
            try
            {
                // Both removals ignore an absent host, yet HostRemoved is still raised.
                _hostList.Remove(host);
                _hostMap.Remove(host.Address);
            }
            finally
            {
                Monitor.Exit (this);
            }
            
            Utility.FireEvent(_hostRemoved, host);

            // Cleared after HostRemoved, so its handlers still see the host's subscriptions. Other
            // IHost implementations are left alone.
            if (typeof(Host).IsAssignableFrom(host.GetType()))
            {
                ((Host) host).UnsubscribeAllEventHandlers();
            }
        }

        // ---------------
        // FACADE METHODS
        // ---------------

        /// <summary>
        /// Allows read of <c>Host</c> instances at a predetermined
        /// index as an IHost.
        /// </summary>
        public virtual IHost this[int index]
        {
            get
            {
                IHost host;
                Monitor.Enter (this);
                try
                {
                    // Indexes shift down after a Remove, so an index read earlier may name a
                    // different host.
                    host = (IHost)_hostList[index];
                }
                finally
                {
                    Monitor.Exit (this);
                }
                return host;
            }
        }

        /// <summary>
        /// Gets a Host instance as an IHost based on IPAddress.
        /// </summary>
        public virtual IHost this[IPAddress ipAddress]
        {
            get
            {
                IHost host;

                Monitor.Enter (this);
                try
                {
                    // An unknown address gives null, and a null address throws
                    // ArgumentNullException. Keys match by IPAddress equality, not by reference.
                    host = (IHost)_hostMap[ipAddress];
                }
                finally
                {
                    Monitor.Exit (this);
                }
                return host;
            }
        }

        /// <summary>
        /// This internal method allows read-only of a <c>Host</c> instance by Host ID.  Host IDs
        /// are calculated from the IPAddress of the host, so this property acts as a 
        /// wrapper to the lookup by IPAddress.
        /// </summary>
        protected internal IHost this[UInt32 hostId]
        {
            get
            {
                // Unknown IDs give null, as with the address indexer.
                return this[Host.IPAddressFromUInt (hostId)];
            }
        }

        /// <summary>
        /// This virtual method checks whether the specified IPAddress is a key in the host database.
        /// </summary>
        [return: MarshalAs( UnmanagedType.U1)]
        public virtual Boolean Contains (IPAddress ipAddress)
        {
            Boolean result;
            Monitor.Enter (this);
            try
            {
                result = _hostMap.Contains(ipAddress);
            }
            finally
            {
                Monitor.Exit(this);
            }
            return result;
        }
        
        /// <summary>
        /// This internal method checks whether the specified host ID is the key of
        /// any host in this instance's host database.
        /// </summary>
        [return: MarshalAs( UnmanagedType.U1)]
        protected internal Boolean Contains (UInt32 hostId)
        {
            // Can't use the hashtable key, since that requires an IPAddress
            return Contains (Host.IPAddressFromUInt (hostId));
        }

        /// <summary>
        /// This virtual method returns a System.Collections.IEnumerator for
        /// iterating over the collection of hosts in this host database. Items in the
        /// collections are of type IHost.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            // The lock is released before enumeration, so later Add or Remove calls neither break
            // the enumerator nor appear in it.
            Monitor.Enter (this);
            try
            {
                // Create a copy so it's bounded in time.
                return _hostList.ToArray(typeof (IHost)).GetEnumerator();
            }
            finally
            {
                Monitor.Exit (this);
            }
        }

        /// <summary>
        /// Copies the database to a one dimensional System.Array instance at the specified index.
        /// </summary>
        public virtual void CopyTo(Array array, int index)
        {
            Monitor.Enter (this);
            try
            {
                // ArrayList.CopyTo throws if the array is too short from index onward.
                _hostList.CopyTo(array, index);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// This virtual method returns the number of Host elements contained in the host database.
        /// </summary>
        public virtual Int32 Count
        {
            get
            {
                return _hostList.Count;
            }
        }

        /// <summary>
        /// This virtual method gets an object that can be used to synchronize access to the host
        /// database.
        /// </summary>
        public virtual Object SyncRoot
        {
            get
            {
                // Every locked member, the event accessors included, locks this object.
                return this;
            }
        }

        /// <summary>
        /// This virtual method returns whether set access on the host database is synchronized (thread-safe).
        /// </summary>
        public virtual Boolean IsSynchronized
        {
            [return:MarshalAs( UnmanagedType.U1)]
            get
            {
                // Contains followed by the indexer still takes two separate locks. Hold SyncRoot
                // across both for a consistent answer.
                return true;
            }
        }

        // -------------------------
        // ASYNCHRONOUS OPERATIONS
        // -------------------------

        // BeginRefresh

        /// <summary>
        /// Begins an asychronous request to query the status of all hosts
        /// available on this instance's underlying management service.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to be 
        /// invoked when the operation completes.
        /// </param>
        /// <param name="asyncState">
        /// An Object that contains state information for this asynchronous 
        /// request.
        /// </param>
        /// <returns>
        /// An IAsyncResult that references the asynchronous request.
        /// </returns>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while querying the database.
        /// </exception>
        public virtual IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState)
        {
            // The work goes through the ManagementServices queue. This collection is not touched
            // until EndRefresh runs.
            return ManagementServices.Instance.BeginGetHostList (callback, asyncState);
        }

        // EndRefresh
        /// <summary>
        /// Ends an asynchronous request to query the status of all hosts
        /// available on this instance's underlying management service, and
        /// waits for the pending asynchronous request to complete, if necessary.
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginRefresh ()
        /// </param>
        /// <exception cref="ConnectionFailedException">
        /// A communication failure occured while querying the database.
        /// </exception>
        public virtual void EndRefresh(IAsyncResult asyncResult)
        {
            // If EndGetHostList throws, the HostDescription[] overload of Refresh is never
            // reached.
            Refresh (ManagementServices.Instance.EndGetHostList(asyncResult));
        }

        //------------
        // EVENTS
        //------------

        public virtual event HostChangedEventHandler HostAdded
        {
            // Synchronized on an instance accessor locks this, so subscriptions serialize with the
            // collection members.
            [MethodImpl (MethodImplOptions.Synchronized)]
            add
            {
                _hostAdded = (HostChangedEventHandler) Delegate.Combine (_hostAdded, value);
            }
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove
            {
                // Delegate.Remove returns null once the last handler is gone, which
                // raise_HostAdded tests for.
                _hostAdded = (HostChangedEventHandler) Delegate.Remove (_hostAdded, value);
            }
        }

        /// <summary>
        /// Raise the HostAdded event with the given IHost as an argument.
        /// </summary>
        protected void raise_HostAdded(IHost host)
        {
            // The local copy means an unsubscribe on another thread between the check and the call
            // cannot cause a NullReferenceException.
            HostChangedEventHandler eventDelegate = _hostAdded;
            if (eventDelegate != null)
            {
                eventDelegate.Invoke(host);
            }
        }

        public virtual event HostChangedEventHandler HostRemoved
        {
            [MethodImpl (MethodImplOptions.Synchronized)]
            add
            {
                _hostRemoved = (HostChangedEventHandler) 
                    Delegate.Combine (_hostRemoved, value);
            }
            [MethodImpl (MethodImplOptions.Synchronized)]
            remove
            {
                _hostRemoved = (HostChangedEventHandler) 
                    Delegate.Remove(_hostRemoved, value);
            }
        }

        /// <summary>
        /// Raise the HostRemoved event with the given IHost as an argument.
        /// </summary>
        protected void raise_HostRemoved(IHost host)
        {
            HostChangedEventHandler eventDelegate = _hostRemoved;
            if (eventDelegate != null)
            {
                eventDelegate.Invoke(host);
            }
        }
    }
}
