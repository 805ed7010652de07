using System;
using System.Net;

namespace Sydavan.ClientMgt
{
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
            result = Module1.Climgt_cmd_host(_host_id, _command);
			Utility.DbgTrace("Climgt_cmd_host({0}, {1}): returns {2}", 
				Utility.IPAddressFromUInt(_host_id), (Commands)_command, (StateServerErrors)result);
			AsyncResult.Exception = TranslateStatus(_host_id, result);
		}

		internal override bool IsEquivalentRequest(object workItem)
		{
			DoCommandWorkItem other = null;
			other = (DoCommandWorkItem)workItem;
			return ( other._host_id == _host_id && other._command == _command);
		}
	
		internal override int GetRequestHashCode()
		{
			return (int)_host_id | (typeof(DoCommandWorkItem).GetHashCode() << 5);
		}
	}


	internal class ClearStoreWorkItem : WorkItem
	{
		public ClearStoreWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
		}

		public override void DoWork()
		{
			int result;
            result = Module1.Climgt_clear_store();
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


	internal class TestStoreWorkItem : WorkItem
	{
		public TestStoreWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
		}

		public override void DoWork()
		{
			int result;
            result = Module1.Climgt_test_store();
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
	}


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
	}


	class GetAppNamesWorkItem : WorkItem
	{
		public System.Collections.Specialized.StringCollection appNames;

		public GetAppNamesWorkItem(AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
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
	}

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
			return (workItem.GetType() == typeof(GetRemoteStoreInfoWorkItem) &&
				storeName.Equals(((GetRemoteStoreInfoWorkItem)workItem).storeName) );
		}

		internal override int GetRequestHashCode()
		{
			return typeof(GetRemoteStoreInfoWorkItem).GetHashCode() ^ 
				   storeName.GetHashCode();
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
            sbyte* ansiName = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(storeName).ToPointer();
			try
			{
                result = Module1.Climgt_set_remstore_info(ansiName, null, 1);

				Utility.DbgTrace("Climgt_set_remstore_info(ansiName, NULL, REMOVE_ITEM); returns {0}", result);
				AsyncResult.Exception = TranslateStatus(result);
				AsyncResult.Result = this;
			}
			finally
			{
				IntPtr ip = new IntPtr(ansiName);
				System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
			}
		}
	}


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
	}


	internal class InvokeClientCommandWorkItem : WorkItem
	{
		string _storeName;
		uint _command;

		public InvokeClientCommandWorkItem(string storeName, uint command, AsyncCallback callback, object asyncState) : base (callback, asyncState) 
		{
			if (storeName == null) storeName = String.Empty;
			this._storeName = storeName;
			this._command = command;
		}

		unsafe public override void DoWork()
		{
			int result;
            sbyte* ansiName = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(_storeName).ToPointer();
			try
			{
                result = Module1.Climgt_cli_cmd(_command, ansiName);

				Utility.DbgTrace("Climgt_cli_cmd(command, ansiName); returns {0}", result);
				AsyncResult.Exception = TranslateStatus(result);
				AsyncResult.Result = this;
			}
			finally
			{
				if (ansiName != null)
				{
					IntPtr ip = new IntPtr(ansiName);
					System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
				}
			}
		}
	}
}
