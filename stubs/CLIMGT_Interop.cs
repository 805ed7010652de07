// STAND-IN: the SYDAVAN Space client management API (the maker's native library) together with
// the SYDAVAN Space service behind it, neither of which can be had here. It keeps one store in
// memory, loaded from climgt.conf, and does the work of every call the project makes on that
// state. It is thread-safe and touches no network: its hosts have loopback addresses only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Sydavan.ClientMgt
{
	/// <summary>
	/// Stand-in for the client management API and the service behind it.
	/// Every call returns a status: 1 on success, a StateServerErrors value below zero,
	/// a BadParameterErrorValues value or a BackRestErrorValues value.
	/// </summary>
	internal static unsafe class CLIMGT_Interop
	{
		const int OK = 1;
		const int CANT_OPEN = -117;
		const int NOT_FOUND = -122;
		const int TIMEOUT = -126;
		const int CANT_REMOVE = -130;
		const int LOCAL_ONLY = -131;
		const int BAD_ARGS = -104;
		const uint VERSION = 0x125;			// 5.2.1.0 packed as Library.VersionFromULONG reads it
		const uint NULL_DATE = 273;			// a date that holds no value: no licence
		const int AWAIT_TIMEOUT_MS = 2000;
		const int BACKREST_APP_MS = 100;	// time a backup or restore spends on one application
		const string BACKUP_HEADER = "SYDAVAN-BACKUP";

		class HostState
		{
			public MGTI_HOST_INFO info;
			public uint status;
			public bool isLocal;
			public int changes;
		}

		class App
		{
			public string name;
			public uint objects;
			public uint kbytes;
		}

		class RemoteStoreState
		{
			public uint managementPort;
			public uint autoStart;
			public uint status = (uint)StoreStatus.Inactive;
			public List<MGTI_GATEWAY_DESCR> gateways = new List<MGTI_GATEWAY_DESCR>();
		}

		static readonly object sync = new object();
		static List<HostState> hosts;
		static List<App> apps;
		static SortedDictionary<string, RemoteStoreState> remoteStores;
		static int changes;
		static bool geoServerLicensed;
		static bool localUnavailable;
		static int retryTries = 1;
		static int retrySeconds;
		static Thread backRestThread;
		static bool cancelRequested;
		static CLIMGT_BR_POLL_RESULTS poll;

		// ---------------------------------------------------------------
		// Test-only controls: called by the tests alone.
		// ---------------------------------------------------------------

		/// <summary>Stops any backup or restore, and loads the store anew from a conf file
		/// (null: the default one), with no geo-server licence and the local service available.</summary>
		internal static void ReloadConf(string path)
		{
			uint ignored;
			SetLocalServiceUnavailable(false);
			Climgt_backrest_cancel(out ignored);
			lock (sync)
			{
				geoServerLicensed = false;
				Load(path ?? DefaultConfPath());
				ChangedAll();
			}
		}

		/// <summary>Sets whether this client holds the geo-server licence, which remote stores need.</summary>
		internal static void SetGeoServerLicensed(bool licensed)
		{
			lock (sync)
			{
				geoServerLicensed = licensed;
			}
		}

		/// <summary>Makes the local service unavailable (every call then answers -117) or available again.</summary>
		internal static void SetLocalServiceUnavailable(bool unavailable)
		{
			lock (sync)
			{
				localUnavailable = unavailable;
				EnsureLoaded();
				ChangedAll();
			}
		}

		// ---------------------------------------------------------------
		// The store
		// ---------------------------------------------------------------

		static string DefaultConfPath()
		{
			string path = Environment.GetEnvironmentVariable("CLIMGT_CONF");
			if (String.IsNullOrEmpty(path))
				path = Path.Combine(Path.GetDirectoryName(typeof(CLIMGT_Interop).Assembly.Location), "climgt.conf");
			return path;
		}

		// One item a line: "host <ip> [local]" or "app <name> <objects> <kbytes>"; '#' starts a comment.
		static void Load(string path)
		{
			hosts = new List<HostState>();
			apps = new List<App>();
			remoteStores = new SortedDictionary<string, RemoteStoreState>(StringComparer.Ordinal);
			poll = new CLIMGT_BR_POLL_RESULTS();
			poll.status = (uint)BackRestStatus.Inactive;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] f = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length >= 2 && f[0] == "host")
				{
					uint ip = ToUInt(IPAddress.Parse(f[1]));
					if ((ip >> 24) != 127)
						throw new FormatException("climgt.conf: only loopback hosts are allowed: " + f[1]);
					hosts.Add(NewHost(ip, f.Length > 2 && f[2] == "local"));
				}
				else if (f.Length == 4 && f[0] == "app")
				{
					apps.Add(NewApp(f[1], UInt32.Parse(f[2]), UInt32.Parse(f[3])));
				}
				else if (f.Length > 0)
				{
					throw new FormatException("climgt.conf: unknown line: " + line);
				}
			}
		}

		static uint ToUInt(IPAddress address)
		{
			byte[] b = address.GetAddressBytes();
			return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
		}

		static HostState NewHost(uint ip, bool isLocal)
		{
			HostState h = new HostState();

			h.isLocal = isLocal;
			h.status = (uint)HostStatus.Inactive;
			h.info.host_id = ip;
			h.info.interfaces = new uint[] { ip };
			h.info.netInterface = ip;
			h.info.subnetMask = 0xFF000000;
			h.info.serverPort = 721;
			h.info.managementPort = 720;
			h.info.interconnectPort = 722;
			h.info.licenseKey = String.Empty;
			h.info.maxStoreMemory = 1024;
			h.info.autoJoin = 1;
			h.info.maintenanceExpirationDate = NULL_DATE;
			h.info.licenseExpirationDate = NULL_DATE;
			h.info.serverVersion = VERSION;
			return h;
		}

		static App NewApp(string name, uint objects, uint kbytes)
		{
			App app = new App();

			app.name = name;
			app.objects = objects;
			app.kbytes = kbytes;
			return app;
		}

		static int EnsureLoaded()
		{
			if (hosts == null)
				Load(DefaultConfPath());
			return localUnavailable ? CANT_OPEN : OK;
		}

		static int EnsureRemote()
		{
			int status = EnsureLoaded();
			if (status == OK && !geoServerLicensed)
				status = LOCAL_ONLY;
			return status;
		}

		static HostState FindHost(uint host_id)
		{
			return hosts.Find(h => h.info.host_id == host_id);
		}

		static App FindApp(string name)
		{
			return apps.Find(a => a.name == name);
		}

		static uint ActiveHostCount()
		{
			return (uint)hosts.FindAll(h => h.status == (uint)HostStatus.Active).Count;
		}

		static void Changed(HostState h)
		{
			h.changes++;
			changes++;
			Monitor.PulseAll(sync);
		}

		static void ChangedAll()
		{
			hosts.ForEach(h => h.changes++);
			changes++;
			Monitor.PulseAll(sync);
		}

		internal static int Climgt_init()
		{
			lock (sync)
			{
				return EnsureLoaded();
			}
		}

		internal static int Climgt_request_close(uint flags)
		{
			return OK;
		}

		internal static uint Climgt_get_version()
		{
			return VERSION;
		}

		internal static int Climgt_set_retry_params(int numTries, int secondsBetweenTries)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				if (status == OK)
				{
					retryTries = numTries;
					retrySeconds = secondsBetweenTries;
				}
				return status;
			}
		}

		// ---------------------------------------------------------------
		// Hosts
		// ---------------------------------------------------------------

		/// <summary>With no list, sets count to the number of hosts; else fills the list and sets
		/// count to the number of entries filled.</summary>
		internal static int Climgt_get_host_list(MGTI_HOST_STAT[] hostList, ref uint count)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				if (status != OK)
					return status;
				count = (uint)(hostList == null ? hosts.Count : Math.Min(hostList.Length, hosts.Count));
				for (int i = 0; hostList != null && i < count; i++)
				{
					hostList[i].host_id = hosts[i].info.host_id;
					hostList[i].status = hosts[i].status;
					hostList[i].isLocal = hosts[i].isLocal ? 1u : 0u;
				}
				return OK;
			}
		}

		internal static int Climgt_get_host_info(uint host_id, out MGTI_HOST_INFO host_info)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				HostState h = status == OK ? FindHost(host_id) : null;

				host_info = new MGTI_HOST_INFO();
				if (status != OK || h == null)
					return status != OK ? status : NOT_FOUND;
				host_info = h.info;
				host_info.interfaces = (uint[])h.info.interfaces.Clone();
				// The store's objects are spread over its active hosts; nothing writes objects here
				if (h.status == (uint)HostStatus.Active)
				{
					foreach (App a in apps)
					{
						host_info.objectCount += a.objects;
						host_info.objectMemoryKBytes += a.kbytes;
					}
					host_info.objectCount /= ActiveHostCount();
					host_info.objectMemoryKBytes /= ActiveHostCount();
				}
				return OK;
			}
		}

		internal static int Climgt_set_host_info(uint host_id, ref MGTI_HOST_INFO host_info)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				HostState h = status == OK ? FindHost(host_id) : null;

				if (status != OK)
					return status;
				if (h == null)
					return NOT_FOUND;
				if (host_info.serverPort == 0)
					return (int)BadParameterErrorValues.ERR_VAL_BAD_SVR_PORT;
				if (host_info.managementPort == 0)
					return (int)BadParameterErrorValues.ERR_VAL_BAD_DISC_PORT;
				if (host_info.interconnectPort == 0)
					return (int)BadParameterErrorValues.ERR_VAL_BAD_INT_PORT;
				if (host_info.serverPort == host_info.managementPort)
					return (int)BadParameterErrorValues.ERR_VAL_SAME_PORTS;
				if (host_info.subnetMask == 0)
					return (int)BadParameterErrorValues.ERR_VAL_BAD_SUBNET_MASK;
				if (host_info.licenseKey != h.info.licenseKey)
					return (int)BadParameterErrorValues.ERR_VAL_BAD_LIC_KEY;
				if (Array.IndexOf(h.info.interfaces, host_info.netInterface) < 0)
					return (int)BadParameterErrorValues.ERR_VAL_BAD_NET_INTERFACE;

				h.info.netInterface = host_info.netInterface;
				h.info.subnetMask = host_info.subnetMask;
				h.info.multicastIP = host_info.multicastIP;
				h.info.serverPort = host_info.serverPort;
				h.info.managementPort = host_info.managementPort;
				h.info.interconnectPort = host_info.interconnectPort;
				h.info.gatewayAddress = host_info.gatewayAddress;
				h.info.gatewayPort = host_info.gatewayPort;
				h.info.maxStoreMemory = host_info.maxStoreMemory;
				h.info.autoJoin = host_info.autoJoin;
				Changed(h);
				return OK;
			}
		}

		/// <summary>Starts (1), stops (2) or restarts (4) one host, or with host_id UInt32.MaxValue every
		/// host that is in the state the command needs.</summary>
		internal static int Climgt_cmd_host(uint host_id, uint command)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				HostState h = status == OK ? FindHost(host_id) : null;

				if (status != OK)
					return status;
				if (host_id != UInt32.MaxValue)
					return h == null ? NOT_FOUND : HostCommand(h, command, false);
				foreach (HostState each in hosts)
				{
					status = HostCommand(each, command, true);
					if (status == BAD_ARGS)
						return status;
				}
				return OK;
			}
		}

		static int HostCommand(HostState h, uint command, bool allHosts)
		{
			uint from = command == (uint)Commands.HOST_START ? (uint)HostStatus.Inactive : (uint)HostStatus.Active;

			if (command != (uint)Commands.HOST_START && command != (uint)Commands.HOST_STOP && command != (uint)Commands.HOST_RESET)
				return BAD_ARGS;
			if (command != (uint)Commands.HOST_RESET && h.status != from)
			{
				if (allHosts)
					return OK;
				return (int)(command == (uint)Commands.HOST_START ? BadParameterErrorValues.ERR_JOIN_NOT_INACTIVE : BadParameterErrorValues.ERR_LEAVE_NOT_ACTIVE);
			}
			h.status = command == (uint)Commands.HOST_STOP ? (uint)HostStatus.Inactive : (uint)HostStatus.Active;
			ChangedAll();
			return OK;
		}

		/// <summary>Blocks until the host (any host for UInt32.MaxValue) changes, or returns TIMEOUT.</summary>
		internal static int Climgt_await_host_change(uint host_id)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				HostState h = host_id == UInt32.MaxValue ? null : FindHost(host_id);
				int seen = h == null ? changes : h.changes;
				DateTime end = DateTime.UtcNow.AddMilliseconds(AWAIT_TIMEOUT_MS);

				if (host_id != UInt32.MaxValue && h == null)
					return status != OK ? status : NOT_FOUND;
				while ((h == null ? changes : h.changes) == seen)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero || !Monitor.Wait(sync, left))
						return localUnavailable ? CANT_OPEN : TIMEOUT;
				}
				return localUnavailable ? CANT_OPEN : OK;
			}
		}

		// ---------------------------------------------------------------
		// The local store
		// ---------------------------------------------------------------

		internal static int Climgt_get_store_info(out MGTI_STOR_INFO store_info)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				MGTI_STOR_INFO info = new MGTI_STOR_INFO();

				if (status == OK)
				{
					info.activeHostCount = ActiveHostCount();
					info.partitionCount = info.activeHostCount;
					info.status = (uint)(info.activeHostCount > 0 ? StoreStatus.Active : StoreStatus.Inactive);
					apps.ForEach(a => { info.objectCount += a.objects; info.objectMemoryKBytes += a.kbytes; });
				}
				store_info = info;
				return status;
			}
		}

		/// <summary>With no list, sets count to the number of applications; else fills the list and
		/// sets count to the number of names filled.</summary>
		internal static int Climgt_get_app_names(string[] appNames, ref uint count)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				if (status != OK)
					return status;
				count = (uint)(appNames == null ? apps.Count : Math.Min(appNames.Length, apps.Count));
				for (int i = 0; appNames != null && i < count; i++)
					appNames[i] = apps[i].name;
				return OK;
			}
		}

		internal static int Climgt_clear_store()
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				if (status == OK && ActiveHostCount() == 0)
					status = (int)BadParameterErrorValues.ERR_STORE_NOT_ACTIVE;
				if (status == OK)
				{
					apps.Clear();
					ChangedAll();
				}
				return status;
			}
		}

		internal static int Climgt_test_store()
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				if (status == OK && ActiveHostCount() == 0)
					status = (int)BadParameterErrorValues.ERR_STORE_NOT_ACTIVE;
				return status;
			}
		}

		// ---------------------------------------------------------------
		// Remote stores
		// ---------------------------------------------------------------

		internal static int Climgt_get_cli_info(out MGTI_CLI_INFO cli_info)
		{
			lock (sync)
			{
				int status = EnsureRemote();

				cli_info = new MGTI_CLI_INFO();
				if (status == OK)
				{
					cli_info.remStoreNames = new string[remoteStores.Count];
					remoteStores.Keys.CopyTo(cli_info.remStoreNames, 0);
					cli_info.numRemStores = (uint)remoteStores.Count;
				}
				return status;
			}
		}

		static int FindRemoteStore(string name, out RemoteStoreState store)
		{
			int status = EnsureRemote();

			store = null;
			if (status == OK && !remoteStores.TryGetValue(name, out store))
				status = NOT_FOUND;
			return status;
		}

		internal static int Climgt_get_remstore_info(string name, out MGTI_REM_STORE_INFO info)
		{
			lock (sync)
			{
				RemoteStoreState store;
				int status = FindRemoteStore(name, out store);

				info = new MGTI_REM_STORE_INFO();
				if (status == OK)
				{
					info.managementPort = store.managementPort;
					info.autoStart = store.autoStart;
					info.gateways = store.gateways.ToArray();
					info.numGateways = (uint)info.gateways.Length;
				}
				return status;
			}
		}

		/// <summary>Traffic counters stay 0: there is no remote machine here. A sync completes at once.</summary>
		internal static int Climgt_get_remstore_stats(string name, out MGTI_REM_STORE_STATS stats)
		{
			lock (sync)
			{
				RemoteStoreState store;
				int status = FindRemoteStore(name, out store);

				stats = new MGTI_REM_STORE_STATS();
				if (status == OK)
				{
					stats.status = store.status;
					stats.activeGateways = store.status == (uint)StoreStatus.Active ? (uint)store.gateways.Count : 0;
				}
				return status;
			}
		}

		internal static int Climgt_set_remstore_info(sbyte* name, MGTI_REM_STORE_INFO* info, uint action)
		{
			return Climgt_set_remstore_info(new string(name), info, action);
		}

		/// <summary>Adds (0), removes (1) or changes (2: management port and auto start) a remote store.</summary>
		internal static int Climgt_set_remstore_info(string name, MGTI_REM_STORE_INFO* info, uint action)
		{
			lock (sync)
			{
				RemoteStoreState store;
				int status = FindRemoteStore(name, out store);

				if (action == 0)
				{
					if (status != NOT_FOUND)
						return status == OK ? (int)BadParameterErrorValues.ERR_VAL_DUP_REMSTORE : status;
					if (name.Length < 1 || name.Length > 79)
						return (int)BadParameterErrorValues.ERR_VAL_BAD_REMSTORE_NAME;
					store = new RemoteStoreState();
					for (int i = 0; i < info->numGateways; i++)
					{
						if (info->gateways[i].svrPort == 0)
							return (int)BadParameterErrorValues.ERR_VAL_BAD_GWY_PORT;
						store.gateways.Add(info->gateways[i]);
					}
					remoteStores.Add(name, store);
				}
				else if (status != OK)
				{
					return status;
				}
				else if (action == 1)
				{
					remoteStores.Remove(name);
					return OK;
				}
				else if (action != 2)
				{
					return BAD_ARGS;
				}
				store.managementPort = info->managementPort;
				store.autoStart = info->autoStart;
				return OK;
			}
		}

		/// <summary>Adds (0) or removes (1) a gateway of a remote store.</summary>
		internal static int Climgt_set_remstore_gateway(string name, ref MGTI_GATEWAY_DESCR gateway, uint action)
		{
			lock (sync)
			{
				RemoteStoreState store;
				int status = FindRemoteStore(name, out store);
				string gatewayName = gateway.gatewayName;
				uint port = gateway.svrPort;
				int index = status == OK ? store.gateways.FindIndex(g => g.gatewayName == gatewayName && g.svrPort == port) : -1;

				if (status != OK)
					return status;
				if (port == 0)
					return (int)BadParameterErrorValues.ERR_VAL_BAD_GWY_PORT;
				if (action == 0 && index >= 0)
					return (int)BadParameterErrorValues.ERR_VAL_DUP_GATEWAY;
				if (action == 1 && index < 0)
					return CANT_REMOVE;
				if (action == 0)
					store.gateways.Add(gateway);
				else if (action == 1)
					store.gateways.RemoveAt(index);
				else
					return BAD_ARGS;
				return OK;
			}
		}

		/// <summary>Starts (1), stops (2), syncs (3), tests (4) or populates the gateways of (5) the named
		/// remote store, or with an empty name every remote store that is in the state the command needs.
		/// No remote machine exists here, so populating keeps the gateways a store has.</summary>
		internal static int Climgt_cli_cmd(uint command, sbyte* name)
		{
			lock (sync)
			{
				string storeName = new string(name);
				RemoteStoreState store;
				int status = storeName.Length == 0 ? EnsureRemote() : FindRemoteStore(storeName, out store);

				if (status != OK || command < 1 || command > 5)
					return status != OK ? status : BAD_ARGS;
				foreach (KeyValuePair<string, RemoteStoreState> each in remoteStores)
				{
					if (storeName.Length > 0 && each.Key != storeName)
						continue;
					status = RemoteStoreCommand(each.Value, command);
					if (storeName.Length > 0)
						return status;
				}
				return OK;
			}
		}

		static int RemoteStoreCommand(RemoteStoreState store, uint command)
		{
			bool active = store.status == (uint)StoreStatus.Active;

			if (command == 1 && active)
				return (int)BadParameterErrorValues.ERR_JOIN_NOT_INACTIVE;
			if (command == 2 && !active)
				return (int)BadParameterErrorValues.ERR_LEAVE_NOT_ACTIVE;
			if ((command == 3 || command == 4) && !active)
				return (int)BadParameterErrorValues.ERR_REMSTORE_NOT_ACTIVE;
			if (command == 1 || command == 2)
				store.status = (uint)(command == 1 ? StoreStatus.Active : StoreStatus.Inactive);
			return OK;
		}

		// ---------------------------------------------------------------
		// Backup and restore: one operation at a time, run in the background one application
		// at a time. A backup file holds a header line with the backup id, then a line
		// "app <name> <objects> <kbytes>" for each application.
		// ---------------------------------------------------------------

		/// <summary>Starts the backup or restore that args.operationType names (BackRestStatus).</summary>
		internal static int Climgt_backrest_start(ref CLIMGT_BR_ARGS args)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				bool backup = args.operationType == (uint)BackRestStatus.Backup;
				List<App> source = apps;
				List<App> selected = null;
				string appName = args.appName;

				if (status != OK)
					return status;
				if (backRestThread != null)
					return (int)BackRestErrorValues.ERR_BR_IN_PROGRESS;
				if (args.path == null || args.backupId == null)
					return (int)BackRestErrorValues.ERR_BR_BAD_ARG_NULL;
				if (backup && File.Exists(args.path))
					return (int)BackRestErrorValues.ERR_BR_BACKUP_FILE_EXISTS;
				if (!backup)
				{
					string[] lines = File.Exists(args.path) ? File.ReadAllLines(args.path) : new string[0];
					if (lines.Length == 0)
						return (int)BackRestErrorValues.ERR_BR_FILE;
					if (lines[0] != BACKUP_HEADER + " " + args.backupId)
						return (int)BackRestErrorValues.ERR_BR_BAD_ARG_FILE_ID;
					source = new List<App>();
					for (int i = 1; i < lines.Length; i++)
					{
						string[] f = lines[i].Split(' ');
						source.Add(NewApp(f[1], UInt32.Parse(f[2]), UInt32.Parse(f[3])));
					}
				}
				if (args.appIdType == (uint)BackRestAppIdType.All)
					selected = new List<App>(source);
				else if (args.appIdType == (uint)BackRestAppIdType.Default && source.Count > 0)
					selected = source.GetRange(0, 1);
				else if (args.appIdType == (uint)BackRestAppIdType.UseAppName && source.Exists(a => a.name == appName))
					selected = source.FindAll(a => a.name == appName);
				if (selected == null)
					return (int)BackRestErrorValues.ERR_BR_BAD_ARG_APP_ID;

				CLIMGT_BR_ARGS run = args;
				poll.status = args.operationType;
				cancelRequested = false;
				backRestThread = new Thread(() => RunBackRest(run, selected));
				backRestThread.IsBackground = true;
				backRestThread.Start();
				return OK;
			}
		}

		static void RunBackRest(CLIMGT_BR_ARGS args, List<App> selected)
		{
			bool backup = args.operationType == (uint)BackRestStatus.Backup;
			uint result = (uint)BackRestResult.Ok;
			List<string> lines = new List<string>();

			lock (sync)
			{
				lines.Add(BACKUP_HEADER + " " + args.backupId);
				foreach (App app in selected)
				{
					DateTime end = DateTime.UtcNow.AddMilliseconds(BACKREST_APP_MS);
					while (!cancelRequested && DateTime.UtcNow < end)
						Monitor.Wait(sync, TimeSpan.FromMilliseconds(Math.Max(1, (end - DateTime.UtcNow).TotalMilliseconds)));
					if (cancelRequested)
					{
						result = (uint)BackRestResult.Cancelled;
						break;
					}
					if (backup)
						lines.Add("app " + app.name + " " + app.objects + " " + app.kbytes);
					else if (FindApp(app.name) == null)
						apps.Add(NewApp(app.name, app.objects, app.kbytes));
					else if (args.overwriteOk != 0)
						apps[apps.FindIndex(a => a.name == app.name)] = app;
				}
				if (backup && result == (uint)BackRestResult.Ok)
				{
					try
					{
						File.WriteAllLines(args.path, lines);
					}
					catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
					{
						result = (uint)BackRestResult.Error;
					}
				}
				if (!backup)
					ChangedAll();
				poll.lastOperation = args.operationType;
				poll.lastResult = result;
				poll.status = (uint)BackRestStatus.Inactive;
				backRestThread = null;
				Monitor.PulseAll(sync);
			}
		}

		/// <summary>Cancels the backup or restore in progress, if any, and waits for it to stop;
		/// result is the BackRestResult of the current or last operation.</summary>
		internal static int Climgt_backrest_cancel(out uint result)
		{
			Thread running = null;

			lock (sync)
			{
				result = 0;
				if (localUnavailable)
					return CANT_OPEN;
				running = backRestThread;
				cancelRequested = running != null;
				Monitor.PulseAll(sync);
			}
			if (running != null)
				running.Join();
			lock (sync)
			{
				result = poll.lastResult;
				return OK;
			}
		}

		internal static int Climgt_backrest_poll(out CLIMGT_BR_POLL_RESULTS results)
		{
			lock (sync)
			{
				int status = EnsureLoaded();
				results = poll;
				return status;
			}
		}
	}
}
