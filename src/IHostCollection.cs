using System;
using System.Collections;
using System.Net;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Defines properties and members that set and retrieve information 
    /// about the hosts in an IHostCollection.
    /// </summary>
    public interface IHostCollection : ICollection
    {
        /// <summary>
        /// Gets the enumerator
        /// </summary>
        /// <returns>An enumerator that enumerates over this IHostCollection.
        /// </returns>
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Copies the members of this HostCollection to the specified array, starting
        /// at specified index
        /// </summary>
        /// <param name="array">Array to copy the hosts to</param>
        /// <param name="index">The index to start copying the hosts</param>
        new void CopyTo(Array array, int index);

        /// <summary>
        /// Number of hosts this IHostCollection
        /// </summary>
        new int Count { get ; }

        /// <summary>
        /// SyncRoot for this IHostCollection
        /// </summary>
        new object SyncRoot  { get ; }

        /// <summary>
        /// IsSynchronized flag for this IHostCollection
        /// </summary>
        new bool IsSynchronized { get ; }

        /// <summary>
        /// Positional access by integer index. The IPAddress indexer below looks a host up by its
        /// address instead. Both are read-only, so hosts cannot be replaced through either indexer.
        /// HostAdded and HostRemoved report membership changes, which can shift the host at a given
        /// index.
        /// </summary>
        IHost this [int index] { get ; }

        /// <summary>
        /// Gets the IHost with the specified IPAddress.
        /// 
        /// </summary>
        IHost this[IPAddress ipAddress] { get ; }

        /// <summary>
        /// returns true if this collection contains a host IP address that
        /// matches the argument
        /// </summary>
        /// <param name="ipAddress">Ip Address to lookup in the host collection</param>
        bool Contains(IPAddress ipAddress);

        /// <summary>
        /// Refretch this host collection and all of its hosts.
        /// </summary>
        void Refresh();
        /// <summary>
        /// Asynchronous form of Refresh, which refreshes this collection and all of its hosts. Pass
        /// the IAsyncResult returned here to EndRefresh.
        /// </summary>
        IAsyncResult BeginRefresh(AsyncCallback callback, Object asyncState);
        /// <summary>
        /// Completes a BeginRefresh call and takes the IAsyncResult that call returned.
        /// </summary>
        void EndRefresh(IAsyncResult asyncResult);

        /// <summary>
        /// Event delegate notifying the client whenever a host has been added to this host collection
        /// </summary>
        event HostChangedEventHandler HostAdded;

        /// <summary>
        /// Event delegate notifying the client whenever a host has been removed from this host collection
        /// </summary>
        event HostChangedEventHandler HostRemoved;
    }
} // namespace
