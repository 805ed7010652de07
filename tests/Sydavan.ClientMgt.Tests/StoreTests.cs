/*
 * Exercises Store, the object layer over the local store, together with its Hosts collection and
 * the individual host objects. Each test gets a new Store, created after StandInTest has reloaded
 * the configuration. The tests read status and counts, follow hosts being added and removed when
 * the configuration changes, start, stop and restart hosts, and edit host parameters, which is
 * possible only through an updatable copy. They also clear, test, back up and restore through the
 * store, check auto refresh, and check the Unknown status while the local service is unavailable.
 * Several tests call RefreshAll before reading values, and events are awaited with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Sydavan.ClientMgt;
using Xunit;

namespace Sydavan.ClientMgt.Tests
{
    public class StoreTests : StandInTest
    {
        readonly Store store;

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test has its own Store built
        /// after the base constructor's reload.
        /// </summary>
        public StoreTests()
        {
            store = new Store();
        }

        static IPAddress Ip(string address)
        {
            return IPAddress.Parse(address);
        }

        /// <summary>
        /// Refreshes the store and then its host list, because the tests read store counts and
        /// per-host statuses together.
        /// </summary>
        void RefreshAll()
        {
            store.Refresh();
            store.Hosts.Refresh();
        }

        [Fact]
        public void RefreshMatchesTheConf()
        {
            store.Refresh();

            // 5820 KB is about 5.68 MB. The expected 6 means ObjectMemoryMegabytes rounds the
            // value rather than truncating it, which would give 5.
            Assert.Equal(StoreStatus.Inactive, store.Status);
            Assert.Equal(1560u, store.ObjectCount);
            Assert.Equal(5820u, store.ObjectMemoryKBytes);
            Assert.Equal(6u, store.ObjectMemoryMegabytes);
            Assert.Equal(0u, store.ActiveHostCount);
            Assert.Equal(3, store.Hosts.Count);
            Assert.True(store.Hosts[0].IsLocal);
            Assert.False(store.Hosts[1].IsLocal);
            Assert.True(store.Hosts[0].CompareTo(null) > 0);
            Assert.Equal(Ip("127.0.0.2"), store.Hosts[Ip("127.0.0.2")].Address);
            Assert.True(store.Hosts.Contains(Ip("127.0.0.3")));
            Assert.False(store.Hosts.Contains(Ip("127.0.0.9")));
            Assert.All(ToArray(store.Hosts), h => Assert.Equal(HostStatus.Inactive, h.Status));
        }

        [Fact]
        public void HostsNewToTheListAreAddedAndThoseGoneRemoved()
        {
            string conf = Path.GetTempFileName();
            List<IPAddress> added = new List<IPAddress>(), removed = new List<IPAddress>();
            store.Hosts.HostAdded += h => { lock (added) added.Add(h.Address); };
            store.Hosts.HostRemoved += h => { lock (removed) removed.Add(h.Address); };
            try
            {
                File.WriteAllText(conf, "host 127.0.0.1 local\nhost 127.0.0.4\nhost 127.0.0.5\n");
                CLIMGT_Interop.ReloadConf(conf);
                store.Hosts.Refresh();

                Assert.Equal(new[] { Ip("127.0.0.1"), Ip("127.0.0.4"), Ip("127.0.0.5") }, Array.ConvertAll(ToArray(store.Hosts), h => h.Address));
                // HostAdded fires for .4 and .5 and HostRemoved fires for .2 and .3, each in
                // ascending order. The new host reports server port 721. The finally deletes the
                // file, and the next test's constructor reloads the default configuration.
                Assert.True(WaitFor(() => added.Count == 2 && removed.Count == 2));
                Assert.Equal(new[] { Ip("127.0.0.4"), Ip("127.0.0.5") }, added);
                Assert.Equal(new[] { Ip("127.0.0.2"), Ip("127.0.0.3") }, removed);
                Assert.Equal(721u, store.Hosts[Ip("127.0.0.4")].ServerPort);
            }
            finally
            {
                File.Delete(conf);
            }
        }

        static IHost[] ToArray(IHostCollection hosts)
        {
            IHost[] tmp = new IHost[hosts.Count];
            hosts.CopyTo(tmp, 0);
            return tmp;
        }

        [Fact]
        public void AllHostsStartStopAndRestart()
        {
            int statusChanges = 0;
            store.StoreStatusChanged += s => Interlocked.Increment(ref statusChanges);
            // The store is refreshed before the hosts start. The test then expects two
            // StoreStatusChanged events by the time all three hosts are active.
            store.Refresh();

            store.StartAllHosts();
            RefreshAll();
            Assert.Equal(StoreStatus.Active, store.Status);
            Assert.Equal(3u, store.ActiveHostCount);
            Assert.All(ToArray(store.Hosts), h => Assert.Equal(HostStatus.Active, h.Status));
            // The third host reports 520 objects while active and 0 after the stop.
            Assert.Equal(520u, store.Hosts[2].ObjectCount);
            Assert.True(WaitFor(() => statusChanges == 2));

            store.StopAllHosts();
            RefreshAll();
            Assert.Equal(StoreStatus.Inactive, store.Status);
            Assert.All(ToArray(store.Hosts), h => Assert.Equal(HostStatus.Inactive, h.Status));
            Assert.Equal(0u, store.Hosts[2].ObjectCount);

            // Only the second host is running when RestartAllHosts is called. All three are active
            // afterwards, so a restart also starts hosts that were inactive.
            store.Hosts[1].Start();
            store.RestartAllHosts();
            RefreshAll();
            Assert.Equal(3u, store.ActiveHostCount);
        }

        [Fact]
        public void OneHostStartsStopsAndRestarts()
        {
            IHost host = store.Hosts[1];
            List<HostStatus> seen = new List<HostStatus>();
            host.HostStatusChanged += h => { lock (seen) seen.Add(h.Status); };

            // Starting one host makes the store Active with an active host count of 1, while the
            // third host stays Inactive. HostStatusChanged fires once.
            host.Start();
            RefreshAll();
            Assert.Equal(HostStatus.Active, host.Status);
            Assert.Equal(StoreStatus.Active, store.Status);
            Assert.Equal(1u, store.ActiveHostCount);
            Assert.Equal(HostStatus.Inactive, store.Hosts[2].Status);
            Assert.True(WaitFor(() => seen.Count == 1));

            // Starting a host that is already active fails with ERR_JOIN_NOT_INACTIVE.
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(() => host.Start());
            Assert.Equal(BadParameterErrorValues.ERR_JOIN_NOT_INACTIVE, e.BadParameter);
            Assert.Contains("The host cannot start: it is not inactive.", e.Message);

            // Stop sets the host to Leaving at once, before any refresh. It reads Inactive only
            // after RefreshAll. RestartService on that inactive host then makes it Active after
            // Hosts.Refresh.
            host.Stop();
            Assert.Equal(HostStatus.Leaving, host.Status);
            RefreshAll();
            Assert.Equal(HostStatus.Inactive, host.Status);
            Assert.Equal(StoreStatus.Inactive, store.Status);
            host.RestartService();
            store.Hosts.Refresh();
            Assert.Equal(HostStatus.Active, host.Status);
        }

        [Fact]
        public void HostInfoComesFromTheHost()
        {
            IHost host = store.Hosts[Ip("127.0.0.2")];

            Assert.Equal(721u, host.ServerPort);
            Assert.Equal(720u, host.ManagementPort);
            Assert.Equal(722u, host.InterconnectPort);
            Assert.Equal(new[] { Ip("127.0.0.2") }, host.Interfaces);
            Assert.Equal(Ip("127.0.0.2"), host.NetInterface);
            Assert.Equal(Ip("255.0.0.0"), host.SubnetMask);
            Assert.Equal(Ip("127.0.0.0"), host.SubnetDefault);
            Assert.True(host.IsSameSubnet(Ip("127.9.9.9")));
            Assert.False(host.IsSameSubnet(Ip("128.0.0.2")));
            Assert.True(host.AutoJoin);
            Assert.Equal(new Version(5, 2, 1, 0), host.ServerVersion);
            Assert.Equal(new Version(0, 0, 0, 0), host.LicensedVersion);
            Assert.Equal(0u, host.MaxLicensedHost);
            Assert.False(host.GeoServerLicensed);
            Assert.Throws<NullDateException>(() => host.LicenseExpirationDate);
            Assert.Throws<NullDateException>(() => host.MaintenanceExpirationDate);
        }

        [Fact]
        public void AnUpdatableCopyChangesTheHost()
        {
            IHost host = store.Hosts[1];
            int parameterChanges = 0;
            host.HostParametersChanged += h => Interlocked.Increment(ref parameterChanges);

            // Live host objects are read-only: setting a property or calling Update throws
            // NotSupportedException. Changes go through GetUpdatableCopy and are written back by
            // calling Update on the copy.
            Assert.Throws<NotSupportedException>(() => host.ServerPort = 731);
            Assert.Throws<NotSupportedException>(() => host.Update());

            IHost copy = host.GetUpdatableCopy();
            copy.ServerPort = 731;
            copy.Update();
            // After Update, both the original host object and a fresh lookup read 731, the third
            // host keeps 721, and HostParametersChanged fires once.
            Assert.Equal(731u, host.ServerPort);
            Assert.Equal(731u, store.Hosts[1].ServerPort);
            Assert.Equal(721u, store.Hosts[2].ServerPort);
            Assert.True(WaitFor(() => parameterChanges == 1));

            // A server port equal to the management port is refused with ERR_VAL_SAME_PORTS. A
            // fresh copy with a bad licence key is refused with ERR_VAL_BAD_LIC_KEY. Both failed
            // updates leave the host at 731.
            copy.ServerPort = copy.ManagementPort;
            CliMgtParameterException e = Assert.Throws<CliMgtParameterException>(() => copy.Update());
            Assert.Equal(BadParameterErrorValues.ERR_VAL_SAME_PORTS, e.BadParameter);
            copy = host.GetUpdatableCopy();
            copy.LicenseKey = "SYD-0000-0000";
            e = Assert.Throws<CliMgtParameterException>(() => copy.Update());
            Assert.Equal(BadParameterErrorValues.ERR_VAL_BAD_LIC_KEY, e.BadParameter);
            Assert.Equal(731u, host.ServerPort);
        }

        [Fact]
        public void AppNamesClearTestAndBackRestThroughTheStore()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bak");
            ManualResetEvent called = new ManualResetEvent(false);
            object state = null;

            // Before any host starts there are three app names, and clearing or testing the store
            // throws.
            Assert.Equal(3, store.GetAppNames().Count);
            Assert.Throws<CliMgtParameterException>(() => store.ClearAllObjects());
            Assert.Throws<CliMgtParameterException>(() => store.TestStore());

            store.StartAllHosts();
            store.TestStore();
            // Backs up only the Orders application, chosen by name. The wait ends once
            // LastRunSummary is set, which the poll checks after each Refresh.
            store.BackRest.Backup(path, "b1", BackRestAppIdType.UseAppName, "Orders", 0);
            Assert.True(WaitFor(() => { store.BackRest.Refresh(); return store.BackRest.LastRunSummary != null; }));
            // After the clear and a refresh there are no apps and 0 objects. The restore then
            // brings back only Orders.
            store.ClearAllObjects();
            store.Refresh();
            Assert.Empty(store.GetAppNames());
            Assert.Equal(0u, store.ObjectCount);
            store.BackRest.Restore(path, "b1", false);
            Assert.True(WaitFor(() => store.GetAppNames().Count == 1));
            Assert.Equal("Orders", store.GetAppNames()[0]);
            File.Delete(path);

            // QueueAsyncCallback calls the callback with an IAsyncResult whose AsyncState is the
            // object passed in. The wait gives up after five seconds.
            store.QueueAsyncCallback(ar => { state = ar.AsyncState; called.Set(); }, "after");
            Assert.True(called.WaitOne(5000));
            Assert.Equal("after", state);
        }

        [Fact]
        public void AutoRefreshFollowsChangesMadeByAnotherCaller()
        {
            // The host object is captured before the change. The test expects auto refresh to
            // update that same object in place, not replace it.
            IHost host = store.Hosts[2];
            int storeChanges = 0;
            store.Refresh();
            store.StoreStatusChanged += s => Interlocked.Increment(ref storeChanges);
            store.AutoRefresh = true;
            // Auto refresh follows the changes made after its wait, queued on a worker, has reached the service
            Thread.Sleep(1000);
            try
            {
                // A separate Store starts the third host. This store sees the change without an
                // explicit Refresh and raises StoreStatusChanged once.
                new Store().Hosts[2].Start();
                Assert.True(WaitFor(() => host.Status == HostStatus.Active && store.Status == StoreStatus.Active));
                Assert.True(WaitFor(() => storeChanges == 1));
            }
            finally
            {
                store.AutoRefresh = false;
            }
            // With auto refresh off, a change made through another Store is not seen: after half a
            // second the second host still reads Inactive and the active count is still 1.
            new Store().Hosts[1].Start();
            Thread.Sleep(500);
            Assert.Equal(HostStatus.Inactive, store.Hosts[1].Status);
            Assert.Equal(1u, store.ActiveHostCount);
        }

        [Fact]
        public void AnUnavailableLocalServiceMakesTheStatusUnknown()
        {
            List<bool> availability = new List<bool>();
            // The event passes true when the service becomes unavailable and false when it
            // returns.
            store.LocalHostAvailabilityChanged += u => { lock (availability) availability.Add(u); };
            store.StartAllHosts();
            store.Refresh();
            try
            {
                CLIMGT_Interop.SetLocalServiceUnavailable(true);
                Assert.Throws<ClientManagementException>(() => store.Refresh());
                Assert.Equal(StoreStatus.Unknown, store.Status);
                Assert.True(WaitFor(() => availability.Count == 1));
            }
            finally
            {
                CLIMGT_Interop.SetLocalServiceUnavailable(false);
            }
            // After the flag is cleared, a successful call such as GetAppNames is followed by the
            // status returning to Active and a second event. The sequence recorded is true, then
            // false.
            store.GetAppNames();
            Assert.True(WaitFor(() => store.Status == StoreStatus.Active));
            Assert.True(WaitFor(() => availability.Count == 2));
            Assert.Equal(new[] { true, false }, availability);
        }
    }
}
