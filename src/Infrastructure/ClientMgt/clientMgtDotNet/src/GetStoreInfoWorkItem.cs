using System;

namespace Sydavan.ClientMgt
{
	internal class GetStoreInfoWorkItem : WorkItem
	{
		public MGTI_STOR_INFO	store_info;

		public GetStoreInfoWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) {}	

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
