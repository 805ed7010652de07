/*
 * Exercises ManagementServices, the request layer where each operation is a Begin/End pair built
 * around an IAsyncResult. The helpers call Begin and then End on the same result, which returns
 * the value or throws the exception the request failed with. Most tests share
 * ManagementServices.Instance. They cover the host list and host commands, store info, app names,
 * clear and test, licence-gated remote-store requests, and backup and restore through
 * BackupRestore. They also check that equivalent requests queued together are merged into one
 * call, that availability changes are reported once each way, and the library version.
 * QueueingServices and BlockingWorkItem let one test hold the worker so that requests pile up in
 * the queue.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading;
using Sydavan.ClientMgt;
using Xunit;

namespace Sydavan.ClientMgt.Tests
{
    public class RequestLayerTests : StandInTest
    {
        /// <summary>
        /// Every helper goes through this single shared instance.
        /// TwoEquivalentRequestsQueuedTogetherCompleteWithOneCall builds its own QueueingServices
        /// instead, so it can block that instance's worker.
        /// </summary>
        static ManagementServices Services
        {
            get { return ManagementServices.Instance; }
        }

        static HostDescription[] HostList()
        {
            // Begin is given null for both the callback and the state, and End blocks on the
            // returned IAsyncResult.
            return Services.EndGetHostList(Services.BeginGetHostList(null, null));
        }

        static void Command(uint hostId, Commands command)
        {
            Services.EndDoCommand(Services.BeginDoCommand(hostId, (uint)command, null, null));
        }

        static StringCollection AppNames()
        {
            return Services.EndGetAppNames(Services.BeginGetAppNames(null, null));
        }

        [Fact]
        public void HostListAndHostInfoComeFromTheConf()
        {
            HostDescription[] hosts = HostList();

            Assert.Equal(3, hosts.Length);
            Assert.Equal(IPAddress.Parse("127.0.0.1"), Utility.IPAddressFromUInt(hosts[0].mgti_wrapper.host_id));
            Assert.Equal(new uint[] { 1, 0, 0 }, Array.ConvertAll(hosts, h => h.mgti_wrapper.isLocal));
            Assert.All(hosts, h => Assert.Equal((uint)HostStatus.Inactive, h.mgti_wrapper.status));

            // Host info for the second host echoes its id, lists that same id as its only
            // interface, and reports server port 721 and management port 720.
            MGTI_HOST_INFO info = Services.EndGetHostInfo(Services.BeginGetHostInfo(hosts[1].mgti_wrapper.host_id, null, null));
            Assert.Equal(hosts[1].mgti_wrapper.host_id, info.host_id);
            Assert.Equal(new uint[] { hosts[1].mgti_wrapper.host_id }, info.interfaces);
            Assert.Equal(721u, info.serverPort);
            Assert.Equal(720u, info.managementPort);
        }

        [Fact]
        public void StartingAndStoppingAHostShowsInTheNextHostList()
        {
            // Only the third host is started. Each HostList call reads statuses afresh, so the
            // second host still reads Inactive while the third reads Active.
            uint hostId = HostList()[2].mgti_wrapper.host_id;

            Command(hostId, Commands.HOST_START);
            Assert.Equal((uint)HostStatus.Active, HostList()[2].mgti_wrapper.status);
            Assert.Equal((uint)HostStatus.Inactive, HostList()[1].mgti_wrapper.status);
            Command(hostId, Commands.HOST_STOP);
            Assert.Equal((uint)HostStatus.Inactive, HostList()[2].mgti_wrapper.status);

            // A second HOST_STOP on a host that is already inactive fails with
            // ERR_LEAVE_NOT_ACTIVE. The message starts with a general prefix and also contains the
            // specific reason.
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(() => Command(hostId, Commands.HOST_STOP));
            Assert.Equal(BadParameterErrorValues.ERR_LEAVE_NOT_ACTIVE, e.BadParameter);
            Assert.Contains("The host cannot stop: it is not active.", e.Message);
            Assert.StartsWith("Invalid host parameters", e.Message);
        }

        [Fact]
        public void AnUnknownHostIsRefusedWithItsAddress()
        {
            ClientManagementException e = Assert.Throws<ClientManagementException>(
                () => Services.EndGetHostInfo(Services.BeginGetHostInfo(Utility.IPAddressToUInt(IPAddress.Parse("127.0.0.9")), null, null)));
            Assert.Equal("The host is not known to the management service: 127.0.0.9", e.Message);
        }

        [Fact]
        public void StoreInfoAppNamesClearAndTestStore()
        {
            // Before any host starts, the store is Inactive and the app names come back as Orders,
            // Customers, Sessions. That order is not alphabetical, so the collection keeps the
            // order the service gives.
            MGTI_STOR_INFO info = Services.EndGetStoreInfo(Services.BeginGetStoreInfo(null, null));
            Assert.Equal((uint)StoreStatus.Inactive, info.status);
            Assert.Equal(1560u, info.objectCount);
            Assert.Equal(5820u, info.objectMemoryKBytes);
            Assert.Equal(new[] { "Orders", "Customers", "Sessions" }, AppNames().Cast());

            // TestStore and ClearStore both require an active store and fail with
            // ERR_STORE_NOT_ACTIVE.
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(() => Services.EndTestStore(Services.BeginTestStore(null, null)));
            Assert.Equal(BadParameterErrorValues.ERR_STORE_NOT_ACTIVE, e.BadParameter);
            e = Assert.Throws<CliMgtParameterException>(() => Services.EndClearStore(Services.BeginClearStore(null, null)));
            Assert.Equal(BadParameterErrorValues.ERR_STORE_NOT_ACTIVE, e.BadParameter);

            // HOST_START with UInt32.MaxValue as the host id starts every host, so activeHostCount
            // is 3 afterwards. A successful ClearStore then leaves no app names.
            Command(UInt32.MaxValue, Commands.HOST_START);
            info = Services.EndGetStoreInfo(Services.BeginGetStoreInfo(null, null));
            Assert.Equal((uint)StoreStatus.Active, info.status);
            Assert.Equal(3u, info.activeHostCount);
            Services.EndTestStore(Services.BeginTestStore(null, null));
            Services.EndClearStore(Services.BeginClearStore(null, null));
            Assert.Empty(AppNames());
        }

        [Fact]
        public void RemoteStoresNeedTheGeoServerLicence()
        {
            // Nothing here sets the licence flag, and the test relies on it being off at the
            // start. Both client stats and adding a remote store throw
            // GeoServerNotLicensedException.
            Assert.Throws<GeoServerNotLicensedException>(() => Services.EndGetClientStats(Services.BeginGetClientStats(null, null)));
            Assert.Throws<GeoServerNotLicensedException>(
                () => Services.EndAddRemoteStore(Services.BeginAddRemoteStore("East", 720, IPAddress.Loopback, 721, null, null)));
        }

        [Fact]
        public void RemoteStoreAddGatewaysCommandsAndRemove()
        {
            CLIMGT_Interop.SetGeoServerLicensed(true);
            // The add returns the new store's info: the given management port, one gateway, and
            // that gateway's address as text.
            MGTI_REM_STORE_INFO info = Services.EndAddRemoteStore(Services.BeginAddRemoteStore("East", 730, IPAddress.Parse("127.0.0.5"), 731, null, null));
            Assert.Equal(730u, info.managementPort);
            Assert.Equal(1u, info.numGateways);
            Assert.Equal("127.0.0.5", info.gateways[0].gatewayName);

            // The same gateway added twice fails with ERR_VAL_DUP_GATEWAY. Removing a gateway that
            // is already gone throws ClientManagementException.
            Services.EndAddRemoteGateway(Services.BeginAddRemoteGateway("East", IPAddress.Parse("127.0.0.6"), 731, null, null));
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(
                () => Services.EndAddRemoteGateway(Services.BeginAddRemoteGateway("East", IPAddress.Parse("127.0.0.6"), 731, null, null)));
            Assert.Equal(BadParameterErrorValues.ERR_VAL_DUP_GATEWAY, e.BadParameter);
            Services.EndRemoveRemoteGateway(Services.BeginRemoveRemoteGateway("East", IPAddress.Parse("127.0.0.5"), 731, null, null));
            Assert.Throws<ClientManagementException>(
                () => Services.EndRemoveRemoteGateway(Services.BeginRemoveRemoteGateway("East", IPAddress.Parse("127.0.0.5"), 731, null, null)));

            // Client command 3 is refused with ERR_REMSTORE_NOT_ACTIVE while the store is
            // inactive. Command 1 is accepted, and afterwards the stats read Active with one
            // active gateway.
            e = Assert.Throws<CliMgtParameterException>(() => Services.EndInvokeClientCommand(Services.BeginInvokeClientCommand("East", 3, null, null)));
            Assert.Equal(BadParameterErrorValues.ERR_REMSTORE_NOT_ACTIVE, e.BadParameter);
            Services.EndInvokeClientCommand(Services.BeginInvokeClientCommand("East", 1, null, null));
            MGTI_REM_STORE_STATS stats = Services.EndGetRemoteStoreStats(Services.BeginGetRemoteStoreStats("East", null, null));
            Assert.Equal((uint)StoreStatus.Active, stats.status);
            Assert.Equal(1u, stats.activeGateways);

            // Client stats and client info both see exactly one remote store, East, with
            // management port 730.
            RemoteStoreStats[] all = Services.EndGetClientStats(Services.BeginGetClientStats(null, null));
            Assert.Equal("East", Assert.Single(all).name);
            ClientAndStoreInfo client = Services.EndGetClientInfo(Services.BeginGetClientInfo(null, null));
            Assert.Equal(1u, client.clientInfo.numRemStores);
            Assert.Equal(730u, Assert.Single(client.remoteStores).mgti_wrapper.managementPort);
            Services.EndRemoveRemoteStore(Services.BeginRemoveRemoteStore("East", null, null));
            // A second removal throws RemoteStoreNotFoundException, and the stats list is then
            // empty.
            Assert.Throws<RemoteStoreNotFoundException>(() => Services.EndRemoveRemoteStore(Services.BeginRemoveRemoteStore("East", null, null)));
            Assert.Empty(Services.EndGetClientStats(Services.BeginGetClientStats(null, null)));
        }

        [Fact]
        public void BackupClearAndRestoreBringTheAppsBack()
        {
            // The GUID file name keeps runs from colliding. All hosts are started first because
            // ClearStore, used later, needs an active store.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bak");
            BackupRestore backRest = new BackupRestore();
            int completed = 0;
            backRest.BackRestComplete += b => Interlocked.Increment(ref completed);
            Command(UInt32.MaxValue, Commands.HOST_START);
            try
            {
                backRest.Backup(path, "nightly", 0);
                // Completion is counted through BackRestComplete. Each poll calls Refresh before
                // it checks the counter.
                Assert.True(WaitFor(() => { backRest.Refresh(); return completed == 1; }));
                Assert.Equal("The backup or restore completed successfully.", backRest.LastRunSummary);
                // A second backup to the existing file is refused. A restore whose id "weekly"
                // differs from the file's "nightly" is refused too.
                ClientManagementException e = Assert.Throws<ClientManagementException>(() => backRest.Backup(path, "nightly", 0));
                Assert.Equal("The backup file already exists.", e.Message);

                Services.EndClearStore(Services.BeginClearStore(null, null));
                Assert.Empty(AppNames());
                e = Assert.Throws<ClientManagementException>(() => backRest.Restore(path, "weekly", true));
                Assert.Equal("The backup id does not match the backup file.", e.Message);
                // The restore with the matching id raises a second completion and brings back all
                // three names in their original order. The finally deletes the file whether or not
                // an assertion failed.
                backRest.Restore(path, "nightly", true);
                Assert.True(WaitFor(() => { backRest.Refresh(); return completed == 2; }));
                Assert.Equal(new[] { "Orders", "Customers", "Sessions" }, AppNames().Cast());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ACancelStopsABackupInProgress()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bak");
            BackupRestore backRest = new BackupRestore();

            // While the first backup is still in progress, another backup throws.
            // CancelBackupOrRestore returns Cancelled, the summary reports failure or
            // cancellation, and no file is left at the path.
            backRest.Backup(path, "nightly", 0);
            Assert.Throws<ClientManagementException>(() => backRest.Backup(path + ".2", "nightly", 0));
            Assert.Equal(BackRestResult.Cancelled, backRest.CancelBackupOrRestore());
            backRest.Refresh();
            Assert.Equal("The backup failed or was cancelled.", backRest.LastRunSummary);
            Assert.False(File.Exists(path));
        }

        /// <summary>Holds the worker of a ManagementServices until released.</summary>
        class BlockingWorkItem : WorkItem
        {
            /// <summary>
            /// Starts unset, so DoWork blocks the worker until the test calls Set.
            /// </summary>
            public ManualResetEvent Release = new ManualResetEvent(false);

            /// <summary>
            /// No callback and no state are needed, because this item produces no result.
            /// </summary>
            public BlockingWorkItem() : base(null, null) { }

            public override void DoWork()
            {
                Release.WaitOne();
            }
        }

        class QueueingServices : ManagementServices
        {
            /// <summary>
            /// Makes the protected QueueWorkItem callable from the test.
            /// </summary>
            public void Queue(WorkItem workItem)
            {
                QueueWorkItem(workItem);
            }
        }

        [Fact]
        public void TwoEquivalentRequestsQueuedTogetherCompleteWithOneCall()
        {
            QueueingServices services = new QueueingServices();
            BlockingWorkItem blocker = new BlockingWorkItem();
            int callbacks = 0;

            // The blocker is queued first and holds the worker, so both host-list requests wait in
            // the queue together.
            services.Queue(blocker);
            IAsyncResult first = services.BeginGetHostList(null, null);
            IAsyncResult second = services.BeginGetHostList(ar => Interlocked.Increment(ref callbacks), null);
            blocker.Release.Set();

            HostDescription[] firstList = services.EndGetHostList(first);
            // Both End calls return the same array instance, showing that one service call
            // answered both requests. The second request's callback runs exactly once.
            Assert.Same(firstList, services.EndGetHostList(second));
            Assert.Equal(3, firstList.Length);
            Assert.True(WaitFor(() => callbacks == 1));
        }

        [Fact]
        public void AnUnavailableLocalServiceIsReportedOnceEachWay()
        {
            int unavailable = 0, available = 0;
            // The ref conditional increments unavailable when the handler receives true and
            // available when it receives false.
            LocalHostAvailabilityChangedHandler handler = u => Interlocked.Increment(ref u ? ref unavailable : ref available);
            StateChangeServices.Instance.LocalHostAvailabilityChanged += handler;
            try
            {
                CLIMGT_Interop.SetLocalServiceUnavailable(true);
                // Two failing requests raise only one unavailable event. The count is asserted
                // without WaitFor, so it is expected to be set by the time the second request has
                // failed.
                ClientManagementException e = Assert.Throws<ClientManagementException>(() => HostList());
                Assert.Equal("Cannot connect to the local SYDAVAN Space service.", e.Message);
                Assert.Throws<ClientManagementException>(() => AppNames());
                Assert.Equal(1, unavailable);

                CLIMGT_Interop.SetLocalServiceUnavailable(false);
                // Two successful calls after recovery raise one available event. The finally
                // unsubscribes so that later tests using the shared Instance do not update these
                // counters.
                HostList();
                HostList();
                Assert.Equal(1, available);
            }
            finally
            {
                StateChangeServices.Instance.LocalHostAvailabilityChanged -= handler;
            }
        }

        [Fact]
        public void LibraryVersionIsTheApiVersion()
        {
            Assert.Equal(new Version(5, 2, 1, 0), Library.Version);
        }
    }

    static class StringCollectionExtensions
    {
        /// <summary>
        /// Copies a StringCollection into a string array, in the collection's order, so it can be
        /// compared with Assert.Equal.
        /// </summary>
        public static string[] Cast(this StringCollection names)
        {
            string[] tmp = new string[names.Count];
            names.CopyTo(tmp, 0);
            return tmp;
        }
    }
}
