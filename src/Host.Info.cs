using System;
using System.Net;
using System.Threading;

namespace Sydavan.ClientMgt
{
    public partial class Host
    {
        /// <summary>
        /// Constructs the read-only instance of a host that a HostCollection holds.
        /// </summary>
        /// <param name="hostId">The host ID: its address as an unsigned integer.</param>
        /// <param name="isLocal">Whether the host is the local host.</param>
        /// <param name="status">The current status of the host.</param>
        internal Host(UInt32 hostId, Boolean isLocal, HostStatus status)
        {
            _hostId = hostId;
            // The address is derived once from the ID, so both always describe the same host.
            _ipAddress = IPAddressFromUInt(hostId);
            _isLocal = isLocal;
            _status = status;
            // Hosts built here are read-only. Only GetUpdatableCopy clears this flag, on its copy.
            _isReadOnly = true;
        }

        /// <summary>
        /// Sets the status of this host, and raises HostStatusChanged when it changes.
        /// </summary>
        /// <param name="status">The new status of the host.</param>
        internal void SetStatus(HostStatus status)
        {
            Boolean changed = false;

            Monitor.Enter (this);
            try
            {
                // Setting the same status again raises no event.
                changed = (_status != status);
                _status = status;
            }
            finally
            {
                Monitor.Exit (this);
            }
            // The event is raised after the lock is released, so handlers do not run while this
            // host is locked.
            if (changed)
            {
                Utility.FireEvent (_hostStatusChanged, this);
            }
        }

        /// <summary>
        /// Ends an asynchronous request to query this host: keeps its parameters and statistics, and
        /// raises HostStatisticsChanged and HostParametersChanged when those have changed.
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginRefresh ()
        /// </param>
        public virtual void EndRefresh(IAsyncResult asyncResult)
        {
            // This throws if the query failed; hostInfo is then left as it was and no event is
            // raised.
            MGTI_HOST_INFO info = ManagementServices.Instance.EndGetHostInfo (asyncResult);
            Boolean statisticsChanged = false;
            Boolean parametersChanged = false;

            Monitor.Enter (this);
            try
            {
                statisticsChanged = info.objectCount != hostInfo.objectCount
                    || info.objectMemoryKBytes != hostInfo.objectMemoryKBytes
                    || info.createsPerSecond != hostInfo.createsPerSecond
                    || info.readsPerSecond != hostInfo.readsPerSecond
                    || info.updatesPerSecond != hostInfo.updatesPerSecond
                    || info.deletesPerSecond != hostInfo.deletesPerSecond;
                // Fields left out of both comparisons, such as interfaces, license dates and
                // versions, can change without raising any event.
                parametersChanged = info.netInterface != hostInfo.netInterface
                    || info.subnetMask != hostInfo.subnetMask
                    || info.multicastIP != hostInfo.multicastIP
                    || info.serverPort != hostInfo.serverPort
                    || info.managementPort != hostInfo.managementPort
                    || info.interconnectPort != hostInfo.interconnectPort
                    || info.gatewayAddress != hostInfo.gatewayAddress
                    || info.gatewayPort != hostInfo.gatewayPort
                    || info.licenseKey != hostInfo.licenseKey
                    || info.maxStoreMemory != hostInfo.maxStoreMemory
                    || info.autoJoin != hostInfo.autoJoin;
                // The whole structure is replaced, including the fields that were not compared.
                hostInfo = info;
            }
            finally
            {
                Monitor.Exit (this);
            }
            // Events fire outside the lock, statistics first and then parameters.
            if (statisticsChanged)
            {
                Utility.FireEvent (_hostStatisticsChanged, this);
            }
            if (parametersChanged)
            {
                Utility.FireEvent (_hostParametersChanged, this);
            }
        }

        /// <summary>
        /// Begins an asynchronous request to send the parameters of this updatable copy to the host.
        /// </summary>
        /// <param name="callback">
        /// An AsyncCallback delegate that references the method to be 
        /// invoked when the operation completes.
        /// </param>
        /// <param name="asyncState">
        /// An Object that contains state information for this asynchronous 
        /// request.
        /// </param>
        /// <exception cref="NotSupportedException">
        /// The version of Host has been designated readonly during construction.
        /// </exception>
        /// <returns>An IAsyncResult that references the asynchronous request.</returns>
        public virtual unsafe IAsyncResult BeginUpdate(AsyncCallback callback, Object asyncState)
        {
            MGTI_HOST_INFO info;

            // This throws NotSupportedException on a read-only host before anything is sent.
            EnsureWritable ();
            // Working on a local copy means that setting host_id for the request does not alter
            // this host's stored parameters.
            info = hostInfo;
            info.host_id = HostID;
            return ManagementServices.Instance.BeginSetHostInfo (&info, callback, asyncState);
        }

