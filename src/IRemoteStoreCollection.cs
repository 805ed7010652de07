using System;
using System.Collections;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Provides properties and methods that define collections of
    /// remote stores. These collections represent an entire group of IRemoteStores.
    /// </summary>
    public interface IRemoteStoreCollection : ICollection
    {
        /// <summary>
        /// Get the enumerator
        /// </summary>
        /// <returns>Enumerator that enumerates over this IRemoteStoreCollection</returns>
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Copies the members of this collection to the specified array, starting
        /// at specified index
        /// </summary>
        /// <param name="array">Array to copy the remote stores to</param>
        /// <param name="index">The index to start copying the remote stores</param>
        new void CopyTo(Array array, int index);

        /// <summary>
        /// Number of items in this IRemoteStoreCollection
        /// </summary>
        new int Count { get ; }

        /// <summary>
        /// SyncRoot for this IRemoteStoreCollection
        /// </summary>
        new object SyncRoot { get ; }

        /// <summary>
        /// IsSynchronized flag for this IRemoteStoreCollection
        /// </summary>
        new bool IsSynchronized { get ; }

        /// <summary>
        /// Gets the IRemoteStore with the specified name
        /// </summary>
        IRemoteStore this[string name] { get ; }

        /// <summary>
        /// Gets the IRemoteStore with the specified index
        /// </summary>
        IRemoteStore this[int index] { get ; }

        /// <summary>
        /// Refresh the state of this collection
        /// </summary>
        void Refresh();
        /// <summary>
        /// Asynchronous form of Refresh, with the IAsyncResult passed on to EndRefresh. Refresh is
        /// the only collection operation with a Begin/End pair. Add, Remove, StartAll, SyncAll and
        /// StopAll exist only in synchronous form. RemoteStoreAdded and RemoteStoreRemoved report
        /// changes in membership.
        /// </summary>
        IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState);
        /// <summary>
        /// Completes a BeginRefresh call and takes the IAsyncResult that call returned.
        /// </summary>
        void EndRefresh(IAsyncResult asyncResult);

        /// <summary>
        /// Adds a remote store to this store group
        /// </summary>
        /// <param name="storeName">The name of this remote store</param>
        /// <param name="managementPort">The port to communicate with</param>
        /// <param name="bootstrapGateway">Bootstrap gateway to attach to</param>
        void Add(string storeName, int managementPort, IGateway bootstrapGateway);

        /// <summary>
        /// Removes the remote store with the specified name from this collection
        /// </summary>
        /// <param name="storeName">The name of the IRemoteStore to remove</param> 
        void Remove(string storeName);

        /// <summary>
        /// Start all remote stores in this store group
        /// </summary>
        void StartAll();

        /// <summary>
        /// Sync all remote stores in this store group
        /// </summary>
        void SyncAll();

        /// <summary>
        /// Stop all remote stores in this store group
        /// </summary>
        void StopAll();

        /// <summary>
        /// Event delegate notifying the client whenever a IRemoteStore is added to this IRemoteStoreCollection
        /// </summary>
        event RemoteStoreChangedEventHandler RemoteStoreAdded;

        /// <summary>
        /// Event delegate notifying the client whenever a IRemoteStore is removed from this IRemoteStoreCollection
        /// </summary>
        event RemoteStoreChangedEventHandler RemoteStoreRemoved;
    }
} // namespace
