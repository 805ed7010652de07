using System;
using System.Threading;

namespace Sydavan.ClientMgt
{
    public partial class RemoteStore
    {
        private bool _autoStart;

        /// <summary>
        /// Constructs the remote store with the given name, reading its information from the
        /// underlying service.
        /// </summary>
        /// <param name="name">Remote store name.</param>
        protected internal unsafe RemoteStore (String name)
        {
            // The End call waits for the Begin call to finish, so construction blocks until the
            // service returns the store information.
            MGTI_REM_STORE_INFO storeInfo = ManagementServices.Instance.EndGetRemoteStoreInfo (
                ManagementServices.Instance.BeginGetRemoteStoreInfo (name, null, null));

            // storeInfo is a local struct, so its address can be taken without pinning. The
            // pointer is only used for the duration of Init.
            Init (name, &storeInfo);
        }

        /// <summary>
        /// Takes the name, management port, auto start flag and gateways of this remote store,
        /// then reads its status.
        /// </summary>
        private unsafe void Init (String name, MGTI_REM_STORE_INFO* storeInfo)
        {
            _name = name;
            _managementPort = (int) storeInfo->managementPort;
            _autoStart = storeInfo->autoStart != 0;
            // The gateways pointer is only valid inside this block, so the collection has to take
            // what it needs from it while it is being constructed.
            fixed (MGTI_GATEWAY_DESCR* gateways = storeInfo->gateways)
            {
                // numGateways tells the collection how many descriptors to read from the pointer.
                _gateways = new GatewayCollection (this, (int) storeInfo->numGateways, gateways);
            }
            // Refresh must come after the fields are set because BeginRefresh queries by Name. It
            // is a second blocking call to the service.
            Refresh ();
        }

        /// <summary>
        /// Ends an asychronous request to query the current status of this remote store.
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginRefresh ()
        /// </param>
        public virtual void EndRefresh (IAsyncResult asyncResult)
        {
            Refresh (ManagementServices.Instance.EndGetRemoteStoreStats (asyncResult));
        }

        /// <summary>
        /// Takes the given statistics, and raises RemoteStoreStatusChanged and
        /// RemoteStoreStatisticsChanged when those have changed.
        /// </summary>
        internal void Refresh (MGTI_REM_STORE_STATS stats)
        {
            bool statusChanged = false;
            bool statisticsChanged = false;

            // Comparison and replacement happen under one lock, so each concurrent refresh
            // compares against the stats the other one left.
            Monitor.Enter (this);
            try
            {
                statusChanged = stats.status != storeStats.status;
                // Status is tracked apart from these three values, so a change in status alone
                // raises only RemoteStoreStatusChanged.
                statisticsChanged = stats.syncing != storeStats.syncing
                    || stats.requestRate != storeStats.requestRate
                    || stats.activeGateways != storeStats.activeGateways;
                storeStats = stats;
            }
            finally
            {
                Monitor.Exit (this);
            }
            // Events are raised after the lock is released, so handlers run without it held and
            // can call back into this object.
            if (statusChanged)
                Utility.FireEvent (_remoteStoreStatusChanged, this);
            if (statisticsChanged)
                Utility.FireEvent (_remoteStoreStatisticsChanged, this);
        }

        /// <summary>
        /// Sets the status of this remote store, and raises RemoteStoreStatusChanged when it changes.
        /// </summary>
        internal void SetStatus (StoreStatus status)
        {
            bool changed = false;

            Monitor.Enter (this);
            try
            {
                // Only the status is replaced. The statistics fields keep the values the last
                // refresh reported.
                changed = storeStats.status != (uint) status;
                storeStats.status = (uint) status;
            }
            finally
            {
                Monitor.Exit (this);
            }
            if (changed)
                Utility.FireEvent (_remoteStoreStatusChanged, this);
        }

        /// <summary>
        /// Sends the management port and auto start flag of this remote store to the underlying
        /// service, and keeps them.
        /// </summary>
        private unsafe void SetInfo (int managementPort, bool autoStart)
        {
            // A new struct has every other field zeroed, so only the port and the flag carry
            // values to the service.
            MGTI_REM_STORE_INFO storeInfo = new MGTI_REM_STORE_INFO ();

            storeInfo.managementPort = (uint) managementPort;
            storeInfo.autoStart = autoStart ? 1u : 0u;
            // The fields are kept only after the service call returns, so a call that throws
            // leaves the local values as they were.
            ManagementServices.Instance.EndSetRemoteStoreInfo (
                ManagementServices.Instance.BeginSetRemoteStoreInfo (Name, &storeInfo, null, null));
            _managementPort = managementPort;
            _autoStart = autoStart;
        }

        /// <summary>
        /// Gets the current operating status of this remote store.
        /// </summary>
        public virtual StoreStatus Status
        {
            get
            {
                // Getters read storeStats without the lock, so a value may come from before or
                // after a concurrent refresh.
                return (StoreStatus) storeStats.status;
            }
        }

        /// <summary>
        /// Gets whether a synchronization session with this remote store is in progress.
        /// </summary>
        public virtual bool Syncing
        {
            get
            {
                return storeStats.syncing != 0;
            }
        }

        /// <summary>
        /// Gets the rate at which objects are requested from this remote store.
        /// </summary>
        public virtual int RequestRate
        {
            get
            {
                return (int) storeStats.requestRate;
            }
        }

        /// <summary>
        /// Gets the number of gateways of this remote store in active state.
        /// </summary>
        public virtual int ActiveGateways
        {
            get
            {
                return (int) storeStats.activeGateways;
            }
        }

        /// <summary>
        /// Gets or sets whether this remote store starts automatically when it is connected
        /// to an active store.
        /// </summary>
        public virtual bool AutoStart
        {
            get
            {
                return _autoStart;
            }
            set
            {
                // The current port is sent again because the service takes both values in one
                // call.
                SetInfo (_managementPort, value);
            }
        }
    }
}