        /// <summary>
        /// Ends an asynchronous request to update the host, then refreshes the host this copy was
        /// made from, so that the change shows there at once.
        /// </summary>
        /// <param name="asyncResult">
        /// The IAsyncResult returned by a call to BeginUpdate ()
        /// </param>
        public virtual void EndUpdate(IAsyncResult asyncResult)
        {
            ManagementServices.Instance.EndSetHostInfo (asyncResult);
            // Only a copy from GetUpdatableCopy has clonedFrom set. Refreshing the original raises
            // its change events for its subscribers.
            if (clonedFrom != null)
            {
                clonedFrom.Refresh ();
            }
        }

        /// <summary>
        /// Returns a writable copy of this host, whose parameters can be changed and sent to the
        /// host with Update.
        /// </summary>
        public virtual IHost GetUpdatableCopy()
        {
            Host copy = null;

            Monitor.Enter (this);
            try
            {
                // The clone gets its own copy of the hostInfo structure, so setters on the copy
                // leave this host unchanged.
                copy = (Host) MemberwiseClone ();
            }
            finally
            {
                Monitor.Exit (this);
            }
            // The copy is not yet shared, so these fields are set without the lock.
            copy._isReadOnly = false;
            copy.clonedFrom = this;
            // MemberwiseClone copies the event delegates too. Without clearing them, events on the
            // copy would call the original's handlers.
            copy.UnsubscribeAllEventHandlers ();
            return copy;
        }

        /// <summary>
        /// Gets the network interfaces that are enabled on this host.
        /// </summary>
        public virtual IPAddress[] Interfaces
        {
            get
            {
                // Array.ConvertAll throws ArgumentNullException if interfaces is null.
                return Array.ConvertAll (hostInfo.interfaces, IPAddressFromUInt);
            }
        }

        /// <summary>
        /// Returns true if the address is on the subnet of this host's address and SubnetMask.
        /// </summary>
        /// <param name="addr">The address to test.</param>
        public virtual Boolean IsSameSubnet(IPAddress addr)
        {
            return (IPAddressToUInt (addr) & hostInfo.subnetMask) == (IPAddressToUInt (Address) & hostInfo.subnetMask);
        }

        /// <summary>
        /// Gets the subnet of this host: its address under SubnetMask.
        /// </summary>
        public virtual IPAddress SubnetDefault
        {
            get
            {
                return IPAddressFromUInt (IPAddressToUInt (Address) & hostInfo.subnetMask);
            }
        }

        /// <summary>
        /// Gets or sets the network interface that this host uses.
        /// </summary>
        public virtual IPAddress NetInterface
        {
            get
            {
                return IPAddressFromUInt(hostInfo.netInterface);
            }
            set
            {
                // Setters change only this copy's values. Nothing reaches the host until
                // BeginUpdate sends them.
                EnsureWritable();
                hostInfo.netInterface = IPAddressToUInt(value);
            }
        }

        /// <summary>
        /// Gets or sets the subnet mask of the network interface.
        /// </summary>
        public virtual IPAddress SubnetMask
        {
            get
            {
                return IPAddressFromUInt(hostInfo.subnetMask);
            }
            set
            {
                EnsureWritable();
                hostInfo.subnetMask = IPAddressToUInt(value);
            }
        }

        /// <summary>
        /// Gets or sets the multicast address on which this host listens for service registrations.
        /// </summary>
        public virtual IPAddress MulticastIP
        {
            get
            {
                return IPAddressFromUInt(hostInfo.multicastIP);
            }
            set
            {
                EnsureWritable();
                hostInfo.multicastIP = IPAddressToUInt(value);
            }
        }

