/*
 * Works out once whether this machine is a failover cluster node and, when it is, copies cluster
 * placement onto each service item. The ClusterManager getter connects under _clusterLock on first
 * read and keeps its answer, even a failed one, for the form's life.
 * RegisterServicesAsClusterResource and CheckServices read that getter. RefreshClusterInformation
 * lists every cluster resource with its group and owner node, then matches each item against the
 * resources' ServiceName private property.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using TeltaTia.ClusterManager;

namespace TeltaTia
{
    public partial class MainForm
    {
        public static string strGetAccountInClusterMode = "In a failover cluster the AS Data Collection Service must log on as a domain account that is valid on every cluster node. Enter that account in the next window.";

        /// <summary>
        /// Guards the one-time connection, so concurrent first reads from the timer thread and the
        /// UI thread build only one manager.
        /// </summary>
        private readonly object _clusterLock = new object();
        /// <summary>
        /// Set before the connection attempt, so a failure is not retried: every later read returns
        /// the cached null.
        /// </summary>
        private bool _clusterChecked;
        private TeltaTia.ClusterManager.ClusterManager _clusterManager;

        /// <summary>
        /// Default account for services created or changed by InstallService; GetStartName falls
        /// back on these three values only when the item has no account of its own.
        /// </summary>
        public ServiceAccount ServiceAccount { get; set; } = ServiceAccount.LocalSystem;
        public string ServiceUsername { get; set; }
        public string ServicePassword { get; set; }

        /// <summary>
        /// This machine's node name as the cluster spells it; null when it is not a cluster node.
        /// </summary>
        public string ClusterMachineName { get; private set; }

        /// <summary>
        /// Connects on first use; null when root\MSCluster is absent or this machine is not one of
        /// its nodes.
        /// </summary>
        public TeltaTia.ClusterManager.ClusterManager ClusterManager
        {
            get
            {
                lock (_clusterLock)
                {
                    if (!_clusterChecked)
                    {
                        _clusterChecked = true;
                        try
                        {
                            var manager = new TeltaTia.ClusterManager.ClusterManager(".");
                            // The comparison ignores case, and the cluster's own spelling of the
                            // name is kept; Array.Find gives null when no node matches, and the
                            // manager is then not kept.
                            ClusterMachineName = Array.Find(manager.GetNodeNames(), n => string.Equals(n, Environment.MachineName, StringComparison.OrdinalIgnoreCase));
                            if (ClusterMachineName != null)
                                _clusterManager = manager;
                        }
                        catch (Exception ex)
                        {
                            // Any failure, such as the root\MSCluster namespace being absent, is
                            // logged at info level and counted as "not a node".
                            FileTraceListener.WriteLineInfo("Not a failover cluster node: {0}", ex.Message);
                        }
                    }
                    return _clusterManager;
                }
            }
        }

        public bool RegisterServicesAsClusterResource
        {
            // Reading this property triggers the lazy connection on its first use.
            get { return ClusterManager != null; }
        }

        /// <summary>
        /// Fills the cluster fields of every item: the group and owner node of the resource whose
        /// ServiceName is the instance's Analysis Services service, and the resource of the item's
        /// own service.
        /// </summary>
        public void RefreshClusterInformation()
        {
            var manager = ClusterManager;
            if (manager == null)
                return;

            // Flattens the cluster into (group, owner node, resource) tuples, so each item
            // searches one list; the owner is fetched once per group, not once per resource.
            var groups = manager.GetGroups();
            var resources = new List<Tuple<ClusterGroup, string, ClusterResource>>();
            foreach (var group in groups)
            {
                var owner = manager.GetGroupOwnerNode(group);
                foreach (var resource in manager.GetGroupResources(group))
                    resources.Add(Tuple.Create(group, owner, resource));
            }

            var items = new List<ServiceItem>();
            // Copies the items under the list's lock, so the matching below works on a stable
            // snapshot while CheckServices may be changing the list.
            lock (ServiceItems.SyncObject)
            {
                foreach (ServiceItem item in ServiceItems)
                    items.Add(item);
            }

            foreach (var item in items)
            {
                // The default instance (empty name or MSSQLSERVER) maps to MSSQLServerOLAPService;
                // an instance named SALES maps to MSOLAP$SALES.
                var asServiceName = string.IsNullOrEmpty(item.InstanceName) || string.Equals(item.InstanceName, "MSSQLSERVER", StringComparison.OrdinalIgnoreCase)
                    ? "MSSQLServerOLAPService" : "MSOLAP$" + item.InstanceName;
                Tuple<ClusterGroup, string, ClusterResource> asResource = null, serviceResource = null;
                foreach (var entry in resources)
                {
                    var serviceName = entry.Item3.PrivateProperties.GetPropertyValue<string>("ServiceName");
                    // When several resources match, the last one wins. A resource that matches the
                    // Analysis Services name is never taken as the item's own service resource,
                    // because of the else-if.
                    if (string.Equals(serviceName, asServiceName, StringComparison.OrdinalIgnoreCase))
                        asResource = entry;
                    else if (string.Equals(serviceName, item.ServiceName, StringComparison.OrdinalIgnoreCase))
                        serviceResource = entry;
                }

                item.RunningInClusterMode = asResource != null;
                // Unmatched fields become empty strings, not null; a group without an owner node
                // also gives an empty ClusterOwner.
                item.ClusterGroup = asResource == null ? string.Empty : asResource.Item1.Name;
                item.ClusterOwner = asResource == null ? string.Empty : asResource.Item2 ?? string.Empty;
                item.ASClusterResource = asResource == null ? string.Empty : asResource.Item3.Name;
                item.ServiceClusterResource = serviceResource == null ? string.Empty : serviceResource.Item3.Name;
            }

            // Disposed only after every item is filled, because the tuples share these group and
            // resource objects.
            groups.ForEach(g => g.Dispose());
            resources.ForEach(r => r.Item3.Dispose());
        }
    }
}
