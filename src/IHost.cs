using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Sydavan.ClientMgt
{
    /* ------------------------ */
    /* Hosts Interface (public) */
    /* ------------------------ */

    /// <summary>
    /// Defines properties and methods that are used to monitor and administer
    /// a single SYDAVAN Space host.
    /// </summary>
    public interface IHost: IComparable
    {
        /// <summary>
        /// IP address of the host.
        /// </summary>
        IPAddress Address { get ; set ; }

        /// <summary>
        /// List of network interfaces that are currently enabled on this host.
        /// For details and requirements of network interfaces, see
        /// the SYDAVAN Administration Guide.
        /// </summary>
        IPAddress[] Interfaces { get ; }

        /// <summary>
        /// Operational status of the SYDAVAN Space host.
        /// </summary>
        HostStatus Status { get ; }

        /// <summary>
        /// True if this is the local host
        /// </summary>
        bool IsLocal { get ; }

        /// <summary>
        /// Method used in conjunction with Refresh so that Property changes are available
        /// immediately.
        /// </summary>
        /// <returns>IHost that is a newly allocated copy of this host</returns>
        IHost GetUpdatableCopy();
        
        /// <summary>
        /// Synchronous refresh of this host. GetUpdatableCopy is documented for use together with
        /// Refresh so that property changes are available immediately. BeginRefresh and EndRefresh
        /// are the asynchronous pair; the IAsyncResult from BeginRefresh goes to EndRefresh.
        /// </summary>
        void Refresh();
        IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState);
        void EndRefresh(IAsyncResult asyncResult);

        /// <summary>
        /// Synchronous Update, with BeginUpdate and EndUpdate as its asynchronous pair. Every
        /// operation on this host follows the same triple: a blocking call, a Begin method that
        /// takes a callback and state object and returns an IAsyncResult, and an End method that
        /// takes that IAsyncResult back. Keep the triples in step when adding an operation.
        /// </summary>
        void Update();
        IAsyncResult BeginUpdate(AsyncCallback callback, Object asyncState);
        void EndUpdate(IAsyncResult asyncResult);

        /// <summary>
        /// Starts the host. BeginStart and EndStart are the asynchronous form, and EndStart must
        /// receive the IAsyncResult that BeginStart returned. Status is the read-only property that
        /// reports the host's operational state.
        /// </summary>
        void Start();
        IAsyncResult BeginStart(AsyncCallback callback, Object asyncState);
        void EndStart(IAsyncResult asyncResult);

        /// <summary>
        /// Stops the host, either blocking here or through BeginStop and EndStop. StopAllHosts on
        /// IStore covers every host in the store group, and this call covers only this one.
        /// </summary>
        void Stop();
        IAsyncResult BeginStop(AsyncCallback callback, Object asyncState);
        void EndStop(IAsyncResult asyncResult);

        /// <summary>
        /// Restarts the service on this host, blocking or through BeginRestartService and
        /// EndRestartService. RestartAllHosts on IStore is the group-wide counterpart.
        /// </summary>
        void RestartService();
        IAsyncResult BeginRestartService(AsyncCallback callback, Object asyncState);
        void EndRestartService(IAsyncResult asyncResult);

        /// <summary>
        /// Specifies an alternate network interface to use on this SYDAVAN Space host.
        /// This interface might have a different IP address from the address configured
        /// in ssp.conf. NetInterface must have the same subnet as the host's own network interface.
        /// For details and requirements of network interfaces, see
        /// the SYDAVAN Administration Guide.
        /// </summary>
        IPAddress NetInterface { get ; set ; }

        /// <summary>
        /// Specifies the subnet mask for the network interface defined in NetInterface.
        /// </summary>
        IPAddress SubnetMask { get ; set ; }

        /// <summary>
        /// returns true if the argument is on the same subnet as this space host's
        /// ip address and the subnet mask set by the SubnetMask property.
        /// </summary>
        /// <param name="addr">IP address to determine if its on the same subnet
        /// as the space host's IP</param>
        /// <returns>true if the argument is on the same subnet as this space host's
        /// ip address and the subnet mask set by the SubnetMask property.</returns>
        bool IsSameSubnet(IPAddress addr);

        /// <summary>
        /// Get the default instance of the SYDAVAN Space host; this property returns the
        /// host with an IP address that the management API used to find
        /// gateways.
        /// </summary>
        IPAddress SubnetDefault { get; }

        /// <summary>
        /// Specifies the multicast IP address on which this SYDAVAN Space host is configured
        /// to listen for service registration requests from SYDAVAN Communications Library services.
        /// </summary>
        IPAddress MulticastIP { get ; set ; }

        /// <summary>
        /// Specifies the SYDAVAN Space host port.
        /// </summary>
        uint ServerPort { get ; set ; }

        /// <summary>
        /// Specifies the port number on which management services are registered with
        /// the SYDAVAN Space host.
        /// </summary>
        uint ManagementPort { get ; set ; }

        /// <summary>
        /// Specifies the remote interconnect port on which the SYDAVAN Space host
        /// listens for connect requests from hosts.
        /// </summary>
        uint InterconnectPort { get ; set ; }

        /// <summary>
        /// Specifies the multicast address of a neighbor SYDAVAN Space host to which this host should try to
        /// synchronize its object store with when it starts up.
        /// </summary>
        IPAddress GatewayAddress { get ; set ; }

        /// <summary>
        /// Specifies the multicast port of a neighbor SYDAVAN Space host to which this host should try to
        /// synchronize its object store with when it starts up.
        /// </summary>
        uint GatewayPort { get ; set ; }

        /// <summary>
        /// Specifies the license key string for the SYDAVAN Space host.
        /// </summary>
        string LicenseKey { get ; set ; }

        /// <summary>
        /// Specifies the maximum number of objects that the SYDAVAN Space objectstore
        /// can contain before it starts to use the disk.
        /// </summary>
        uint MaxStoreMemory { get ; set ; }

        /// <summary>
        /// Controls whether the host automatically rejoins or tries join without warning
        /// following a problem that caused the host to leave the network of space hosts.
        /// When true the warning message is suppressed.
        /// </summary>
        bool AutoJoin { get ; set ; }

        /* read-only properties */

        /// <summary>
        /// Specifies the host's expiration date.
        /// The license key determines when this host expires.
        /// </summary>
        DateTime MaintenanceExpirationDate { get ; }

        /// <summary>
        /// Specifies the license expiration date.
        /// The license key determines when this host expires.
        /// </summary>
        DateTime LicenseExpirationDate { get ; }

        /// <summary>
        /// Specifies the major and minor version numbers of the SYDAVAN Space
        /// product that this host is licensed to run.
        /// Note: this reflects product release numbers (that is Version 2.1),
        /// not SYDAVAN Space host program version numbers (that is 2.0).
        /// </summary>
        Version LicensedVersion { get ; }

        /// <summary>
        /// Gets the maximum number of SYDAVAN Space hosts the license key allows to join
        /// this management service domain.
        /// </summary>
        uint MaxLicensedHost { get ; }

        /// <summary>
        /// Gets the maximum number of remote clients that the license key allows
        /// to connect with this SYDAVAN Space host.
        /// </summary>
        uint MaxLicensedRemCli { get ; }

        /// <summary>
        /// Determines whether the license key allows the use of remote interconnects.
        /// </summary>
        bool GeoServerLicensed { get ; }

        /// <summary>
        /// True if license key allows APM grid computing.
        /// </summary>
        bool LargeMultiProcLicensed { get ; }

        /// <summary>
        /// True if license key allows for grid computing.
        /// </summary>
        bool GridComputingLicensed { get ; }

        /// <summary>
        /// Specifies the major and minor version numbers of the SYDAVAN Space host
        /// that is running on this host.
        /// </summary>
        Version ServerVersion { get ; }

        /* statistics */
        /// <summary>
        /// Specifies the number of objects that are currently stored at
        /// this SYDAVAN Space host.
        /// </summary>
        uint ObjectCount { get ; }

        /// <summary>
        /// Specifies the amount of memory (in kilobytes) consumed by the objects
        /// stored on this SYDAVAN Space host.
        /// </summary>
        uint ObjectMemoryKBytes { get ; }

        /// <summary>
        /// Specifies the amount of memory (in megabytes, rounded down)
        /// consumed by the objects stored on this SYDAVAN Space host.
        /// </summary>
        uint ObjectMemoryMegabytes { get ; }

        /// <summary>
        /// Specifies the rate at which new objects are being written
        /// to this SYDAVAN Space host, measured in objects per second.
        /// </summary>
        uint CreatesPerSecond { get ; }

        /// <summary>
        /// Specifies the rate at which objects have been read from this host, measured
        /// in objects per second. These values are the sum of both destructive
        /// and nondestructive reads with and without transaction ids.
        /// </summary>
        uint ReadsPerSecond { get ; }

        /// <summary>
        /// Specifies the rate at which objects have been updated, measured
        /// in objects per second.
        /// </summary>
        uint UpdatesPerSecond { get ; }

        /// <summary>
        /// Specifies the rate at which objects have been removed from this host.
        /// This includes deletions resulting from both destructive reads and
        /// updates that replaced a transaction-id value.
        /// </summary>
        uint DeletesPerSecond { get ; }

        /// <summary>
        /// Read-only in this interface, like the license and statistics values. No setter is
        /// declared, so it cannot be changed through IHost. It sits with the statistics, before the
        /// three change events.
        /// </summary>
        bool ManagementPackEnabled { get; }

        /// <summary>
        /// Event delegate notifying the client whenever the status of this host has changed
        /// </summary>
        event HostChangedEventHandler HostStatusChanged;

        /// <summary>
        /// Event delegate notifying the client whenever the host statistics have changed
        /// </summary>
        event HostChangedEventHandler HostStatisticsChanged;

        /// <summary>
        /// Event delegate notifying the client whenever the host configuration parameters have changed
        /// </summary>
        event HostChangedEventHandler HostParametersChanged;
    }// IHost

} // Sydavan.ClientMgt