        /// <summary>
        /// Gets or sets the port of this host.
        /// </summary>
        public virtual uint ServerPort
        {
            get
            {
                return hostInfo.serverPort;
            }
            set
            {
                EnsureWritable();
                hostInfo.serverPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the port on which management services are registered with this host.
        /// </summary>
        public virtual uint ManagementPort
        {
            get
            {
                return hostInfo.managementPort;
            }
            set
            {
                EnsureWritable();
                hostInfo.managementPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the remote interconnect port of this host.
        /// </summary>
        public virtual uint InterconnectPort
        {
            get
            {
                return hostInfo.interconnectPort;
            }
            set
            {
                EnsureWritable();
                hostInfo.interconnectPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the address of the neighbor host this host synchronizes with when it starts.
        /// </summary>
        public virtual IPAddress GatewayAddress
        {
            get
            {
                return IPAddressFromUInt(hostInfo.gatewayAddress);
            }
            set
            {
                EnsureWritable();
                hostInfo.gatewayAddress = IPAddressToUInt(value);
            }
        }

        /// <summary>
        /// Gets or sets the port of the neighbor host this host synchronizes with when it starts.
        /// </summary>
        public virtual uint GatewayPort
        {
            get
            {
                return hostInfo.gatewayPort;
            }
            set
            {
                EnsureWritable();
                hostInfo.gatewayPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the license key of this host.
        /// </summary>
        public virtual string LicenseKey
        {
            get
            {
                return hostInfo.licenseKey;
            }
            set
            {
                EnsureWritable();
                hostInfo.licenseKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum memory of the object store of this host.
        /// </summary>
        public virtual uint MaxStoreMemory
        {
            get
            {
                return hostInfo.maxStoreMemory;
            }
            set
            {
                EnsureWritable();
                hostInfo.maxStoreMemory = value;
            }
        }

        /// <summary>
        /// Gets or sets whether this host rejoins the store without warning.
        /// </summary>
        public virtual bool AutoJoin
        {
            get
            {
                // Any non-zero value reads as true, while the setter only ever stores 1 or 0.
                return hostInfo.autoJoin != 0;
            }
            set
            {
                EnsureWritable();
                hostInfo.autoJoin = value ? 1u : 0u;
            }
        }

        /// <summary>
        /// Gets the maintenance expiration date that the license key gives.
        /// </summary>
        public virtual DateTime MaintenanceExpirationDate
        {
            get
            {
                return ConvertUIntToDate(hostInfo.maintenanceExpirationDate);
            }
        }

        /// <summary>
        /// Gets the license expiration date that the license key gives.
        /// </summary>
        public virtual DateTime LicenseExpirationDate
        {
            get
            {
                return ConvertUIntToDate(hostInfo.licenseExpirationDate);
            }
        }

        /// <summary>
        /// Gets the product version that this host is licensed to run.
        /// </summary>
        public virtual Version LicensedVersion
        {
            get
            {
                return Library.VersionFromULONG(hostInfo.licensedVersion);
            }
        }

        /// <summary>
        /// Gets the maximum number of hosts that the license key allows.
        /// </summary>
        public virtual uint MaxLicensedHost
        {
            get
            {
                return hostInfo.maxLicensedHost;
            }
        }

        /// <summary>
        /// Gets the maximum number of remote clients that the license key allows.
        /// </summary>
        public virtual uint MaxLicensedRemCli
        {
            get
            {
                return hostInfo.maxLicensedRemCli;
            }
        }

        /// <summary>
        /// Gets whether the license key allows remote interconnects.
        /// </summary>
        public virtual bool GeoServerLicensed
        {
            get
            {
                return hostInfo.geoServerLicensed != 0;
            }
        }

        /// <summary>
        /// Gets whether the license key allows APM grid computing.
        /// </summary>
        public virtual bool LargeMultiProcLicensed
        {
            get
            {
                return hostInfo.largeMultiProcLicensed != 0;
            }
        }

        /// <summary>
        /// Gets whether the license key allows grid computing.
        /// </summary>
        public virtual bool GridComputingLicensed
        {
            get
            {
                return hostInfo.gridComputingLicensed != 0;
            }
        }

        /// <summary>
        /// Gets whether the management pack is enabled on this host.
        /// </summary>
        public virtual bool ManagementPackEnabled
        {
            get
            {
                return hostInfo.managementPackEnabled != 0;
            }
        }

        /// <summary>
        /// Gets the version of the SYDAVAN Space host running on this host.
        /// </summary>
        public virtual Version ServerVersion
        {
            get
            {
                return Library.VersionFromULONG(hostInfo.serverVersion);
            }
        }

        /// <summary>
        /// Gets the number of objects stored at this host.
        /// </summary>
        public virtual uint ObjectCount
        {
            get
            {
                return hostInfo.objectCount;
            }
        }

        /// <summary>
        /// Gets the memory, in kilobytes, consumed by the objects stored on this host.
        /// </summary>
        public virtual uint ObjectMemoryKBytes
        {
            get
            {
                return hostInfo.objectMemoryKBytes;
            }
        }

        /// <summary>
        /// Gets the rate at which objects are created on this host.
        /// </summary>
        public virtual uint CreatesPerSecond
        {
            get
            {
                return hostInfo.createsPerSecond;
            }
        }

        /// <summary>
        /// Gets the rate at which objects are read from this host.
        /// </summary>
        public virtual uint ReadsPerSecond
        {
            get
            {
                return hostInfo.readsPerSecond;
            }
        }

        /// <summary>
        /// Gets the rate at which objects are updated on this host.
        /// </summary>
        public virtual uint UpdatesPerSecond
        {
            get
            {
                return hostInfo.updatesPerSecond;
            }
        }

        /// <summary>
        /// Gets the rate at which objects are removed from this host.
        /// </summary>
        public virtual uint DeletesPerSecond
        {
            get
            {
                return hostInfo.deletesPerSecond;
            }
        }
    }
}
