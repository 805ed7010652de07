/*
 * Reads the host list with a count-then-fill pair of Climgt_get_host_list calls and wraps each
 * entry in a HostDescription for the caller.
 */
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

		public override void DoWork()
		{
			int result;
			uint count = 0;
			MGTI_HOST_STAT[] hostList = null;

			// The null call only sets count. If it fails, hostDescription stays null and the trace
			// shows 0 hosts; a count of 4 instead gives two four-slot arrays.
			result = CLIMGT_Interop.Climgt_get_host_list(null, ref count);
			if (result == (int)StateServerErrors.OK)
			{
				hostList = new MGTI_HOST_STAT[count];
				result = CLIMGT_Interop.Climgt_get_host_list(hostList, ref count);
				hostDescription = new HostDescription[count];
				for (uint i = 0; i < count; i++)
					hostDescription[i].mgti_wrapper = hostList[i];
			}
			Utility.DbgTrace("Climgt_get_host_list(); returns {0}, {1} hosts", (StateServerErrors)result, count);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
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
