using System;
using System.Collections;
using System.Threading;

namespace Sydavan.ClientMgt
{
    public partial class RemoteStoreCollection
    {
        /// <summary>
        /// Adds a remote store to the underlying service and to this collection.
        /// </summary>
        /// <param name="storeName">The name of the remote store</param>
        /// <param name="managementPort">The management port of the remote store</param>
        /// <param name="bootstrapGateway">The first gateway to the remote store</param>
        public virtual unsafe void Add (String storeName, int managementPort, IGateway bootstrapGateway)
        {
            // A null bootstrapGateway throws NullReferenceException before any service call.
            MGTI_REM_STORE_INFO storeInfo = ManagementServices.Instance.EndAddRemoteStore (
                ManagementServices.Instance.BeginAddRemoteStore (storeName, managementPort,
                    bootstrapGateway.IPAddress, bootstrapGateway.Port, null, null));

            // storeInfo lives on this frame, so the pointer is valid only while AddNewStore runs.
            AddNewStore (storeName, &storeInfo);
        }

        /// <summary>
        /// Brings the store database in line with the given statistics: adds the remote stores that
        /// are new to it, removes those gone from it, and hands each existing store its statistics.
        /// </summary>
        /// <param name="storeArray">The statistics of every remote store known to the underlying service.</param>
        internal void Refresh (RemoteStoreStats[] storeArray)
        {
            ArrayList added = new ArrayList ();
            ArrayList removed = new ArrayList ();
            RemoteStoreStats probe = new RemoteStoreStats ();

            // BinarySearch below only works on an array sorted by the same comparer it searches
            // with. That comparer orders by name with the invariant comparer, as _remoteStores
            // does.
            Array.Sort (storeArray, _remoteStoreStatsComparer);
            Monitor.Enter (_remoteStores);
            try
            {
                // Walks backwards so that RemoveAt only shifts entries that have already been
                // visited.
                for (int i = _remoteStores.Count - 1; i >= 0; i--)
                {
                    probe.name = (String) _remoteStores.GetKey (i);
                    if (Array.BinarySearch (storeArray, probe, _remoteStoreStatsComparer) < 0)
                    {
                        removed.Add (_remoteStores.GetByIndex (i));
                        _remoteStores.RemoveAt (i);
                    }
                }
                foreach (RemoteStoreStats stats in storeArray)
                {
                    if (_remoteStores.ContainsKey (stats.name))
                        ((RemoteStore) _remoteStores[stats.name]).Refresh (stats.mgti_wrapper);
                    else
                        added.Add (stats.name);
                }
            }
            finally
            {
                Monitor.Exit (_remoteStores);
            }

            // New stores are added and removals are announced only after the lock is released.
            // AddNewStore takes the lock again for each store and raises RemoteStoreAdded.
            foreach (String storeName in added)
            {
                AddNewStore (storeName);
            }
            foreach (RemoteStore store in removed)
            {
                Utility.FireEvent (_remoteStoreRemoved, store);
            }
        }
    }
}
