using System;
using System.Collections;
using System.Threading;

namespace Sydavan.ClientMgt
{
    public partial class HostCollection
    {
        /// <summary>
        /// Brings the host database in line with the given host list: adds the hosts that are new to it,
        /// removes those gone from it, hands each existing host its status, and refreshes every host.
        /// </summary>
        /// <param name="hostList">The hosts known to the underlying management service.</param>
        internal void Refresh(HostDescription[] hostList)
        {
            ArrayList newHosts = new ArrayList();
            ArrayList goneHosts = null;
            Host host = null;

            Monitor.Enter (this);
            try
            {
                // Starts from every current host; each one matched below is taken out, leaving
                // only those absent from hostList.
                goneHosts = new ArrayList(_hostList);
                foreach (HostDescription description in hostList)
                {
                    // Looked up by host_id; null means the collection does not hold this host yet.
                    host = (Host) this[description.mgti_wrapper.host_id];
                    if (host == null)
                    {
                        // New hosts are only built under the lock. They join the collection after
                        // their own Refresh, outside it.
                        newHosts.Add(new Host(description.mgti_wrapper.host_id,
                            description.mgti_wrapper.isLocal != 0, (HostStatus) description.mgti_wrapper.status));
                    }
                    else
                    {
                        goneHosts.Remove(host);
                        host.SetStatus((HostStatus) description.mgti_wrapper.status);
                    }
                }
            }
            finally
            {
                Monitor.Exit (this);
            }

            // Removal and the network queries below run after the lock is released, so the lock is
            // never held across a query.
            foreach (Host gone in goneHosts)
            {
                Remove(gone);
            }
            // Existing hosts are refreshed before new ones are added, so no new host is queried
            // twice.
            foreach (Host existing in this)
            {
                existing.Refresh();
            }
            foreach (Host added in newHosts)
            {
                // Refreshed before Add, so a host joins the collection already populated. If
                // Refresh throws, this host and any later new ones are not added.
                added.Refresh();
                Add(added);
            }
        }
    }
}
