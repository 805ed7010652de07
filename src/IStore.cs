using System;
using System.Collections.Specialized;

namespace Sydavan.ClientMgt
{
	/* ------------------------------ */
	/* Store Interface (Public)       */
	/* ------------------------------ */
	/// <summary>
    /// Provides properties and methods that monitor and administer
    /// an entire space consisting of one or more SYDAVAN Space hosts.
    /// </summary>
    public interface IStore
    {
        /// <summary>
        /// Indicates whether auto refresh is on (true) or not (false). When this property is set
        /// to true, a refresh request is sent to all space hosts in the domain and for all
        /// remote stores in the active group.
        /// Usually, you set this property to false until you add, remove, or perform other
        /// administrative tasks on the hosts or remote stores in the active group.
        /// Set this property to true only
        /// when you are finished administering the active group and want to monitor
        /// the services.
        /// When this property is set to false, you can explicitly
        /// make refresh requests by calling the <c>Refresh</c> method.
        /// </summary>
        bool AutoRefresh { get ; set ; }

        /// <summary>
        /// Gets the <h>IHostCollection</h> that contains the SYDAVAN Space hosts that
        /// have joined the management domain.
        /// </summary>
        IHostCollection Hosts { get; }

        /// <summary>
        /// Read-only. The interface gives no way to replace the BackupRestore instance, only to
        /// reach the one the store exposes.
        /// </summary>
        BackupRestore BackRest { get ; }

        /* methods */

        /// <summary>
        ///  return an array of application names
        /// </summary>
        /// <returns>StringCollection of Application names</returns>
        StringCollection GetAppNames();

        /// <summary>
        /// Asynchronous form of GetAppNames. The StringCollection of application names comes back
        /// only from EndGetAppNames, not from this call or the callback argument.
        /// </summary>
        IAsyncResult BeginGetAppNames(AsyncCallback callback, Object asyncState);
        /// <summary>
        /// Completes a BeginGetAppNames call, takes the IAsyncResult that call returned, and
        /// returns the application names.
        /// </summary>
        StringCollection EndGetAppNames(IAsyncResult asyncResult);
        /// <summary>
        /// Explicit refresh of the whole store. According to the AutoRefresh summary, this is how
        /// callers get refreshed data while AutoRefresh is false. BeginRefresh and EndRefresh form
        /// the asynchronous pair.
        /// </summary>
        void Refresh();
        IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState);
        void EndRefresh(IAsyncResult asyncResult);

        /// <summary>
        /// stop all hosts
        /// </summary>
		void StopAllHosts();
        /// <summary>
        /// Asynchronous form of StopAllHosts. Pass the IAsyncResult returned here to
        /// EndStopAllHosts. Each host-wide operation below follows the same triple of a blocking
        /// call plus a Begin/End pair, with the IAsyncResult from Begin handed back to End.
        /// </summary>
        IAsyncResult BeginStopAllHosts(AsyncCallback callback, Object asyncState);
        void EndStopAllHosts(IAsyncResult asyncResult);

        /// <summary>
        /// start all hosts
        /// </summary>
        void StartAllHosts();
        /// <summary>
        /// Asynchronous form of StartAllHosts. The IAsyncResult returned here goes to
        /// EndStartAllHosts.
        /// </summary>
        IAsyncResult BeginStartAllHosts(AsyncCallback callback, Object asyncState);
        void EndStartAllHosts(IAsyncResult asyncResult);

        /// <summary>
        /// restart all hosts
        /// </summary>
        void RestartAllHosts();
        /// <summary>
        /// Asynchronous form of RestartAllHosts. The IAsyncResult returned here goes to
        /// EndRestartAllHosts.
        /// </summary>
        IAsyncResult BeginRestartAllHosts(AsyncCallback callback, Object asyncState);
        void EndRestartAllHosts(IAsyncResult asyncResult);

