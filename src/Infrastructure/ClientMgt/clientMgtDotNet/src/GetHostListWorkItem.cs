using System;

namespace Sydavan.ClientMgt
{
	internal class GetHostListWorkItem : WorkItem
	{
		public HostDescription[]  hostDescription;

		public GetHostListWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			hostDescription = null;
		}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(GetHostListWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetHostListWorkItem).GetHashCode();
		}
	}
}
