using System;
using System.Net;
using System.Threading;
using System.Collections.Specialized;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Encapsulates all client operations that can be invoked through the management API.  Queues
	/// operations for processing; does not allow multiple concurrent server operations.
    ///    
    /// This class is a Singleton, although there is no class constructor that requires that it be a
    /// singleton, per se.  However, the SYDAVAN Management Infrastructure only allows one open
    /// connection to the client, so the ManagementServices class is really a singleton
    /// by accident.
	/// </summary>
	internal class ManagementServices : AsyncServices, IDisposable
	{
		// The singleton instance
		private static ManagementServices _instance = null;


		/// <summary>
		/// Determines whether the client has been finalized. 
		/// </summary>
		private bool _isDisposed;

		/// <summary>
		/// Instantiates a new ManagementServices object
		/// </summary>
		protected ManagementServices()
		{
			// Outside subclasses, Instance is the only caller of this constructor.
			_isDisposed = false;
		}

		/// <summary>
		/// Cleans up any resources that are being held by this object.
		/// </summary>
		public virtual void Dispose()
		{
			// Cleanup lives in Dispose(bool), the one place for subclasses to extend it.
			Dispose(true);
		}

		/// <summary>
		/// Performs the cleanup. 
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Later calls return here, so the close request goes out at most once per object.
			if (_isDisposed)
				return;

			// Set before the native call, so a throwing close is not retried by a later Dispose.
			_isDisposed = true;

			CLIMGT_Interop.Climgt_request_close(1u);
		}

		/// <summary>
		/// Instantiates (if necessary) the singleton object
		/// </summary>
		/// <returns>The singleton instance of the SYDAVANClientMgmt object</returns>
		public static ManagementServices Instance
		{
			get
			{
				// The unlocked first check keeps reads of an existing instance free of locking.
				if (_instance == null)
				{
					// Locking the Type object serializes first creation across threads.
					Monitor.Enter(typeof(ManagementServices));
					try
					{
						// Rechecked under the lock: a thread that waited here while another
						// created the instance must not make a second one.
						if (_instance == null)
						{
							_instance = new ManagementServices();
						}
					}
					finally
					{
						Monitor.Exit(typeof(ManagementServices));
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// Queues an asynchronous request to do a command, and returns an object that contains information about the request's execution.
		/// </summary>
		/// <param name="host_id">The ID of the host that executes the command.</param>
		/// <param name="command">The command to execute.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about the command
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginDoCommand(uint host_id, uint command, AsyncCallback callback, object asyncState)
		{
			DoCommandWorkItem workItem = null;

			// Each call builds a fresh work item carrying host_id, command, callback and state.
			// Its AsyncResult is what EndDoCommand expects.
			workItem = new DoCommandWorkItem(host_id, command, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous DoCommand request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndDoCommand(IAsyncResult asyncResult)
		{
			// Only waits. Nothing is read from the finished item, so the command returns no data
			// to the caller.
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous clear store operation, and returns an object that contains information about the operation's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about the clear store
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginClearStore(AsyncCallback callback, object asyncState)
		{
			ClearStoreWorkItem workItem = null;

			// No operation arguments; the item carries just callback and state.
			workItem = new ClearStoreWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous ClearStore request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndClearStore(IAsyncResult asyncResult)
		{
			// Waits only; no result is read.
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous GetHostInfo request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about the get
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetHostInfo(uint host_id, AsyncCallback callback, object asyncState)
		{
			GetHostInfoWorkItem workItem = null;

			// host_id is copied into the work item when it is queued.
			workItem = new GetHostInfoWorkItem(host_id, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetHostInfo request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>The MGTI_HOST_INFO of the host.</returns>
		public MGTI_HOST_INFO EndGetHostInfo(IAsyncResult asyncResult)
		{
			// WaitToComplete's Result is cast to GetHostInfoWorkItem, so an asyncResult from any
			// other Begin method throws InvalidCastException. host_info is read only after that.
			return ((GetHostInfoWorkItem)WaitToComplete(asyncResult).Result).host_info;
		}

		/// <summary>
		/// Queues an asynchronous SetHostInfo request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="host_info">A pointer to a MGTI_HOST_INFO struct that contains the appropriate attributes and host_id.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about the set
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.</param>
		public unsafe IAsyncResult BeginSetHostInfo(MGTI_HOST_INFO* host_info, AsyncCallback callback, object asyncState)
		{
			SetHostInfoWorkItem workItem = null;

			// The pointer itself, not a copy of the struct it points to, goes to the work item.
			workItem = new SetHostInfoWorkItem(host_info, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous SetHostInfo request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndSetHostInfo(IAsyncResult asyncResult)
		{
			// Waits only; nothing is read back.
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous GetStoreInfo request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about the get
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetStoreInfo(AsyncCallback callback, object asyncState)
		{
			GetStoreInfoWorkItem workItem = null;

			workItem = new GetStoreInfoWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetStoreInfo request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>The MGTI_STOR_INFO of the local store.</returns>
		public MGTI_STOR_INFO EndGetStoreInfo(IAsyncResult asyncResult)
		{
			// Needs the asyncResult from BeginGetStoreInfo, or the cast throws
			// InvalidCastException.
			return ((GetStoreInfoWorkItem)WaitToComplete(asyncResult).Result).store_info;
		}

		/// <summary>
		/// Queues an asynchronous GetHostList request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about the get
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetHostList(AsyncCallback callback, object asyncState)
		{
			GetHostListWorkItem workItem = null;

			// HostCollection.BeginRefresh reaches here with a null callback and null state when
			// called through Refresh.
			workItem = new GetHostListWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetHostList request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public HostDescription[] EndGetHostList(IAsyncResult asyncResult)
		{
			// Returns the item's hostDescription array, which HostCollection.EndRefresh passes
			// straight to its Refresh overload.
			return ((GetHostListWorkItem)WaitToComplete(asyncResult).Result).hostDescription;
		}

		/// <summary>
		/// Queues an asynchronous TestStore request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about the get
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginTestStore(AsyncCallback callback, object asyncState)
		{
			TestStoreWorkItem workItem = null;

			// No operation arguments beyond callback and state.
			workItem = new TestStoreWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous TestStore request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndTestStore(IAsyncResult asyncResult)
		{
			// Waits only; nothing comes back through this method.
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous GetClientInfo request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the get operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetClientInfo(AsyncCallback callback, object asyncState)
		{
			GetClientInfoWorkItem workItem = null;

			// No operation arguments. Client and store details both come back through
			// EndGetClientInfo as one ClientAndStoreInfo.
			workItem = new GetClientInfoWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetClientInfo request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>A ClientAndStoreInfo object corresponding to the request that was requested.</returns>
		public ClientAndStoreInfo EndGetClientInfo(IAsyncResult asyncResult)
		{
			// The cast requires the asyncResult from BeginGetClientInfo.
			return ((GetClientInfoWorkItem)WaitToComplete(asyncResult).Result).clientAndStoreInfo;
		}

		/// <summary>
		/// Queues an asynchronous GetClientStats request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the get operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetClientStats(AsyncCallback callback, object asyncState)
		{
			GetClientStatsWorkItem workItem = null;

			workItem = new GetClientStatsWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetClientStats request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>A RemoteStoreStats object corresponding to the request that was requested.</returns>
		public RemoteStoreStats[] EndGetClientStats(IAsyncResult asyncResult)
		{
			// Returns the item's remoteStoreStats array. The cast requires the asyncResult from
			// BeginGetClientStats.
			return ((GetClientStatsWorkItem)WaitToComplete(asyncResult).Result).remoteStoreStats;
		}

		/// <summary>
		/// Queues an asynchronous GetRemoteStoreInfo request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the get operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetRemoteStoreInfo(string storeName, AsyncCallback callback, object asyncState)
		{
			GetRemoteStoreInfoWorkItem workItem = null;

			// storeName is the local client's name for the remote store and is passed on as given.
			workItem = new GetRemoteStoreInfoWorkItem(storeName, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetRemoteStoreInfo request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>The MGTI_REM_STORE_INFO of the remote store.</returns>
		public MGTI_REM_STORE_INFO EndGetRemoteStoreInfo(IAsyncResult asyncResult)
		{
			// The cast requires the asyncResult from BeginGetRemoteStoreInfo.
			return ((GetRemoteStoreInfoWorkItem)WaitToComplete(asyncResult).Result).store_info;
		}

		/// <summary>
		/// Queues an asynchronous GetRemoteStoreStats request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the get operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetRemoteStoreStats(string storeName, AsyncCallback callback, object asyncState)
		{
			GetRemoteStoreStatsWorkItem workItem = null;

			// storeName is handled the same way as in BeginGetRemoteStoreInfo.
			workItem = new GetRemoteStoreStatsWorkItem(storeName, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetRemoteStoreStats request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>The MGTI_REM_STORE_STATS of the remote store.</returns>
		public MGTI_REM_STORE_STATS EndGetRemoteStoreStats(IAsyncResult asyncResult)
		{
			// The cast requires the asyncResult from BeginGetRemoteStoreStats.
			return ((GetRemoteStoreStatsWorkItem)WaitToComplete(asyncResult).Result).store_stats;
		}

		/// <summary>
		/// Queues an asynchronous AddRemoteStore request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="managementPort">The management port of the remote store.</param>
		/// <param name="gatewayIp">The IP address of the gateway to the remote store.</param>
		/// <param name="gatewayPort">The port of the gateway to the remote store.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the add operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginAddRemoteStore(string storeName, int managementPort, IPAddress gatewayIp, 
			int gatewayPort, AsyncCallback callback, object asyncState)
		{
			AddRemoteStoreWorkItem workItem = null;

			// storeName, both ports and gatewayIp go to the work item as given; none is checked
			// here.
			workItem = new AddRemoteStoreWorkItem(storeName, managementPort, gatewayIp, gatewayPort, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous AddRemoteStore request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>The MGTI_REM_STORE_INFO of the new remote store.</returns>
		public MGTI_REM_STORE_INFO EndAddRemoteStore(IAsyncResult asyncResult)
		{
			// The cast requires the asyncResult from BeginAddRemoteStore. The new store's details
			// come from remstore_info.
			return ((AddRemoteStoreWorkItem)WaitToComplete(asyncResult).Result).remstore_info;
		}

		/// <summary>
		/// Queues an asynchronous RemoveRemoteStore request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the remove remote store operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginRemoveRemoteStore(string storeName, AsyncCallback callback, object asyncState)
		{
			RemoveRemoteStoreWorkItem workItem = null;

			// Only the name identifies the store to remove.
			workItem = new RemoveRemoteStoreWorkItem(storeName, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous RemoveRemoteStore request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndRemoveRemoteStore(IAsyncResult asyncResult)
		{
			// Waits only; nothing is read back.
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous AddRemoteGateway request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="ipAddress">The IP address of the machine hosting the remote store.</param>
		/// <param name="port">The management port of the remote store.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the add remote gateway operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginAddRemoteGateway(string storeName, IPAddress ipAddress, int port, AsyncCallback callback, object asyncState)
		{
			AddRemoteGatewayWorkItem workItem = null;

			// storeName, ipAddress and port go to the work item as given; none is checked here.
			workItem = new AddRemoteGatewayWorkItem(storeName, ipAddress, port, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous AddRemoteGateway request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndAddRemoteGateway(IAsyncResult asyncResult)
		{
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous RemoveRemoteGateway request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="ipAddress">The IP address of the machine hosting the remote store.</param>
		/// <param name="port">The management port of the remote store.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the remove remote gateway operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginRemoveRemoteGateway(string storeName, IPAddress ipAddress, int port, AsyncCallback callback, object asyncState)
		{
			RemoveRemoteGatewayWorkItem workItem = null;

			// Takes the same three values as BeginAddRemoteGateway.
			workItem = new RemoveRemoteGatewayWorkItem(storeName, ipAddress, port, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous RemoveRemoteGateway request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndRemoveRemoteGateway(IAsyncResult asyncResult)
		{
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous InvokeClientCommand request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="command">The command to invoke.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the invoke client command operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginInvokeClientCommand(string storeName, uint command, AsyncCallback callback, object asyncState)
		{
			InvokeClientCommandWorkItem workItem = null;

			// command is a raw uint passed on unchanged, as in BeginDoCommand. Here the target is
			// named by storeName instead of a host ID.
			workItem = new InvokeClientCommandWorkItem(storeName, command, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous InvokeClientCommand request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndInvokeClientCommand(IAsyncResult asyncResult)
		{
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous SetRemoteStoreInfo request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="storeName">The local client's local name of the remote store.</param>
		/// <param name="store_info">A MGTI_REM_STORE_INFO that specifies the attributes to be altered.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about
		/// the set remote store info operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public unsafe IAsyncResult BeginSetRemoteStoreInfo(string storeName, MGTI_REM_STORE_INFO* store_info, 
			AsyncCallback callback, object asyncState)
		{
			SetRemoteStoreInfoWorkItem workItem = null;

			// As in BeginSetHostInfo, the pointer itself goes to the work item; the struct is not
			// copied here.
			workItem = new SetRemoteStoreInfoWorkItem(storeName, store_info, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous SetRemoteStoreInfo request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndSetRemoteStoreInfo(IAsyncResult asyncResult)
		{
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous request to start a backup, and returns an object that contains information about the request's execution.
		/// </summary>
		/// <param name="br_args">A pointer to the backup arguments.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about the
		/// backup operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public unsafe IAsyncResult BeginStartBackup(CLIMGT_BR_ARGS* br_args, AsyncCallback callback, object asyncState)
		{
			StartBackupWorkItem workItem = null;

			// Dereferenced here, so the work item gets its own copy of the struct as it is now,
			// unlike the pointer-taking Set methods. A null pointer throws before anything is
			// queued.
			workItem = new StartBackupWorkItem(*br_args, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous StartBackup request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndStartBackup(IAsyncResult asyncResult)
		{
			// Waits only; nothing is read back.
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous request to start a restore operation, and returns an object that
		/// contains information about the request's execution.
		/// </summary>
		/// <param name="br_args">A pointer to the restore arguments.</param>
		/// <param name="callback">When the request has completed, the callback function provides information about the restore
		/// operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  Will not be altered
		/// by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public unsafe IAsyncResult BeginStartRestore(CLIMGT_BR_ARGS* br_args, AsyncCallback callback, object asyncState)
		{
			StartRestoreWorkItem workItem = null;

			// Same copy-on-queue rule as BeginStartBackup.
			workItem = new StartRestoreWorkItem(*br_args, callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous StartRestore request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		public void EndStartRestore(IAsyncResult asyncResult)
		{
			WaitToComplete(asyncResult);
		}

		/// <summary>
		/// Queues an asynchronous request to cancel a backup or restore, and 
		/// returns an object that contains information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback function provides information
		/// about the cancel backup or restore operation.</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginBackRestCancel(AsyncCallback callback, object asyncState)
		{
			CancelBackRestWorkItem workItem = null;

			// No operation is named; the item carries just callback and state.
			workItem = new CancelBackRestWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous BackRestCancel request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>BackRestResult status information associated with the current backup or restore operation</returns>
		public BackRestResult EndBackRestCancel(IAsyncResult asyncResult)
		{
			// Cancel returns a BackRestResult read from the finished item. The cast requires the
			// asyncResult from BeginBackRestCancel.
			return ((CancelBackRestWorkItem)WaitToComplete(asyncResult).Result).result;
		}

		/// <summary>
		/// Queues an asynchronous GetBackRestStatus request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback provides information about
		/// the get operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetBackRestStatus(AsyncCallback callback, object asyncState)
		{
			GetBackRestStatusWorkItem workItem = null;

			workItem = new GetBackRestStatusWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetBackRestStatus request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>The poll results of the current or last backup or restore.</returns>
		public CLIMGT_BR_POLL_RESULTS EndGetBackRestStatus(IAsyncResult asyncResult)
		{
			// The cast requires the asyncResult from BeginGetBackRestStatus.
			return ((GetBackRestStatusWorkItem)WaitToComplete(asyncResult).Result).poll_results;
		}

		/// <summary>
		/// Queues an asynchronous GetAppNames request, and returns an object that contains
		/// information about the request's execution.
		/// </summary>
		/// <param name="callback">When the request has completed, the callback provides information about
		/// the get operation</param>
		/// <param name="asyncState">An optional object that holds state information for this asynchronous operation.  
		/// Will not be altered by this method.</param>
		/// <returns>An IAsyncResult that contains information about whether the method completed synchronously or not.</returns>
		public IAsyncResult BeginGetAppNames(AsyncCallback callback, object asyncState)
		{
			GetAppNamesWorkItem workItem = null;

			workItem = new GetAppNamesWorkItem(callback, asyncState);
			QueueWorkItem(workItem);
			return workItem.AsyncResult;
		}

		/// <summary>
		/// Ends a pending asynchronous GetAppNames request.
		/// </summary>
		/// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
		/// <returns>The list of app names contained in the app map</returns>
		public StringCollection EndGetAppNames(IAsyncResult asyncResult)
		{
			// The cast requires the asyncResult from BeginGetAppNames.
			return ((GetAppNamesWorkItem)WaitToComplete(asyncResult).Result).appNames;
		}
	}
}
