/*
 * Drives MainForm's and ServicesUserControl's service jobs against the folder named by an
 * environment variable, where each file under services describes one service as key=value lines
 * such as State=Running. xUnit builds a new instance per test, so the constructor empties that
 * folder and leaves only MSOLAP$INST1, the instance file from which CheckServices builds the
 * single ServiceItem. Tests add a file for that item's service when they need it installed, and
 * check results both on the item and by reading the State line back from the file. WaitFor pumps
 * Windows Forms messages so work the screen hands to a worker and back can finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TeltaTia;
using Xunit;

namespace ASDataCollectionServiceAdmin.Tests
{
    /// <summary>
    /// The service jobs against the service manager/WMI stand-in's machine folder.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        private static readonly string MachineFolder = Environment.GetEnvironmentVariable("TELTATIA_MACHINE_DIR");
        /// <summary>
        /// Each test gets its own MainForm with the test connection string, and Dispose releases
        /// it.
        /// </summary>
        private readonly MainForm _mainForm = new MainForm { ConnectionString = Environment.GetEnvironmentVariable("TELTATIA_TEST_SQL") };

        public ServicesTests()
        {
            if (Directory.Exists(Path.Combine(MachineFolder, "services")))
                Directory.Delete(Path.Combine(MachineFolder, "services"), true);
            AddService("MSOLAP$INST1", "State=Running");
        }

        public void Dispose()
        {
            _mainForm.Dispose();
        }

        private static void AddService(string name, params string[] lines)
        {
            Directory.CreateDirectory(Path.Combine(MachineFolder, "services"));
            File.WriteAllLines(Path.Combine(MachineFolder, "services", name), lines);
        }

        private static string ServiceState(string name)
        {
            // Substring(6) drops the six characters of State=. Single throws if the file has no
            // State line or more than one.
            return File.ReadAllLines(Path.Combine(MachineFolder, "services", name)).Single(x => x.StartsWith("State=")).Substring(6);
        }

        private ServiceItem CheckedItem()
        {
            // A full check runs first so the item exists and reflects the current files; Single
            // fails unless there is exactly one item.
            _mainForm.CheckServices();
            return _mainForm.ServiceItems.Single();
        }

        [Fact]
        public void InstallThenUninstallOneInstance()
        {
            var item = CheckedItem();
            // The full name is the upper-cased local machine name followed by the instance taken
            // from after the $ in the file name.
            Assert.Equal(Environment.MachineName.ToUpper() + @"\INST1", item.ASServerFullName);
            Assert.Equal("Not Installed", item.ServiceStatus);

            // Installing writes the program to the service path and registers the service stopped
            // under LocalSystem on port 8090. It also gives the service a version and a database
            // ServerID.
            _mainForm.InstallService(MainForm.InstallFolder, item.ServiceFolder, item);

            Assert.True(File.Exists(item.ServicePath));
            Assert.Equal("Stopped", item.ServiceStatus);
            Assert.Equal("LocalSystem", item.ServiceLogonAccount);
            Assert.Equal("8090", item.ServicePort);
            Assert.NotEqual(string.Empty, item.ServiceVersion);
            Assert.NotEqual(0, item.ServerID);

            _mainForm.UninstallService(item);

            Assert.False(item.IsInstalled);
            Assert.False(File.Exists(Path.Combine(MachineFolder, "services", item.ServiceName)));
        }

        [Fact]
        public void ReinstallOfARunningServiceStopsAndRestartsIt()
        {
            var item = CheckedItem();
            // The service already exists and is running, so after InstallService its file still
            // reads Running, and StartMode Auto reads back as Automatic.
            AddService(item.ServiceName, "PathName=" + item.ServicePath, "State=Running", "StartMode=Auto");

            _mainForm.InstallService(MainForm.InstallFolder, item.ServiceFolder, item);

            Assert.True(File.Exists(item.ServicePath));
            Assert.Equal("Running", ServiceState(item.ServiceName));
            Assert.Equal(ServiceStatusEnum.Working, item.ServiceState);
            Assert.Equal("Automatic", item.ServiceStartupType);
        }

        [Fact]
        public void ScreenStartsPausesResumesAndStopsTheService()
        {
            var item = CheckedItem();
            AddService(item.ServiceName, "State=Stopped");
            using (var screen = new ServicesUserControl(_mainForm))
            {
                Action<string> call = name => ClusterTests.Call(screen, name, item);

                call("StartService");
                Assert.Equal("Running", ServiceState(item.ServiceName));
                call("PauseService");
                Assert.Equal("Paused", ServiceState(item.ServiceName));
                // A second PauseService on a paused service resumes it, so the same call toggles
                // between Paused and Running.
                call("PauseService");
                Assert.Equal("Running", ServiceState(item.ServiceName));
                call("StopService");
                Assert.Equal("Stopped", ServiceState(item.ServiceName));
            }
        }

        [Fact]
        public void StartAndStopFromThePanelRunTheCheckAtOnce()
        {
            var item = CheckedItem();
            AddService(item.ServiceName, "State=Stopped");
            // Showing the form starts its periodic check. Each wait below is shorter than the
            // check's interval, so each new status must come from a check run right after the
            // start or stop.
            _mainForm.Show();
            try
            {
                using (var screen = new ServicesUserControl(_mainForm))
                {
                    Assert.True(WaitFor(() => item.ServiceStatus == "Stopped"));
                    ClusterTests.Call(screen, "StartService", item);
                    Assert.True(WaitFor(() => item.ServiceStatus == "Running"));
                    ClusterTests.Call(screen, "StopService", item);
                    Assert.True(WaitFor(() => item.ServiceStatus == "Stopped"));
                }
            }
            finally
            {
                // Suspended so the check timer does not keep working into later tests.
                _mainForm.CheckServicesTimerThread.SuspendTimer();
            }
        }

        [Fact]
        public void StartAllRunsOnItsWorkerAndADeclinedRestartAllLeavesNoStartBehind()
        {
            var item = CheckedItem();
            AddService(item.ServiceName, "State=Stopped");
            // A Windows Forms timer on this thread answers each open modal form every 50 ms, first
            // with No, then with Yes. A third modal form would find the queue empty, and Dequeue
            // would throw.
            var answers = new System.Collections.Generic.Queue<DialogResult>(new[] { DialogResult.No, DialogResult.Yes });
            var checkCrossThreadCalls = Control.CheckForIllegalCrossThreadCalls;
            using (var form = new Form())
            using (var answer = new Timer { Interval = 50 })
            {
                var screen = new ServicesUserControl(_mainForm) { Dock = DockStyle.Fill };
                form.Controls.Add(screen);
                form.Show();
                answer.Tick += (sender, e) =>
                {
                    // ToList copies the modal forms first, because setting DialogResult closes a
                    // modal form and changes OpenForms.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        box.DialogResult = answers.Dequeue();
                };
                answer.Start();
                try
                {
                    // Any access to a control from a worker thread now throws. The old value is
                    // restored in finally because the setting is static.
                    Control.CheckForIllegalCrossThreadCalls = true;
                    ClusterTests.Call(screen, "StartAllServices", true);
                    Assert.True(WaitFor(() => ServiceState(item.ServiceName) == "Running"));

                    ClusterTests.Call(screen, "RestartAllServices");
                    // The restart is declined and the stop goes ahead. The final wait then runs
                    // its full time to show no start arrives later from the declined restart.
                    ClusterTests.Call(screen, "StopAllServices", true);
                    Assert.True(WaitFor(() => ServiceState(item.ServiceName) == "Stopped"));
                    Assert.False(WaitFor(() => ServiceState(item.ServiceName) == "Running"));
                }
                finally
                {
                    Control.CheckForIllegalCrossThreadCalls = checkCrossThreadCalls;
                }
            }
        }

        [Fact]
        public void AStartOrStopThatFailsIsLoggedAndLeavesThePanelEnabled()
        {
            // No file is added for the item's service, so starting or stopping it fails.
            var item = CheckedItem();
            var log = new StringWriter();
            var listener = new System.Diagnostics.TextWriterTraceListener(log);
            using (var form = new Form())
            {
                var screen = new ServicesUserControl(_mainForm) { Dock = DockStyle.Fill };
                form.Controls.Add(screen);
                form.Show();
                // The panel is found by name among all nested controls and must be enabled again
                // after each failure.
                var statusButtons = screen.Controls.Find("pnlServiceStatusButtons", true)[0];
                System.Diagnostics.Trace.Listeners.Add(listener);
                try
                {
                    foreach (var name in new[] { "StartService", "StopService" })
                    {
                        ClusterTests.Call(screen, name, item);
                        Assert.True(WaitFor(() => statusButtons.Enabled));
                        // The failure is traced as an error naming the exception type. The log is
                        // cleared so the next round sees only its own message.
                        Assert.Contains("Error: System.InvalidOperationException", log.ToString());
                        log.GetStringBuilder().Clear();
                    }
                }
                finally
                {
                    System.Diagnostics.Trace.Listeners.Remove(listener);
                }
            }
        }

        /// <summary>
        /// True once the condition holds, within a second and a half (the check runs every 5 s).
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            // Between checks, DoEvents runs pending UI callbacks and timers on this thread. The
            // result is one last evaluation, so a change during the final sleep still counts.
            for (var i = 0; i < 30 && !condition(); i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void CheckFillsTheItemAndMarksARemovedServiceNotInstalled()
        {
            var item = CheckedItem();
            // StartMode, StartName and Description fill the startup type, logon account and
            // description, and a running service counts as Working.
            AddService(item.ServiceName, "State=Running", "StartMode=Manual", @"StartName=NT AUTHORITY\LocalService", "Description=Collects data");

            _mainForm.CheckServices();
            Assert.Equal("Running", item.ServiceStatus);
            Assert.Equal("Manual", item.ServiceStartupType);
            Assert.Equal(@"NT AUTHORITY\LocalService", item.ServiceLogonAccount);
            Assert.Equal("Collects data", item.ServiceDescription);
            Assert.Equal(ServiceStatusEnum.Working, item.ServiceState);

            // With the service file gone, the item stays listed but reads Not Installed, and its
            // state returns to UnknownState.
            File.Delete(Path.Combine(MachineFolder, "services", item.ServiceName));
            _mainForm.CheckServices();
            Assert.Equal("Not Installed", item.ServiceStatus);
            Assert.Equal(ServiceStatusEnum.UnknownState, item.ServiceState);

            // Removing the instance file removes the item itself, so the list follows instances,
            // not services.
            File.Delete(Path.Combine(MachineFolder, "services", "MSOLAP$INST1"));
            _mainForm.CheckServices();
            Assert.Empty(_mainForm.ServiceItems);
        }
    }
}
