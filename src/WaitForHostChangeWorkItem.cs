using System;

namespace Sydavan.ClientMgt
{
	internal class WaitForHostChangeWorkItem : WorkItem
	{
		// The ID of the host that is being examined
		private uint _host_id;

		// Holds the latest host_info object.
		public MGTI_HOST_INFO host_info;

		/// <summary>
		/// WorkItemComparer checks that both items have the same runtime type first, so the cast
		/// holds. Waits on one host are merged into one queued request.
		/// </summary>
		internal override bool IsEquivalentRequest(object workItem)
		{
			return ((WaitForHostChangeWorkItem)workItem)._host_id == _host_id;
		}

		/// <summary>
		/// Instantiates a new WaitForHostChangeWorkItem object and calls the WorkItem
		/// default constructor
		/// </summary>
		/// <param name="host_id">The host_id of the host for which we are waiting for a change.</param>
		/// <param name="callback">An AsyncCallback that gets fired when the do work has been completed.</param>
		/// <param name="asyncState">An extra object provided by the caller to hold user-defined information</param>
		public WaitForHostChangeWorkItem(uint host_id, AsyncCallback callback, object asyncState)
			: base(callback, asyncState)
		{
			_host_id = host_id;
		}

		/// <summary>
		/// Performs the work required by this workitem to complete the asynchronous request.
		/// </summary>
		public override void DoWork()
		{
			try
			{
				int tempStatus;

				tempStatus = CLIMGT_Interop.Climgt_await_host_change(_host_id);
				Utility.DbgTrace("Climgt_await_host_change(); returns {0}", (StateServerErrors)tempStatus);
				// Stored for the caller to read rather than thrown; null on success.
				AsyncResult.Exception = TranslateStatus(_host_id, tempStatus);
			}
			catch (System.Threading.ThreadAbortException) 
			{
				// The runtime raises the abort again when this block ends.
				Utility.DbgTrace("Climgt_await_host_change() - thread aborted");
			}
		}
	}
}
