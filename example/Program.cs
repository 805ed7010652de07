/*
 * Prints the local store and its hosts, calls StartAllHosts, refreshes the store and its host
 * list, prints them again with per-host statistics, then lists any remote stores.
 */
using System;
using Sydavan.ClientMgt;

// Watches and administers the local SYDAVAN Space store, the way a management tool does.
class Program
{
    /// <summary>
    /// Each host goes on one line, and withStatistics appends its object count and memory before
    /// WriteLine ends that line.
    /// </summary>
    static void PrintStore(IStore store, bool withStatistics)
    {
        Console.WriteLine("Store: {0}, {1} active hosts, {2} objects, {3} KB",
            store.Status, store.ActiveHostCount, store.ObjectCount, store.ObjectMemoryKBytes);
        foreach (IHost host in store.Hosts)
        {
            Console.Write("  Host {0}{1}: {2}, server port {3}, version {4}",
                host.Address, host.IsLocal ? " (local)" : "", host.Status, host.ServerPort, host.ServerVersion);
            if (withStatistics)
            {
                Console.Write(", {0} objects, {1} KB", host.ObjectCount, host.ObjectMemoryKBytes);
            }
            Console.WriteLine();
        }
    }

    static void Main()
    {
        SydavanRoot root = new SydavanRoot();
        IStore store = root.LocalStore;

        PrintStore(store, false);
        Console.WriteLine("Starting all hosts...");
        store.StartAllHosts();
        // Both the store and its Hosts collection are refreshed before the second print.
        store.Refresh();
        store.Hosts.Refresh();
        PrintStore(store, true);

        Console.WriteLine("IsGeosLicensed: {0}", root.IsGeosLicensed);
        // A null RemoteStores would make the foreach throw, so it is skipped.
        if (root.RemoteStores != null)
        {
            foreach (IRemoteStore remoteStore in root.RemoteStores)
            {
                Console.WriteLine("  Remote store {0}: {1}, {2} active gateways",
                    remoteStore.Name, remoteStore.Status, remoteStore.ActiveGateways);
            }
        }
    }
}
