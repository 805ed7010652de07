/*
 * Exercises the remote-store side of the client management API through SydavanRoot, whose
 * RemoteStores collection exists only once the geo-server licence flag has been set on
 * CLIMGT_Interop. Each test starts from the configuration reloaded by the StandInTest constructor,
 * and most build the same two stores, West and East, through LicensedStores. The tests cover sort
 * order, duplicate and bad-name refusals, start, stop and sync commands, values persisted across
 * fresh roots, gateway lists, removals seen from a second collection, and how an unavailable local
 * service turns every remote status to Unknown. Events can arrive on another thread, so handlers
 * lock their lists and assertions poll through WaitFor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Sydavan.ClientMgt;
using Xunit;

namespace Sydavan.ClientMgt.Tests
{
    public class RemoteStoreTests : StandInTest
    {
        static IPAddress Ip(string address)
        {
            return IPAddress.Parse(address);
        }

        static IRemoteStoreCollection LicensedStores()
        {
            CLIMGT_Interop.SetGeoServerLicensed(true);
            IRemoteStoreCollection stores = new SydavanRoot().RemoteStores;
            stores.Add("West", 730, new Gateway(Ip("127.0.0.5"), 731));
            stores.Add("East", 720, new Gateway(Ip("127.0.0.5"), 721));
            return stores;
        }

        static string[] Gateways(IRemoteStore store)
        {
            IGateway[] tmp = new IGateway[store.Gateways.Count];
            store.Gateways.CopyTo(tmp, 0);
            return Array.ConvertAll(tmp, g => g.IPAddress + ":" + g.Port);
        }

        /// <summary>A handler bound to a static method, which fails.</summary>
        static void ThrowingHandler(IRemoteStore store)
        {
            // AddedStoresAreOrderedByName subscribes this handler ahead of a recording one. Its
            // later wait for two recorded names passes only if this exception stops neither the
            // Add call nor the handlers after it.
            throw new InvalidOperationException(store.Name);
        }

        [Fact]
        public void WithoutTheLicenceThereAreNoRemoteStores()
        {
            // Without the licence flag, the local store still reads from the configuration: it is
            // inactive, with 1560 objects and three hosts. RemoteStores is null here, not an empty
            // collection.
            SydavanRoot root = new SydavanRoot();

            Assert.Equal(StoreStatus.Inactive, root.LocalStore.Status);
            Assert.Equal(1560u, root.LocalStore.ObjectCount);
            Assert.Equal(3, root.LocalStore.Hosts.Count);
            Assert.False(root.IsGeosLicensed);
            Assert.Null(root.RemoteStores);
        }

        [Fact]
        public void AddedStoresAreOrderedByName()
        {
            CLIMGT_Interop.SetGeoServerLicensed(true);
            SydavanRoot root = new SydavanRoot();
            List<string> added = new List<string>();
            Assert.True(root.IsGeosLicensed);
            root.RemoteStores.RemoteStoreAdded += ThrowingHandler;
            root.RemoteStores.RemoteStoreAdded += s => { lock (added) added.Add(s.Name); };

            root.RemoteStores.Add("West", 730, new Gateway(Ip("127.0.0.5"), 731));
            // The enumerator is taken after West is added and is used after East is added. It
            // still yields West alone and then ends, so enumeration works on a snapshot and a
            // later Add does not invalidate it.
            IEnumerator before = root.RemoteStores.GetEnumerator();
            root.RemoteStores.Add("East", 720, new Gateway(Ip("127.0.0.5"), 721));
            Assert.True(before.MoveNext());
            Assert.Equal("West", ((IRemoteStore)before.Current).Name);
            Assert.False(before.MoveNext());

            Assert.Equal(2, root.RemoteStores.Count);
            // East sorts before West by name, so index 0 is East even though it was added second.
            // CompareTo(null) is positive, so null sorts ahead of any store.
            Assert.Equal("East", root.RemoteStores[0].Name);
            Assert.True(root.RemoteStores[0].CompareTo(null) > 0);
            Assert.Equal(730, root.RemoteStores["West"].ManagementPort);
            Assert.Equal(new[] { "127.0.0.5:731" }, Gateways(root.RemoteStores["West"]));
            Assert.Equal(StoreStatus.Inactive, root.RemoteStores["West"].Status);
            Assert.True(WaitFor(() => added.Count == 2));
            // Adding East a second time is refused with ERR_VAL_DUP_REMSTORE. An 80-character name
            // is refused with ERR_VAL_BAD_REMSTORE_NAME before any duplicate check matters.
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(
                () => root.RemoteStores.Add("East", 720, new Gateway(Ip("127.0.0.5"), 721)));
            Assert.Equal(BadParameterErrorValues.ERR_VAL_DUP_REMSTORE, e.BadParameter);
            e = Assert.Throws<CliMgtParameterException>(() => root.RemoteStores.Add(new string('x', 80), 720, new Gateway(Ip("127.0.0.5"), 721)));
            Assert.Equal(BadParameterErrorValues.ERR_VAL_BAD_REMSTORE_NAME, e.BadParameter);
        }

        [Fact]
        public void AStartedStoreSyncsAndTests()
        {
            IRemoteStore store = LicensedStores()["East"];
            int statusChanges = 0;
            // The handler counts with Interlocked because the event may be raised on another
            // thread. The test expects exactly one change, Inactive to Active.
            store.RemoteStoreStatusChanged += s => Interlocked.Increment(ref statusChanges);

            store.Start();
            // The statuses are read after Refresh. A started store reports one active gateway, is
            // not syncing, and has a request rate of 0.
            store.Refresh();
            Assert.Equal(StoreStatus.Active, store.Status);
            Assert.Equal(1, store.ActiveGateways);
            Assert.False(store.Syncing);
            Assert.Equal(0, store.RequestRate);
            Assert.True(WaitFor(() => statusChanges == 1));
            // Sync and Test succeed only while the store is active. After Stop, both throw
            // CliMgtParameterException, and Sync reports ERR_REMSTORE_NOT_ACTIVE with the quoted
            // message.
            store.Sync();
            store.Test();

            store.Stop();
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(() => store.Sync());
            Assert.Equal(BadParameterErrorValues.ERR_REMSTORE_NOT_ACTIVE, e.BadParameter);
            Assert.Contains("The remote store is not active.", e.Message);
            Assert.Throws<CliMgtParameterException>(() => store.Test());
        }

        [Fact]
        public void PortAndAutoStartHoldInAFreshCollection()
        {
            IRemoteStore store = LicensedStores()["West"];

            // The setters are expected to write through to the service. A SydavanRoot created
            // afterwards reads port 740 and AutoStart true, and its gateway list is unchanged.
            store.ManagementPort = 740;
            store.AutoStart = true;

            IRemoteStore fresh = new SydavanRoot().RemoteStores["West"];
            Assert.Equal(740, fresh.ManagementPort);
            Assert.True(fresh.AutoStart);
            Assert.Equal(new[] { "127.0.0.5:731" }, Gateways(fresh));
        }

        [Fact]
        public void GatewaysKeepTheirOrder()
        {
            IRemoteStore store = LicensedStores()["East"];
            IEnumerator before = store.Gateways.GetEnumerator();

            store.Gateways.Add(Ip("127.0.0.6"), 721);
            store.Gateways.Add(Ip("127.0.0.4"), 721);
            store.Gateways.Add(Ip("127.0.0.5"), 701);
            Assert.Equal(new[] { "127.0.0.4:721", "127.0.0.5:701", "127.0.0.5:721", "127.0.0.6:721" }, Gateways(store));
            Assert.True(before.MoveNext());
            Assert.Equal(721, ((IGateway)before.Current).Port);
            Assert.False(before.MoveNext());
            // A repeated address-and-port pair is refused with ERR_VAL_DUP_GATEWAY.
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(() => store.Gateways.Add(Ip("127.0.0.4"), 721));
            Assert.Equal(BadParameterErrorValues.ERR_VAL_DUP_GATEWAY, e.BadParameter);

            store.Gateways.Remove(Ip("127.0.0.5"), 721);
            Assert.Equal(new[] { "127.0.0.4:721", "127.0.0.5:701", "127.0.0.6:721" }, Gateways(store));
            ClientManagementException removeUnknown = Assert.Throws<ClientManagementException>(() => store.Gateways.Remove(Ip("127.0.0.5"), 721));
            Assert.Equal("The gateway cannot be removed: it is not defined for this remote store.", removeUnknown.Message);
            store.Gateways.Populate();
            store.Gateways.Refresh();
            Assert.Equal(3, store.Gateways.Count);
        }

        [Fact]
        public void CommandsForAllStores()
        {
            IRemoteStoreCollection stores = LicensedStores();

            // SyncAll runs after StartAll, when both stores are active; Sync on an inactive store
            // throws, as tested above. Statuses are read after Refresh.
            stores.StartAll();
            stores.SyncAll();
            stores.Refresh();
            Assert.Equal(StoreStatus.Active, stores["East"].Status);
            Assert.Equal(StoreStatus.Active, stores["West"].Status);
            // West is stopped on its own before StopAll, so StopAll is expected to succeed even
            // when one store is already inactive.
            stores["West"].Stop();
            stores.StopAll();
            stores.Refresh();
            Assert.Equal(StoreStatus.Inactive, stores["East"].Status);
            Assert.Equal(StoreStatus.Inactive, stores["West"].Status);
        }

        [Fact]
        public void RemovedStoresLeaveAndUnknownOnesAreOnlyDroppedLocally()
        {
            IRemoteStoreCollection stores = LicensedStores();
            // A second root's collection reflects the same service. Removing East through it
            // deletes East there, while stores still holds its own East entry.
            IRemoteStoreCollection other = new SydavanRoot().RemoteStores;
            List<string> removed = new List<string>(), added = new List<string>();
            stores.RemoteStoreRemoved += s => { lock (removed) removed.Add(s.Name); };
            stores.RemoteStoreAdded += s => { lock (added) added.Add(s.Name); };

            stores.Remove("West");
            Assert.Null(stores["West"]);
            other.Remove("East");
            // East is already gone from the service, yet removing it here does not throw and count
            // drops to zero. Both removals raise RemoteStoreRemoved, giving two events.
            stores.Remove("East");
            Assert.Equal(0, stores.Count);
            Assert.True(WaitFor(() => removed.Count == 2));

            // North, added through the other collection, appears here only after Refresh, which
            // also raises RemoteStoreAdded. After other removes North, the next Refresh drops it
            // and raises the third RemoteStoreRemoved.
            other.Add("North", 720, new Gateway(Ip("127.0.0.5"), 721));
            stores.Refresh();
            Assert.Equal("North", stores[0].Name);
            other.Remove("North");
            stores.Refresh();
            Assert.Equal(0, stores.Count);
            Assert.True(WaitFor(() => added.Count == 1 && removed.Count == 3));
        }

        [Fact]
        public void AnUnavailableLocalServiceMakesEveryRemoteStoreUnknown()
        {
            IRemoteStoreCollection stores = LicensedStores();
            SydavanRoot root = new SydavanRoot();
            // East is started and West is left inactive. While the local service is unavailable,
            // LocalStore.Refresh throws and both remote stores read Unknown, including East, which
            // was Active. The finally clears the flag so that a failed assertion cannot leave it
            // set.
            stores["East"].Start();
            try
            {
                CLIMGT_Interop.SetLocalServiceUnavailable(true);
                Assert.Throws<ClientManagementException>(() => root.LocalStore.Refresh());
                Assert.Equal(StoreStatus.Unknown, stores["East"].Status);
                Assert.Equal(StoreStatus.Unknown, stores["West"].Status);
            }
            finally
            {
                CLIMGT_Interop.SetLocalServiceUnavailable(false);
            }
            // After a successful local refresh, East returns to Active and West to Inactive. The
            // statuses are polled with WaitFor rather than asserted at once.
            root.LocalStore.Refresh();
            Assert.True(WaitFor(() => stores["East"].Status == StoreStatus.Active && stores["West"].Status == StoreStatus.Inactive));
        }

        [Fact]
        public void ClientRetryParameters()
        {
            SydavanRoot root = new SydavanRoot();

            // (3, 5) is accepted. A first value of 0 or a second of 31 throws
            // ArgumentOutOfRangeException. (10, 30) passes the range check, so it reaches the
            // unavailable service and fails there with the quoted message.
            root.SetClientRetryParameters(3, 5);
            Assert.Throws<ArgumentOutOfRangeException>(() => root.SetClientRetryParameters(0, 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => root.SetClientRetryParameters(3, 31));
            CLIMGT_Interop.SetLocalServiceUnavailable(true);
            ClientManagementException e = Assert.Throws<ClientManagementException>(() => root.SetClientRetryParameters(10, 30));
            Assert.Equal("-117 returned from Climgt_set_retry_params", e.Message);
            CLIMGT_Interop.SetLocalServiceUnavailable(false);
        }
    }
}
