using System;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Defines properities and methods tht require access to a remote SYDAVAN Space host. This interface defines
    /// the parameters and methods required to link two (or more) SYDAVAN Space domains to form a federation of space
    /// domains, thereby providing access to objects in nearby simple domains.
    /// </summary>
    public interface IRemoteStore : IComparable
    {
        /// <summary>
        /// Gets the latest status information for this remote store.
        /// </summary>
        void Refresh();
        /// <summary>
        /// Asynchronous form of Refresh, which gets the latest status of this remote store. Pass
        /// the IAsyncResult returned here to EndRefresh. Refresh is the only operation here with a
        /// Begin/End pair. Test, Start, Sync and Stop are declared only in their synchronous form,
        /// so callers that must not block need their own threading around them.
        /// </summary>
        IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState);
        /// <summary>
        /// Completes a BeginRefresh call and takes the IAsyncResult that call returned.
        /// </summary>
        void EndRefresh(IAsyncResult asyncResult);

        /// <summary>
        /// Name of this remote store
        /// </summary>
        string Name { get ; }

        /// <summary>
        /// The current operating status of this remote store.
        /// </summary>
        StoreStatus Status { get ; }

        /// <summary>
        /// True when a sychronization session is in progress with a remote store.
        /// </summary>
        bool Syncing { get ; }

        /// <summary>
        /// The value of Object Store, Remote Interconnect, Request Rate.
        /// For a remote inteconnect that is active and uses a management port
        /// to send requests, this read only property reflects the aggregated
        /// sum of the rate with which objects are being requested from the
        /// remote interconnect.
        /// </summary>
        int RequestRate { get ; }

        /// <summary>
        /// Number of gateways in active state.
        /// </summary>
        int ActiveGateways { get ; }

        /// <summary>
        /// Gets the IGatewayCollection for this RemoteStore
        /// </summary>
        IGatewayCollection Gateways { get ; }

        /// <summary>
        /// Gets or sets the management port that this remote store listens on
        /// </summary>
        int ManagementPort { get ; set ; }

        /// <summary>
        /// Gets or sets the flag the determines if this remote store automatically starts when its connected
        /// to an active store group
        /// </summary>
        bool AutoStart { get ; set ; }

        /// <summary>
        /// Performs a compliance test on this remote store
        /// </summary>
        void Test();

        /// <summary>
        /// Starts this remote store
        /// </summary>
        void Start();

        /// <summary>
        /// Initiates a data sychronization session with another stand-alone SYDAVAN Space host.
        /// </summary>
        void Sync();

        /// <summary>
        /// Stops this remote store
        /// </summary>
        void Stop();

        /// <summary>
        /// Event delegate notifying the client whenever this remote store's status has changed
        /// </summary>
        event RemoteStoreChangedEventHandler RemoteStoreStatusChanged;

        /// <summary>
        /// Event delegate notifying the client whenever this remote store's statistics have changed
        /// </summary>
        event RemoteStoreChangedEventHandler RemoteStoreStatisticsChanged;
    }
} // namespace
