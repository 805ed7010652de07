using System;
using System.Collections;
using System.Net;

namespace Sydavan.ClientMgt
{
	public partial class GatewayCollection
	{
		/// <summary>
		/// Creates the collection of the given gateways of a remote store, held in order.
		/// </summary>
		/// <param name="remoteStore">The remote store the gateways lead to.</param>
		/// <param name="numGateways">The number of gateway descriptions.</param>
		/// <param name="gatewayList">The gateway descriptions.</param>
		unsafe protected internal GatewayCollection(RemoteStore remoteStore, int numGateways, MGTI_GATEWAY_DESCR* gatewayList)
		{
			_remoteStore = remoteStore;
			_gatewayList = new ArrayList(numGateways);
			for (int n = 0; n < numGateways; n++)
			{
				// IPAddress.Parse throws FormatException on a name that is not an address literal,
				// and the whole collection is then not built.
				_gatewayList.Add(new Gateway(IPAddress.Parse(gatewayList[n].gatewayName), (int)gatewayList[n].svrPort));
			}
			// Sorting with Gateway.CompareTo matters: the merge in Refresh walks this list and the
			// live list index by index, and it is only correct when both are in this order.
			_gatewayList.Sort();
		}

		/// <summary>
		/// Ends a pending asynchronous refresh request: merges the gateways of the remote store's
		/// information into this collection.
		/// </summary>
		/// <param name="asyncResult">An IAsyncResult object.</param>
		unsafe public void EndRefresh(IAsyncResult asyncResult)
		{
			MGTI_REM_STORE_INFO storeInfo = ManagementServices.Instance.EndGetRemoteStoreInfo(asyncResult);

			// The array is pinned only for this call, so Refresh must not keep the pointer.
			fixed (MGTI_GATEWAY_DESCR* gateways = storeInfo.gateways)
			{
				Refresh((int)storeInfo.numGateways, gateways);
			}
		}
	}
}
