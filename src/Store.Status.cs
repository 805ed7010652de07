using System;

namespace Sydavan.ClientMgt
{
	public partial class Store
	{
		/// <summary>Creates the store of the local SYDAVAN Space hosts and reads its hosts.</summary>
		public Store()
		{
			// Hosts and callbacks are created before subscribing, because UpdateStoreAvailability
			// uses both and may run as soon as it is attached. The final host refresh is
			// synchronous, and its failures propagate.
			_autoRefresh = false;
			_autoRefreshRunning = false;
			_isDisposed = false;
			_hosts = new HostCollection();
			_backupRestore = new BackupRestore();
			hostChangeCallback = new AsyncCallback(HostChangeCallback);
			storeAutoRefreshCallback = new AsyncCallback(StoreAutoRefreshCallback);
			hostListAutoRefreshCallback = new AsyncCallback(HostListAutoRefreshCallback);
			StateChangeServices.Instance.LocalHostAvailabilityChanged += new LocalHostAvailabilityChangedHandler(UpdateStoreAvailability);
			_hosts.Refresh();
		}

		/// <summary>Ends a store refresh: keeps the store's status and statistics, and raises
		/// StoreStatusChanged and StoreStatisticsChanged when those have changed.</summary>
		public virtual void EndRefresh(IAsyncResult asyncResult)
		{
			// An exception from EndGetStoreInfo leaves storeInfo unchanged and raises no event.
			MGTI_STOR_INFO tmp = ManagementServices.Instance.EndGetStoreInfo(asyncResult);
			bool statusChanged = false;
			bool statisticsChanged = false;

			// Comparison and replacement happen under the lock. Events are raised after the lock
			// is released, status before statistics, and both can fire for one refresh.
			lock(this)
			{
				statusChanged = tmp.status != storeInfo.status;
				statisticsChanged = tmp.objectCount != storeInfo.objectCount
					|| tmp.objectMemoryKBytes != storeInfo.objectMemoryKBytes
					|| tmp.partitionCount != storeInfo.partitionCount
					|| tmp.createsPerSecond != storeInfo.createsPerSecond
					|| tmp.readsPerSecond != storeInfo.readsPerSecond
					|| tmp.updatesPerSecond != storeInfo.updatesPerSecond
					|| tmp.deletesPerSecond != storeInfo.deletesPerSecond
					|| tmp.activeHostCount != storeInfo.activeHostCount;
				// Replaces the whole record, including fields not compared above.
				storeInfo = tmp;
			}
			if (statusChanged)
			{
				Utility.FireEvent(StoreStatusChanged, this);
			}
			if (statisticsChanged)
			{
				Utility.FireEvent(StoreStatisticsChanged, this);
			}
		}

		// set the store status, fire event when it has changed
		private void SetStatus(StoreStatus status)
		{
			bool changed = false;

			// Setting the status it already has raises nothing.
			lock(this)
			{
				changed = storeInfo.status != (uint)status;
				storeInfo.status = (uint)status;
			}
			if (changed)
			{
				Utility.FireEvent(StoreStatusChanged, this);
			}
		}

		/// <summary>The store's operating status: active, inactive, readonly, notready.</summary>
		public virtual StoreStatus Status
		{
			get
			{
				return (StoreStatus)storeInfo.status;
			}
		}

		/// <summary>The number of objects stored on all hosts of the store.</summary>
		public virtual uint ObjectCount
		{
			get
			{
				return storeInfo.objectCount;
			}
		}

		/// <summary>The memory, in kilobytes, consumed by the objects stored on all hosts of the store.</summary>
		public virtual uint ObjectMemoryKBytes
		{
			get
			{
				return storeInfo.objectMemoryKBytes;
			}
		}

		/// <summary>The median number of partitions that the hosts use.</summary>
		public virtual uint PartitionCount
		{
			get
			{
				return storeInfo.partitionCount;
			}
		}

		/// <summary>The rate, in objects per second, at which objects are created in the store.</summary>
		public virtual uint CreatesPerSecond
		{
			get
			{
				return storeInfo.createsPerSecond;
			}
		}

		/// <summary>The rate, in objects per second, at which objects are read from the store.</summary>
		public virtual uint ReadsPerSecond
		{
			get
			{
				return storeInfo.readsPerSecond;
			}
		}

		/// <summary>The rate, in objects per second, at which objects are updated in the store.</summary>
		public virtual uint UpdatesPerSecond
		{
			get
			{
				return storeInfo.updatesPerSecond;
			}
		}

		/// <summary>The rate, in objects per second, at which objects are removed from the store.</summary>
		public virtual uint DeletesPerSecond
		{
			get
			{
				return storeInfo.deletesPerSecond;
			}
		}

		/// <summary>The number of hosts of the store that are active.</summary>
		public virtual uint ActiveHostCount
		{
			get
			{
				return storeInfo.activeHostCount;
			}
		}
	}
}
