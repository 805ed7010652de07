/*
 * Fetches details for one host, given as a uint address, into host_info and returns the item
 * itself as AsyncResult.Result.
 */
using System;

namespace Sydavan.ClientMgt
{				
	internal class GetHostInfoWorkItem : WorkItem
	{
		uint			_host_id;

		public MGTI_HOST_INFO	host_info;

		public GetHostInfoWorkItem(uint host_id, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			_host_id = host_id;
		}	

		public override void DoWork()
		{
			int result;
			result = CLIMGT_Interop.Climgt_get_host_info(_host_id, out host_info);
			Utility.DbgTrace("Climgt_get_host_info({0}); returns {1}", Utility.IPAddressFromUInt(_host_id), (StateServerErrors)result);
			AsyncResult.Exception = TranslateStatus(_host_id, result);
			AsyncResult.Result = this;
		}

		internal override bool IsEquivalentRequest(object workItem)
		{
			// Matches on host id alone; the cast requires workItem to be a GetHostInfoWorkItem, or
			// it throws InvalidCastException.
			return (((GetHostInfoWorkItem)workItem)._host_id == _host_id);
		}

		internal override int GetRequestHashCode()
		{
			return (int)_host_id | (typeof(GetHostInfoWorkItem).GetHashCode() << 5);
		}
	}
}
