using System;
using System.Collections;
using System.Net;

namespace Sydavan.ClientMgt
{
    /// <summary>
    /// Defines the address and port of a gateway to a remote store.
    /// </summary>
    public interface IGateway : IComparable
    {
        /// <summary>
        /// IP address of this gateway
        /// </summary>
        IPAddress IPAddress { get ; }

        /// <summary>
        /// Port of this gateway
        /// </summary>
        int Port { get ; }
    }

    /// <summary>
    /// Provides properties and methods for the collection of gateways of a remote store.
    /// </summary>
    public interface IGatewayCollection : ICollection
    {
        /// <summary>
        /// Gets the IGateway with the specified index
        /// </summary>
        IGateway this[int index] { get ; }

        /// <summary>
        /// Adds a gateway with the specified address and port
        /// </summary>
        /// <param name="ip">IP address of the gateway</param>
        /// <param name="serverPort">Port of the gateway</param>
        void Add(IPAddress ip, int serverPort);

        /// <summary>
        /// Removes the gateway with the specified address and port
        /// </summary>
        /// <param name="ip">IP address of the gateway</param>
        /// <param name="serverPort">Port of the gateway</param>
        void Remove(IPAddress ip, int serverPort);

        /// <summary>
        /// Refresh the state of this collection
        /// </summary>
        void Refresh();

        /// <summary>
        /// Populate this collection
        /// </summary>
        void Populate();
        /// <summary>
        /// Asynchronous form of Populate using the Begin/End pattern. Pass the IAsyncResult
        /// returned here to EndPopulate. Refresh, Add and Remove have no Begin/End pair, so callers
        /// can only run them synchronously through this interface.
        /// </summary>
        IAsyncResult BeginPopulate(AsyncCallback callback, Object asyncState);
        /// <summary>
        /// Completes a BeginPopulate call and takes the IAsyncResult that call returned.
        /// </summary>
        void EndPopulate(IAsyncResult asyncResult);
    }
} // namespace
