/*
 * Tests for the cluster handling of the service admin screens, run against a folder of plain files
 * that stands in for the machine's services and cluster. The constructor rebuilds that folder
 * before each test, and Dispose removes it afterwards. The tests then drive MainForm,
 * ServicesUserControl and ClusterManager and read back the resulting files, resource states and
 * service states. Private screen methods are reached by reflection through Call, and a modal
 * confirmation is answered by a forms timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using TeltaTia;
using TeltaTia.ClusterManager;
using Xunit;

namespace ASDataCollectionServiceAdmin.Tests
{
    /// <summary>
    /// A two-node cluster in the machine folder: instance A's group is on this node, B's on NODE2.
    /// </summary>
    public class ClusterTests : IDisposable
    {
        private readonly string _machine;
        private readonly string _node = Environment.MachineName;

        public ClusterTests()
        {
            _machine = Environment.GetEnvironmentVariable("TELTATIA_MACHINE_DIR");
            // When the variable is unset, a temp folder is chosen and the variable is set for the
            // process, so later test instances find it set and reuse the same folder.
            if (string.IsNullOrEmpty(_machine))
            {
                _machine = Path.Combine(Path.GetTempPath(), "teltatia-cluster-tests");
                Environment.SetEnvironmentVariable("TELTATIA_MACHINE_DIR", _machine);
            }
            // Each service file holds key=value lines. Only MSOLAP$A starts as Running, and both
            // data collection services exist but are stopped.
            Write(@"services/MSOLAP$A", "State=Running");
            Write(@"services/MSOLAP$B", "State=Stopped");
            Write(@"services/ASDataCollectionService$A", "State=Stopped");
            Write(@"services/ASDataCollectionService$B", "State=Stopped");
            Write("cluster/nodes/" + _node);
            Write("cluster/nodes/NODE2");
            Write("cluster/groups/AS Group A", "OwnerNode=" + _node);
            Write("cluster/groups/AS Group B", "OwnerNode=NODE2");
            // Each instance resource points at its group through OwnerGroup and at its instance
            // service through PrivateProperties.ServiceName. The owner node of that group decides
            // which node hosts the instance.
            Write("cluster/resources/Analysis Services (A)", "OwnerGroup=AS Group A", "Type=Generic Service", "State=2", "PrivateProperties.ServiceName=MSOLAP$A");
            Write("cluster/resources/Analysis Services (B)", "OwnerGroup=AS Group B", "Type=Generic Service", "State=2", "PrivateProperties.ServiceName=MSOLAP$B");
        }

        public void Dispose()
        {
            // Deletes the whole cluster tree but only the four named service files, so the next
            // constructor writes them afresh.
            Directory.Delete(Path.Combine(_machine, "cluster"), true);
            foreach (var service in new[] { "MSOLAP$A", "MSOLAP$B", "ASDataCollectionService$A", "ASDataCollectionService$B" })
                File.Delete(Path.Combine(_machine, "services", service));
        }

        [Fact]
        public void InstallCreatesTheServiceResourceWithItsServiceNameDependingOnTheInstanceResource()
        {
            using (var mainForm = NewMainForm())
            using (var screen = new ServicesUserControl(mainForm))
            {
                // Index 0 is instance A because NewMainForm adds A first.
                var item = mainForm.ServiceItems[0];
                Assert.Equal("Analysis Services (A)", item.ASClusterResource);
                // Only the instance resource exists so far, so the item has no service resource
                // name yet.
                Assert.Equal(string.Empty, item.ServiceClusterResource);

                Assert.True((bool)Call(screen, "CreateASDataCollectionClusterResource", mainForm.ClusterManager, item));
                // Re-reads the cluster so the item's resource names reflect the resource just
                // created.
                mainForm.RefreshClusterInformation();

                Assert.Equal("AS Data Collection Service (A)", item.ServiceClusterResource);
                var resource = mainForm.ClusterManager.GetResource(item.ServiceClusterResource);
                Assert.Equal("Generic Service", resource.Type);
                Assert.Equal(RestartAct.RestartNoNotify, resource.RestartAction);
                Assert.Equal(@"ASDataCollectionService$A", resource.PrivateProperties.GetPropertyValue<string>("ServiceName"));
                // ASSOCIATORS OF with the ResourceToDependentResource association lists the
                // resources the new resource depends on; exactly the instance resource is
                // expected.
                var query = "ASSOCIATORS OF {MSCluster_Resource.Name=\"AS Data Collection Service (A)\"} WHERE AssocClass = MSCluster_ResourceToDependentResource";
                using (var searcher = new ManagementObjectSearcher(@"root\MSCluster", query))
                {
                    Assert.Equal(new[] { "Analysis Services (A)" }, searcher.Get().Cast<ManagementBaseObject>().Select(o => (string)o["Name"]));
                }
            }
        }

        [Fact]
        public void StartAndStopBringTheResourceOnlineAndOfflineAndSkipTheOtherNodesResource()
        {
            using (var mainForm = NewMainForm())
            using (var screen = new ServicesUserControl(mainForm))
            {
                // Resources are created for both items, including B, whose group is owned by
                // NODE2.
                foreach (var item in mainForm.ServiceItems)
                    Call(screen, "CreateASDataCollectionClusterResource", mainForm.ClusterManager, item);
                mainForm.RefreshClusterInformation();
                var local = mainForm.ServiceItems[0];
                var remote = mainForm.ServiceItems[1];

                Call(screen, "StartService", local);
                // B is hosted on NODE2, so starting it must leave its resource Offline, as
                // asserted below.
                Call(screen, "StartService", remote);
                Assert.Equal(StateResources.Online, mainForm.ClusterManager.GetResource(local.ServiceClusterResource).State);
                // A new controller is used because Status is cached until Refresh, and a fresh
                // instance reads the service file now.
                Assert.Equal(ServiceControllerStatus.Running, new ServiceController(local.ServiceName).Status);
                Assert.Equal(StateResources.Offline, mainForm.ClusterManager.GetResource(remote.ServiceClusterResource).State);

                Call(screen, "StopService", local);
                Assert.Equal(StateResources.Offline, mainForm.ClusterManager.GetResource(local.ServiceClusterResource).State);
                Assert.Equal(ServiceControllerStatus.Stopped, new ServiceController(local.ServiceName).Status);
            }
        }

        [Fact]
        public void ReinstallAppliesTheAccountItAskedForButKeepsAnAccountReadFromTheService()
        {
            using (var mainForm = NewMainForm())
            {
                var item = mainForm.ServiceItems[0];
                // ServiceAccount.User.ToString() gives "User", the account type requested before
                // the first install.
                item.ServiceLogonAccount = ServiceAccount.User.ToString();
                item.ServiceLogonUsername = @".\bob";
                item.ServiceLogonPassword = "secret";

                mainForm.InstallService(MainForm.InstallFolder, item.ServiceFolder, item);
                // After installing, the item holds the user name instead of the account type it
                // asked for.
                Assert.Equal(@".\bob", item.ServiceLogonAccount);

                mainForm.InstallService(MainForm.InstallFolder, item.ServiceFolder, item);
                // The second install reuses that name as the account and writes it to the service
                // file as its StartName line.
                Assert.Contains(@"StartName=.\bob", File.ReadAllLines(Path.Combine(_machine, "services", item.ServiceName)));
            }
        }

        [Fact]
        public void UninstallAnsweredYesDeletesAResourceThatWasOnline()
        {
            using (var mainForm = NewMainForm())
            using (var screen = new ServicesUserControl(mainForm))
            using (var answer = new Timer { Interval = 50 })
            {
                var item = mainForm.ServiceItems[0];
                Call(screen, "CreateASDataCollectionClusterResource", mainForm.ClusterManager, item);
                mainForm.RefreshClusterInformation();
                mainForm.ClusterManager.BringResourceOnline(item.ServiceClusterResource);
                Assert.Equal(StateResources.Online, mainForm.ClusterManager.GetResource(item.ServiceClusterResource).State);

                answer.Tick += (sender, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        box.DialogResult = DialogResult.Yes;
                };
                answer.Start();
                Call(screen, "UninstallService", item);

                // Polls up to 100 times at 50 ms, about five seconds, in case the deletion
                // finishes after UninstallService returns.
                for (var i = 0; i < 100 && mainForm.ClusterManager.GetResource("AS Data Collection Service (A)") != null; i++)
                    System.Threading.Thread.Sleep(50);
                Assert.Null(mainForm.ClusterManager.GetResource("AS Data Collection Service (A)"));
            }
        }

        [Fact]
        public void GroupSurvivesSaveAndReloadButAntiAffinityIsWrittenOnlyUpTo2008R2()
        {
            // A manager for the local machine, built directly without a MainForm.
            var manager = new ClusterManager(".");
            var group = manager.GetGroups().Single(g => g.Name == "AS Group A");
            Assert.Equal(StateGroupResources.Online, group.State);
            group.Description = "Instance A";
            group.FailoverThreshold = 5;
            group.PersistentState = true;
            group.AntiAffinityClassNames = new[] { "AS" };
            group.State = StateGroupResources.Offline;
            // Saving for 2008 R2 writes every property changed above, including the anti-affinity
            // class names.
            group.SaveToManagementObject(WindowsOperationSystem.Windows2008R2);

            var reloaded = manager.GetGroups().Single(g => g.Name == "AS Group A");
            Assert.Equal("Instance A", reloaded.Description);
            // FailoverThreshold is compared as an unsigned value, hence 5u.
            Assert.Equal(5u, reloaded.FailoverThreshold);
            Assert.True(reloaded.PersistentState);
            Assert.Equal(new[] { "AS" }, reloaded.AntiAffinityClassNames);
            Assert.Equal(StateGroupResources.Offline, reloaded.State);

            reloaded.AntiAffinityClassNames = new[] { "Other" };
            // Saving for 2016 leaves the anti-affinity names unwritten, so a reload still gives
            // "AS".
            reloaded.SaveToManagementObject(WindowsOperationSystem.Windows2016);
            Assert.Equal(new[] { "AS" }, manager.GetGroups().Single(g => g.Name == "AS Group A").AntiAffinityClassNames);
        }

        [Fact]
        public void InstanceOnTheOtherNodeShowsTheHostMessageAndDisablesItsButtons()
        {
            using (var mainForm = NewMainForm())
            using (var form = new Form())
            {
                // The screen is placed in a shown form because a control reports Visible as false
                // while its parent is not shown.
                var screen = new ServicesUserControl(mainForm) { Dock = DockStyle.Fill };
                form.Controls.Add(screen);
                form.Show();
                // Find searches all nested children; indexing with [0] throws if the named control
                // is absent.
                var grid = (DataGridView)screen.Controls.Find("grdServices", true)[0];
                var hostInfo = screen.Controls.Find("lblClusterHostInfo", true)[0];
                var statusButtons = screen.Controls.Find("pnlServiceStatusButtons", true)[0];

                grid.CurrentCell = grid.Rows[0].Cells[0];
                // Processes pending messages so that any updates queued by the selection change
                // are applied before the asserts.
                Application.DoEvents();
                Assert.False(hostInfo.Visible);
                Assert.True(statusButtons.Enabled);

                grid.CurrentCell = grid.Rows[1].Cells[0];
                Application.DoEvents();
                Assert.True(hostInfo.Visible);
                Assert.False(statusButtons.Enabled);
                // Row 1 is instance B, whose group OwnerNode is NODE2.
                Assert.StartsWith("This service is currently hosted on the NODE2 node", hostInfo.Text);
            }
        }

        [Fact]
        public void NoClusterManagerWhenThisMachineIsNotANode()
        {
            // Without its node file this machine is not listed as a cluster node, so MainForm
            // creates no cluster manager.
            File.Delete(Path.Combine(_machine, "cluster", "nodes", _node));
            using (var mainForm = new MainForm())
            {
                Assert.Null(mainForm.ClusterManager);
                Assert.False(mainForm.RegisterServicesAsClusterResource);
            }
        }

        private MainForm NewMainForm()
        {
            var mainForm = new MainForm();
            // The server name is node\instance; these two items become rows 0 and 1 and indexes 0
            // and 1 in the tests.
            mainForm.ServiceItems.Add(new ServiceItem { ASServerFullName = _node + @"\A", ServiceStatus = "Stopped" });
            mainForm.ServiceItems.Add(new ServiceItem { ASServerFullName = _node + @"\B", ServiceStatus = "Stopped" });
            // Fills each item's cluster names, for example ASClusterResource "Analysis Services
            // (A)" for the first item.
            mainForm.RefreshClusterInformation();
            return mainForm;
        }

        private void Write(string file, params string[] lines)
        {
            var path = Path.Combine(_machine, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // With no lines, WriteAllLines still creates an empty file, which is enough for the
            // node entries.
            File.WriteAllLines(path, lines);
        }

        internal static object Call(object target, string method, params object[] args)
        {
            // Looks up a private instance method by name only. A missing method gives null and a
            // NullReferenceException, and an exception thrown inside the method comes out wrapped
            // in TargetInvocationException. Void methods return null.
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }
}
