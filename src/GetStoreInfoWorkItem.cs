/*
 * Fetches store-wide information into store_info in one native call; the caller reads that field
 * through the item returned as Result, and any two such requests count as equivalent.
 */
using System;

namespace Sydavan.ClientMgt
{
	internal class GetStoreInfoWorkItem : WorkItem
	{
		public MGTI_STOR_INFO	store_info;

		public GetStoreInfoWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) {}	

		public override void DoWork()
		{
			int result;
			result = CLIMGT_Interop.Climgt_get_store_info(out store_info);
			Utility.DbgTrace("Climgt_get_store_info(); returns {0}", (StateServerErrors)result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(GetStoreInfoWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetStoreInfoWorkItem).GetHashCode();
		}
	}
}
