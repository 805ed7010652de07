/*
 * Defines the work items that AsyncServices.QueueWorkItem queues and ProcessQueue runs on a
 * thread-pool thread. Each DoWork here makes one or a few CLIMGT_Interop calls and turns the
 * status code into AsyncResult.Exception through TranslateStatus; WaitToComplete later throws any
 * non-null Exception. Items that return data store it in public fields and set AsyncResult.Result
 * to the item itself, so the caller reads those fields after completion. IsEquivalentRequest and
 * GetRequestHashCode say which requests count as the same, and ProcessQueue copies the Result and
 * Exception of an item that ran onto each item NextEquivalentWorkItem returns for it.
 */
using System;
using System.Net;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Sends one command to one host given as a uint address; it never sets Result, so a caller
	/// learns only success or failure through the exception.
	/// </summary>
	internal class DoCommandWorkItem : WorkItem
	{
		uint _host_id;
		uint _command;

		public DoCommandWorkItem(uint host_id, uint command, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			_host_id = host_id;
			_command = command;
		}

		public override void DoWork()
		{
			int result;
            result = CLIMGT_Interop.Climgt_cmd_host(_host_id, _command);
			// The casts only shape the trace text: the host id is shown as an IPAddress, and the
			// command and status are shown as enum names.
			Utility.DbgTrace("Climgt_cmd_host({0}, {1}): returns {2}", 
				Utility.IPAddressFromUInt(_host_id), (Commands)_command, (StateServerErrors)result);
			// This item and GetHostInfoWorkItem pass their host id to TranslateStatus; a null
			// return leaves Exception unset, so WaitToComplete returns normally.
			AsyncResult.Exception = TranslateStatus(_host_id, result);
		}

		internal override bool IsEquivalentRequest(object workItem)
		{
			DoCommandWorkItem other = null;
			// The cast requires workItem to be a DoCommandWorkItem, or it throws
			// InvalidCastException; two items match only when both host and command are equal.
			other = (DoCommandWorkItem)workItem;
			return ( other._host_id == _host_id && other._command == _command);
		}
	
		internal override int GetRequestHashCode()
		{
			// Only the host id and the type feed the hash, so two commands to one host hash alike
			// but are not equivalent, while equal requests always hash equal. The shift clears the
			// low five bits of the type hash, so those bits come from the host id alone; for host
			// id 0x0A000001 they are 00001.
			return (int)_host_id | (typeof(DoCommandWorkItem).GetHashCode() << 5);
		}
	}


	/// <summary>
	/// Equivalence is judged by type alone, so any two ClearStoreWorkItem requests match and share
	/// one hash. TranslateStatus gets 0 in place of a host id, and Result is never set.
	/// </summary>
	internal class ClearStoreWorkItem : WorkItem
	{
		public ClearStoreWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
		}

		public override void DoWork()
		{
			int result;
            result = CLIMGT_Interop.Climgt_clear_store();
			Utility.DbgTrace("Climgt_clear_store(); returns {0}", result);
			AsyncResult.Exception = TranslateStatus(0, result);
		}

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(ClearStoreWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(ClearStoreWorkItem).GetHashCode();
		}
	}


	/// <summary>
	/// Same shape as ClearStoreWorkItem, but calls Climgt_test_store; it also matches by type alone
	/// and sets no Result.
	/// </summary>
	internal class TestStoreWorkItem : WorkItem
	{
		public TestStoreWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
		}

		public override void DoWork()
		{
			int result;
            result = CLIMGT_Interop.Climgt_test_store();
			Utility.DbgTrace("Climgt_test_store(); returns {0}", result);
			AsyncResult.Exception = TranslateStatus(0, result);
		}

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(TestStoreWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(TestStoreWorkItem).GetHashCode();
		}
	}


	/// <summary>
	/// Any two StartBackupWorkItem requests count as equivalent whatever their paths, because
	/// matching is by type alone.
	/// </summary>
	internal class StartBackupWorkItem : WorkItem
	{
		public CLIMGT_BR_ARGS br_args;

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(StartBackupWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(StartBackupWorkItem).GetHashCode();
		}

		public StartBackupWorkItem(CLIMGT_BR_ARGS br_args, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.br_args = br_args;
			// operationType is stamped here rather than left to the caller, so the shared
			// Climgt_backrest_start call in DoWork runs a backup; StartRestoreWorkItem differs
			// only in stamping Restore.
			this.br_args.operationType = (uint)BackRestStatus.Backup;
		}

		public override void DoWork()
		{
			int result;
			// br_args goes by ref, so the native call may write back into this field.
			result = CLIMGT_Interop.Climgt_backrest_start(ref br_args);
			Utility.DbgTrace("Climgt_backrest_start({0}, BACKUP); returns {1}", br_args.path, result);
			AsyncResult.Exception = TranslateStatus(result);
		}
	}


	internal class StartRestoreWorkItem : WorkItem
	{
		public CLIMGT_BR_ARGS br_args;

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(StartRestoreWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(StartRestoreWorkItem).GetHashCode();
		}

		public StartRestoreWorkItem(CLIMGT_BR_ARGS br_args, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.br_args = br_args;
			this.br_args.operationType = (uint)BackRestStatus.Restore;
		}

		public override void DoWork()
		{
			int result;
			result = CLIMGT_Interop.Climgt_backrest_start(ref br_args);
			Utility.DbgTrace("Climgt_backrest_start({0}, RESTORE); returns {1}", br_args.path, result);
			AsyncResult.Exception = TranslateStatus(result);
		}
	}


	/// <summary>
	/// Climgt_backrest_cancel reports two things: a status, which becomes the Exception, and a
	/// cancel outcome, which is exposed as the BackRestResult field result.
	/// </summary>
	internal class CancelBackRestWorkItem : WorkItem
	{
		public BackRestResult result;

		public CancelBackRestWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) {}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(CancelBackRestWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(CancelBackRestWorkItem).GetHashCode();
		}

		public override void DoWork()
		{
			int status;
			uint cancelResult;
			status = CLIMGT_Interop.Climgt_backrest_cancel(out cancelResult);
			result = (BackRestResult)cancelResult;
			Utility.DbgTrace("Climgt_backrest_cancel(); returns {0}, {1}", status, result);
			AsyncResult.Exception = TranslateStatus(status);
			AsyncResult.Result = this;
		}
	}


	internal class GetBackRestStatusWorkItem : WorkItem
	{
		public CLIMGT_BR_POLL_RESULTS poll_results;

		public GetBackRestStatusWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) {}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(GetBackRestStatusWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetBackRestStatusWorkItem).GetHashCode();
		}

		public override void DoWork()
		{
			int result;
			// poll_results is filled through out and read by the caller from the item returned as
			// Result.
			result = CLIMGT_Interop.Climgt_backrest_poll(out poll_results);
			Utility.DbgTrace("Climgt_backrest_poll(); returns {0}", result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	class GetAppNamesWorkItem : WorkItem
	{
		public System.Collections.Specialized.StringCollection appNames;

		public GetAppNamesWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			// appNames is created here, so it is empty rather than null when the native call
			// fails.
			appNames = new System.Collections.Specialized.StringCollection();
		}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(GetAppNamesWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetAppNamesWorkItem).GetHashCode();
		}

		public override void DoWork()
		{
			int result;
			uint count = 0;
			string[] names = null;

			// The first call passes a null array and only reports the count; names is then sized
			// to that count and the second call fills it. For example, if the first call sets
			// count to 3, names gets three slots and up to three names are added.
			result = CLIMGT_Interop.Climgt_get_app_names(null, ref count);
			if (result == (int)StateServerErrors.OK)
			{
				names = new string[count];
				result = CLIMGT_Interop.Climgt_get_app_names(names, ref count);
				// The copy uses count as left by the second call, and that call's status is the
				// one TranslateStatus sees below.
				for (uint i = 0; i < count; i++)
					appNames.Add(names[i]);
			}
			Utility.DbgTrace("Climgt_get_app_names(); returns {0}, {1} apps", result, appNames.Count);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	class GetClientInfoWorkItem : WorkItem
	{
		public ClientAndStoreInfo clientAndStoreInfo;

		public GetClientInfoWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) {}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(GetClientInfoWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetClientInfoWorkItem).GetHashCode();
		}

		public override void DoWork()
		{
			int result;
			RemoteStoreInfo[] remoteStores = null;

			// A new holder is made on each run; clientInfo is filled through out, and its
			// numRemStores and remStoreNames then drive the per-store lookups.
			clientAndStoreInfo = new ClientAndStoreInfo();
			result = CLIMGT_Interop.Climgt_get_cli_info(out clientAndStoreInfo.clientInfo);
			if (result == (int)StateServerErrors.OK)
			{
				remoteStores = new RemoteStoreInfo[clientAndStoreInfo.clientInfo.numRemStores];
				// The loop stops at the first failing Climgt_get_remstore_info. With three stores
				// and a failure on the second, i stops at 2, the third entry keeps its default
				// name and data, and the failure status becomes the Exception.
				for (int i = 0; i < remoteStores.Length && result == (int)StateServerErrors.OK; i++)
				{
					remoteStores[i].name = clientAndStoreInfo.clientInfo.remStoreNames[i];
					result = CLIMGT_Interop.Climgt_get_remstore_info(remoteStores[i].name, out remoteStores[i].mgti_wrapper);
				}
				// The array is attached even when the loop stopped early, so entries after a
				// failure hold default values.
				clientAndStoreInfo.remoteStores = remoteStores;
			}
			Utility.DbgTrace("Climgt_get_cli_info(); returns {0}", result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}

	/// <summary>
	/// Holder pairing the client record with one RemoteStoreInfo per remote store, filled by
	/// GetClientInfoWorkItem.
	/// </summary>
	class ClientAndStoreInfo
	{
		public MGTI_CLI_INFO clientInfo;
		public RemoteStoreInfo[] remoteStores;
	}


	class GetClientStatsWorkItem : WorkItem
	{
		public RemoteStoreStats[] remoteStoreStats;

		public GetClientStatsWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) {}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(GetClientStatsWorkItem));
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetClientStatsWorkItem).GetHashCode();
		}

		public override void DoWork()
		{
			int result;
			MGTI_CLI_INFO clientInfo;

			result = CLIMGT_Interop.Climgt_get_cli_info(out clientInfo);
			if (result == (int)StateServerErrors.OK)
			{
				// This uses the same early-stopping loop as GetClientInfoWorkItem, but the stats
				// go straight into remoteStoreStats, which stays null if Climgt_get_cli_info
				// fails.
				remoteStoreStats = new RemoteStoreStats[clientInfo.numRemStores];
				for (int i = 0; i < remoteStoreStats.Length && result == (int)StateServerErrors.OK; i++)
				{
					remoteStoreStats[i].name = clientInfo.remStoreNames[i];
					result = CLIMGT_Interop.Climgt_get_remstore_stats(remoteStoreStats[i].name, out remoteStoreStats[i].mgti_wrapper);
				}
			}
			Utility.DbgTrace("Climgt_get_cli_info(), Climgt_get_remstore_stats(); returns {0}", result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	internal class GetRemoteStoreInfoWorkItem : WorkItem
	{
		string			storeName;
		public MGTI_REM_STORE_INFO	store_info;

		public GetRemoteStoreInfoWorkItem(string storeName, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.storeName = storeName;
		}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			// A match needs the same type and an equal store name, and String.Equals compares
			// ordinally and case-sensitively; storeName must be non-null, or Equals throws
			// NullReferenceException.
			return (workItem.GetType() == typeof(GetRemoteStoreInfoWorkItem) &&
				storeName.Equals(((GetRemoteStoreInfoWorkItem)workItem).storeName) );
		}

		internal override int GetRequestHashCode()
		{
			// The type hash is XORed with the name hash, so requests for equal names always hash
			// equal, as IsEquivalentRequest requires.
			return typeof(GetRemoteStoreInfoWorkItem).GetHashCode() ^ 
				   storeName.GetHashCode();
		}

		public override void DoWork()
		{
			int result;
			result = CLIMGT_Interop.Climgt_get_remstore_info(storeName, out store_info);
			Utility.DbgTrace("Climgt_get_remstore_info({0}); returns {1}", storeName, result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	internal class AddRemoteStoreWorkItem : WorkItem
	{
		string			storeName;
		int				managementPort;
		System.Net.IPAddress gatewayIp;
		int				gatewayPort;

		public MGTI_REM_STORE_INFO	remstore_info;

		public AddRemoteStoreWorkItem(string storeName, int managementPort, System.Net.IPAddress gatewayIp,
			int gatewayPort, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.storeName = storeName;
			this.managementPort = managementPort;
			this.gatewayIp = gatewayIp;
			this.gatewayPort = gatewayPort;
		}	

		/// <summary>
		/// This item builds a record holding one gateway from the caller's IP text and port. It
		/// passes the record's address from this stack frame, with 0 as the mode, which the trace
		/// labels ADD_ITEM.
		/// </summary>
		unsafe public override void DoWork()
		{
			int result;
			MGTI_REM_STORE_INFO info = new MGTI_REM_STORE_INFO();
			MGTI_GATEWAY_DESCR bootstrap = new MGTI_GATEWAY_DESCR();

			bootstrap.gatewayName = gatewayIp.ToString();
			bootstrap.svrPort = (uint)gatewayPort;
			info.managementPort = (uint)managementPort;
			info.numGateways = 1;
			info.gateways = new MGTI_GATEWAY_DESCR[] { bootstrap };
			result = CLIMGT_Interop.Climgt_set_remstore_info(storeName, &info, 0);
			if (result == (int)StateServerErrors.OK)
				result = CLIMGT_Interop.Climgt_get_remstore_info(storeName, out remstore_info);
			Utility.DbgTrace("Climgt_set_remstore_info({0}, info, ADD_ITEM); returns {1}", storeName, result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	internal class GetRemoteStoreStatsWorkItem : WorkItem
	{
		string			storeName;
		public MGTI_REM_STORE_STATS	store_stats;

		public GetRemoteStoreStatsWorkItem(string storeName, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.storeName = storeName;
		}	

		internal override bool IsEquivalentRequest(object workItem)
		{
			return (workItem.GetType() == typeof(GetRemoteStoreStatsWorkItem) &&
				storeName.Equals(((GetRemoteStoreStatsWorkItem)workItem).storeName) );
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetRemoteStoreStatsWorkItem).GetHashCode() ^ 
				   storeName.GetHashCode();
		}

		public override void DoWork()
		{
			int result;
			result = CLIMGT_Interop.Climgt_get_remstore_stats(storeName, out store_stats);
			Utility.DbgTrace("Climgt_get_remstore_stats({0}); returns {1}", storeName, result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	internal class RemoveRemoteStoreWorkItem : WorkItem
	{
		string storeName;

		public RemoveRemoteStoreWorkItem(string storeName, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.storeName = storeName;
		}

		unsafe public override void DoWork()
		{
			int result;
            // storeName is copied to an unmanaged ANSI buffer because this call takes an sbyte
            // pointer; the finally frees it even if the call throws.
            sbyte* ansiName = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(storeName).ToPointer();
			try
			{
                // A null record with mode 1, which the trace labels REMOVE_ITEM, asks for removal,
                // so no record is built.
                result = CLIMGT_Interop.Climgt_set_remstore_info(ansiName, null, 1);

				Utility.DbgTrace("Climgt_set_remstore_info(ansiName, NULL, REMOVE_ITEM); returns {0}", result);
				AsyncResult.Exception = TranslateStatus(result);
				AsyncResult.Result = this;
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(new IntPtr(ansiName));
			}
		}
	}


	/// <summary>
	/// Adds one gateway, named by its IP text and port, to a store; RemoveRemoteGatewayWorkItem is
	/// identical except that it passes mode 1 in place of 0, which the traces label REMOVE_ITEM and
	/// ADD_ITEM.
	/// </summary>
	internal class AddRemoteGatewayWorkItem : WorkItem
	{
		string storeName;
		System.Net.IPAddress ipAddress;
		int port;

		public AddRemoteGatewayWorkItem(string storeName, System.Net.IPAddress ipAddress, int port,
			AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.storeName = storeName;
			this.ipAddress = ipAddress;
			this.port = port;
		}

		public override void DoWork()
		{
			int result;
			MGTI_GATEWAY_DESCR gateway = new MGTI_GATEWAY_DESCR();

			gateway.gatewayName = ipAddress.ToString();
			gateway.svrPort = (uint)port;
			result = CLIMGT_Interop.Climgt_set_remstore_gateway(storeName, ref gateway, 0);
			Utility.DbgTrace("Climgt_set_remstore_gateway({0}, {1}, ADD_ITEM); returns {2}", storeName, ipAddress, result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	internal class RemoveRemoteGatewayWorkItem : WorkItem
	{
		string storeName;
		System.Net.IPAddress ipAddress;
		int port;

		public RemoveRemoteGatewayWorkItem(string storeName, System.Net.IPAddress ipAddress, int port,
			AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			this.storeName = storeName;
			this.ipAddress = ipAddress;
			this.port = port;
		}

		public override void DoWork()
		{
			int result;
			MGTI_GATEWAY_DESCR gateway = new MGTI_GATEWAY_DESCR();

			gateway.gatewayName = ipAddress.ToString();
			gateway.svrPort = (uint)port;
			result = CLIMGT_Interop.Climgt_set_remstore_gateway(storeName, ref gateway, 1);
			Utility.DbgTrace("Climgt_set_remstore_gateway({0}, {1}, REMOVE_ITEM); returns {2}", storeName, ipAddress, result);
			AsyncResult.Exception = TranslateStatus(result);
			AsyncResult.Result = this;
		}
	}


	internal class InvokeClientCommandWorkItem : WorkItem
	{
		string _storeName;
		uint _command;

		public InvokeClientCommandWorkItem(string storeName, uint command, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			// A null name is stored as String.Empty, so DoWork always marshals a string.
			if (storeName == null) storeName = String.Empty;
			this._storeName = storeName;
			this._command = command;
		}

		unsafe public override void DoWork()
		{
			int result;
            // The ANSI copy is freed in finally whatever the native call does.
            sbyte* ansiName = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(_storeName).ToPointer();
			try
			{
                result = CLIMGT_Interop.Climgt_cli_cmd(_command, ansiName);

				Utility.DbgTrace("Climgt_cli_cmd(command, ansiName); returns {0}", result);
				AsyncResult.Exception = TranslateStatus(result);
				AsyncResult.Result = this;
			}
			finally
			{
				if (ansiName != null)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(new IntPtr(ansiName));
				}
			}
		}
	}
}