        /// <summary>
        /// Free the object memory on all host in this store group
        /// </summary>
        void ClearAllObjects();
        /// <summary>
        /// Asynchronous form of ClearAllObjects, which frees object memory on every host in the
        /// store group. The IAsyncResult returned here goes to EndClearAllObjects.
        /// </summary>
        IAsyncResult BeginClearAllObjects(AsyncCallback callback, Object asyncState);
        void EndClearAllObjects(IAsyncResult asyncResult);

        /// <summary>
        /// start the store compliance test On host with the lowest ID in storegroup.
        /// </summary>
        void TestStore();
        /// <summary>
        /// Asynchronous form of TestStore. Its summary says the compliance test starts on the host
        /// with the lowest ID in the store group, not on every host. The IAsyncResult returned here
        /// goes to EndTestStore.
        /// </summary>
        IAsyncResult BeginTestStore(AsyncCallback callback, Object asyncState);
        void EndTestStore(IAsyncResult asyncResult);

        /* A little plumbing for the Zero Admin Package */
        
        /// <summary>
        /// Called by management package to provide support
        /// from commands that must follow a STATE server operation
        /// </summary>
        /// <param name="callback">callback to be invoked</param>
        /// <param name="asyncState">argument to asynch completion</param>
        void QueueAsyncCallback(AsyncCallback callback, Object asyncState);

        /* read only properties */

        /// <summary>
        /// The store's operating status: active, inactive, readonly, notready.
        /// </summary>
        StoreStatus Status { get; }

        /// <summary>
        /// Specifies the total number of objects that are currently stored at all
        /// SYDAVAN Space hosts in the active group.
        /// </summary>
        uint ObjectCount { get; }

        /// <summary>
        /// Specifies the amount of memory (in kilobytes) consumed by the objects
        /// stored on all SYDAVAN Space hosts in the active group.
        /// </summary>
        uint ObjectMemoryKBytes { get; }

        /// <summary>
        /// Specifies the amount of memory, rounded down and in megabytes,
        /// consumed by the objects stored on all SYDAVAN Space hosts in the active
        /// group.
        /// </summary>
        uint ObjectMemoryMegabytes { get; }

        /// <summary>
        /// Specifies the number of partitions that each SYDAVAN Space host actually
        /// is using to scale the object store.  Because the value of Object Store,
        /// Partitions, Optimal for each host is likely to differ, the actual
        /// partition value for each host can also vary.  The median value is
        /// provided in this return value.
        /// </summary>
        uint PartitionCount { get; }

        /// <summary>
        /// Specifies the write rate, in objects per second, for all of the SYDAVAN
        /// Space hosts in the active group.
        /// </summary>
        uint CreatesPerSecond { get; }

        /// <summary>
        /// Specifies the read rate, in objects per second, for all of the SYDAVAN
        /// Space hosts in the active group.
        /// </summary>
        uint ReadsPerSecond { get; }

        /// <summary>
        /// Specifies the update rate, in objects per second, for all of the SYDAVAN
        /// Space hosts in the active group.
        /// </summary>
        uint UpdatesPerSecond { get; }

        /// <summary>
        /// Specifies the delete rate, in objects per second, for all of the SYDAVAN
        /// Space hosts in the active group.
        /// </summary>
        uint DeletesPerSecond { get; }

        /// <summary>
        /// Specifies the number of SYDAVAN Space hosts currently operational in
        /// the active group.
        /// </summary>
        uint ActiveHostCount { get; }

        /// <summary>
        /// Event delegate notifying the client whenever the status of any host in this store group has changed
        /// </summary>
        event StoreChangedEventHandler StoreStatusChanged;

        /// <summary>
        /// Event delegate notifying the client whenever any hosts' statistics in this store group have changed
        /// </summary>
        event StoreChangedEventHandler StoreStatisticsChanged;

        /// <summary>
        /// Event delegate notifying the client whenever the local host availability has changed
        /// </summary>
        event LocalHostAvailabilityChangedHandler LocalHostAvailabilityChanged;
        
    } // Store
} // namespace
