/*
 * Keeps ServiceItems in step with the local Analysis Services instances and installs, reinstalls
 * or removes the data-collection service for each one. StartCheckServicesTimer has a worker thread
 * run CheckServices every CheckServicesInterval. CheckServices syncs the list under
 * ServiceItems.SyncObject, then refreshes each item from WMI, its files and tblServers, then adds
 * cluster data. InstallService stops the service, applies the account, copies files, then creates
 * or restarts the service and records the server. UninstallService stops and deletes the service.
 * Both refresh the item afterwards. Progress calls from any thread are funnelled through
 * OnProgressForm onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Xml;
using TeltaTia.Forms;

namespace TeltaTia
{
    /// <summary>
    /// The data-collection services of the local Analysis Services instances: listing, checking,
    /// installing and uninstalling them, and the progress window those operations show.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Milliseconds, passed as the timer period for the CheckServices worker.
        /// </summary>
        private const int CheckServicesInterval = 5000;
        /// <summary>
        /// Bound for every WaitForStatus call; when it passes, WaitForStatus throws, and
        /// InstallService or UninstallService hands that exception to ExceptionHandler.
        /// </summary>
        private static readonly TimeSpan ServiceTimeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Created lazily on the UI thread and recreated after it is closed and disposed.
        /// </summary>
        private ProgressForm _progressForm;

        /// <summary>
        /// Shared by the timer thread and the UI; membership changes are made under its SyncObject.
        /// </summary>
        public ServiceItemsList ServiceItems { get; } = new ServiceItemsList();

        public WorkerThread CheckServicesTimerThread { get; private set; }

        private void StartCheckServicesTimer()
        {
            CheckServicesTimerThread = new WorkerThread("Check AS Data Collection services");
            CheckServicesTimerThread.StartTimer(state => CheckServices(), null, CheckServicesInterval);
        }

        #region Check
        /// <summary>
        /// Lists one item per local Analysis Services instance (the MSSQLServerOLAPService and
        /// MSOLAP$NAME services) and refreshes every item, with its cluster information on a
        /// cluster node.
        /// </summary>
        public void CheckServices()
        {
            // Full names are built from the upper-cased machine name: on host "srv1", MSOLAP$SALES
            // becomes "SRV1\SALES" (Substring(7) drops "MSOLAP$"), and MSSQLServerOLAPService
            // becomes "SRV1".
            var machineName = Environment.MachineName.ToUpper();
            var found = new List<ServiceItem>();
            foreach (var service in ServiceController.GetServices())
            {
                if (string.Equals(service.ServiceName, "MSSQLServerOLAPService", StringComparison.OrdinalIgnoreCase))
                    found.Add(new ServiceItem { ASServerFullName = machineName });
                else if (service.ServiceName.StartsWith("MSOLAP$", StringComparison.OrdinalIgnoreCase))
                    found.Add(new ServiceItem { ASServerFullName = machineName + "\\" + service.ServiceName.Substring(7) });
                service.Dispose();
            }
            // Sorted first, so new instances are appended in ComparisonByFullName order.
            found.Sort(ServiceItemsList.ComparisonByFullName);

            lock (ServiceItems.SyncObject)
            {
                // ToList takes a copy before removal, because removing from the list while
                // enumerating it would throw; the name comparison is ordinal and case-sensitive.
                foreach (var item in ServiceItems.Where(x => !found.Exists(y => y.ASServerFullName == x.ASServerFullName)).ToList())
                {
                    ServiceItems.Remove(item);
                }
                // Only names not already listed are added, so existing items keep the licence and
                // cluster fields gathered earlier.
                ServiceItems.AddRange(found.Where(x => !ServiceItems.ContainsFullName(x.ASServerFullName)));
            }

            // Iterates a copy, because each refresh does slow WMI and SQL work.
            foreach (var item in ServiceItems.ToList())
            {
                RefreshServiceItem(item);
            }

            // The first read here connects to the cluster; off a cluster, the getter returns its
            // cached null.
            if (ClusterManager != null)
            {
                RefreshClusterInformation();
            }
        }

        /// <summary>
        /// Fills the item from its Windows service (absent: "Not Installed"), the service's files
        /// and tblServers.
        /// </summary>
        private void RefreshServiceItem(ServiceItem item)
        {
            ManagementBaseObject service;
            try
            {
                // Queries Win32_Service on the item's machine; FirstOrDefault gives null when no
                // service has that name.
                using (var searcher = new ManagementObjectSearcher(string.Format(@"\\{0}\root\cimv2", item.MachineName),
                    string.Format("SELECT * FROM Win32_Service WHERE Name = '{0}'", item.ServiceName)))
                {
                    service = searcher.Get().Cast<ManagementBaseObject>().FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                FileTraceListener.WriteLineException(string.Format("Checking '{0}': {1}", item.ServiceName, ex.Message));
                // On a WMI failure the item is only marked NoConnection, and all other fields keep
                // their values from the last successful refresh.
                item.ServiceState = ServiceStatusEnum.NoConnection;
                return;
            }

            // The status is null when the service is absent; the other text fields become empty.
            item.ServiceStatus = service == null ? null : (string)service["State"];
            item.ServiceStartupType = service == null ? string.Empty : (string)service["StartMode"];
            item.ServiceLogonAccount = service == null ? string.Empty : (string)service["StartName"] ?? string.Empty;
            item.ServiceDescription = service == null ? string.Empty : (string)service["Description"] ?? string.Empty;
            // Surrounding quotes are trimmed, so "C:\Svc\ASDataCollectionService.exe" in quotes
            // becomes a plain path. When the service is absent, the item's expected ServicePath is
            // used, so the version and port still come from the files on disk.
            var servicePath = service == null ? item.ServicePath : ((string)service["PathName"] ?? string.Empty).Trim('"');
            item.ServiceVersion = File.Exists(servicePath) ? FileVersionInfo.GetVersionInfo(servicePath).FileVersion : string.Empty;
            // The config file is the program path plus ".config", for example
            // ASDataCollectionService.exe.config.
            item.ServicePort = ReadServicePort(servicePath + ".config");
            item.ServiceState = item.IsRunning ? ServiceStatusEnum.Working : ServiceStatusEnum.UnknownState;
            item.ServerOSSerialNumber = ServerOSSerialNumber;

            try
            {
                // ReadServerID gives 0 when tblServers has no row. A database error is logged and
                // keeps the previous ServerID.
                item.ServerID = ReadServerID(item.ASServerFullName);
            }
            catch (Exception ex)
            {
                FileTraceListener.WriteLineException("Reading the ServerID: " + ex.Message);
            }
        }

        /// <summary>
        /// The Port setting of the service's config file, empty when there is none.
        /// </summary>
        private static string ReadServicePort(string configPath)
        {
            // No config file gives an empty port, not an exception.
            if (!File.Exists(configPath))
                return string.Empty;

            var doc = new XmlDocument();
            doc.Load(configPath);
            // Selects the value attribute of the appSettings add element whose key is Port.
            var port = doc.SelectSingleNode("/configuration/appSettings/add[@key='Port']/@value");
            return port == null ? string.Empty : port.Value;
        }

        private int ReadServerID(string serverName)
        {
            using (var cnn = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand("select ServerID from tblServers where ServerName=@ServerName", cnn))
            {
                cnn.Open();
                cmd.Parameters.AddWithValue("@ServerName", serverName);
                var serverID = cmd.ExecuteScalar();
                // No row gives 0, which RecordServer reads as "not recorded yet".
                return serverID == null ? 0 : Convert.ToInt32(serverID);
            }
        }
        #endregion

        #region Install and uninstall
        private static bool ServiceExists(ServiceItem item)
        {
            // Service names are compared ignoring case.
            return ServiceController.GetServices(item.MachineName).Any(x => string.Equals(x.ServiceName, item.ServiceName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Stops the item's service unless it is stopped; true when it had to be stopped.
        /// </summary>
        private static bool StopIfRunning(ServiceItem item)
        {
            using (var service = new ServiceController(item.ServiceName, item.MachineName))
            {
                // Only an already stopped service returns false; Paused or StopPending states
                // still get a Stop call and a wait.
                if (service.Status == ServiceControllerStatus.Stopped)
                    return false;
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, ServiceTimeout);
                return true;
            }
        }

        /// <summary>
        /// Copies the service program's files from the install folder into the service folder and
        /// creates the Windows service when it does not exist yet, else applies the item's account
        /// to it; a running service is stopped around the copy and started again. The instance
        /// gets a tblServers row if it has none.
        /// </summary>
        public void InstallService(string installFolder, string serviceFolder, ServiceItem item)
        {
            var msg = string.Format("Installing '{0}' service...", item.ServiceName);
            ProgressForm_SetTextInRow2(msg);
            FileTraceListener.WriteLineInfo(msg);
            try
            {
                var exists = ServiceExists(item);
                // The && skips StopIfRunning when the service does not exist; a stopped service
                // gives false, so it is not started afterwards.
                var wasRunning = exists && StopIfRunning(item);
                // The account is applied only to an existing service; a new one receives it when
                // CreateService runs.
                if (exists)
                    ChangeServiceAccount(item);

                Directory.CreateDirectory(serviceFolder);
                // Copies every ASDataCollectionService.* file, such as the .exe and .exe.config,
                // overwriting older copies; the stop above lets the running program's files be
                // replaced.
                foreach (var file in Directory.GetFiles(installFolder, "ASDataCollectionService.*"))
                {
                    File.Copy(file, Path.Combine(serviceFolder, Path.GetFileName(file)), true);
                }

                if (!exists)
                {
                    // The program path is the file name of the item's ServicePath placed inside
                    // serviceFolder.
                    CreateService(item, Path.Combine(serviceFolder, Path.GetFileName(item.ServicePath)));
                }
                else if (wasRunning)
                {
                    using (var service = new ServiceController(item.ServiceName, item.MachineName))
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, ServiceTimeout);
                    }
                }

                // Reached only when every step above succeeded.
                RecordServer(item);
                FileTraceListener.WriteLineInfo("'{0}' service has been installed.", item.ServiceName);
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionHandler instead of being rethrown, so a
                // caller looping over items, as RunSelfUpdate does, goes on with the next one.
                ExceptionHandler(this, ex);
            }
            // Runs after success or failure, so the item shows the service's real state either
            // way.
            RefreshServiceItem(item);
        }

        /// <summary>
        /// The StartName and StartPassword of the item's account, or MainForm's; both null for
        /// LocalSystem.
        /// </summary>
        private void GetStartName(ServiceItem item, out string startName, out string startPassword)
        {
            // The item's own account name wins; otherwise the form's ServiceAccount enum name is
            // used, such as "LocalSystem", "LocalService", "NetworkService" or "User".
            var account = string.IsNullOrEmpty(item.ServiceLogonAccount) ? ServiceAccount.ToString() : item.ServiceLogonAccount;
            startName = null;
            startPassword = null;
            if (account == System.ServiceProcess.ServiceAccount.User.ToString())
            {
                // Each credential falls back on the form's value on its own, so an item may supply
                // a username but take the form's password.
                startName = string.IsNullOrEmpty(item.ServiceLogonUsername) ? ServiceUsername : item.ServiceLogonUsername;
                startPassword = string.IsNullOrEmpty(item.ServiceLogonPassword) ? ServicePassword : item.ServiceLogonPassword;
            }
            else if (account != System.ServiceProcess.ServiceAccount.LocalSystem.ToString())
            {
                // "NetworkService" becomes "NT AUTHORITY\NetworkService" with a null password;
                // LocalSystem leaves both values null.
                startName = @"NT AUTHORITY\" + account;
            }
        }

        /// <summary>
        /// Creates the Windows service through WMI with the item's account, or MainForm's.
        /// </summary>
        private void CreateService(ServiceItem item, string servicePath)
        {
            GetStartName(item, out var startName, out var startPassword);
            using (var serviceClass = new ManagementClass(string.Format(@"\\{0}\root\cimv2:Win32_Service", item.MachineName)))
            {
                var inParams = serviceClass.GetMethodParameters("Create");
                inParams["Name"] = item.ServiceName;
                inParams["DisplayName"] = string.Format("AS Data Collection Service ({0})", item.InstanceName);
                inParams["PathName"] = servicePath;
                inParams["ServiceType"] = 16;
                inParams["ErrorControl"] = 1;
                inParams["StartMode"] = "Automatic";
                inParams["DesktopInteract"] = false;
                inParams["StartName"] = startName;
                inParams["StartPassword"] = startPassword;
                // A non-zero ReturnValue from Create is turned into an exception carrying the
                // code; InstallService catches it.
                var returnValue = Convert.ToUInt32(serviceClass.InvokeMethod("Create", inParams, null)["ReturnValue"]);
                if (returnValue != 0)
                    throw new InvalidOperationException(string.Format("The '{0}' service could not be created (Win32_Service.Create returned {1}).", item.ServiceName, returnValue));
            }
        }

        /// <summary>
        /// Applies the item's account to its existing service through WMI when the item carries
        /// one (a ServiceAccount name, as the Services screen sets it; a StartName read back from
        /// the service is left as it is).
        /// </summary>
        private void ChangeServiceAccount(ServiceItem item)
        {
            // Enum.IsDefined matches exact enum names only: "NetworkService" from the Services
            // screen passes, while "NT AUTHORITY\NetworkService", as RefreshServiceItem reads it
            // back from StartName, does not, so that service keeps its account.
            if (!Enum.IsDefined(typeof(System.ServiceProcess.ServiceAccount), item.ServiceLogonAccount))
                return;

            GetStartName(item, out var startName, out var startPassword);
            using (var service = new ManagementObject(string.Format(@"\\{0}\root\cimv2:Win32_Service.Name='{1}'", item.MachineName, item.ServiceName)))
            {
                var inParams = service.GetMethodParameters("Change");
                inParams["StartName"] = startName;
                inParams["StartPassword"] = startPassword;
                var returnValue = Convert.ToUInt32(service.InvokeMethod("Change", inParams, null)["ReturnValue"]);
                if (returnValue != 0)
                    throw new InvalidOperationException(string.Format("The account of the '{0}' service could not be changed (Win32_Service.Change returned {1}).", item.ServiceName, returnValue));
            }
        }

        /// <summary>
        /// Adds the instance to tblServers when it has no row there.
        /// </summary>
        private void RecordServer(ServiceItem item)
        {
            // A non-zero ServerID means the row exists; no insert is made.
            if (ReadServerID(item.ASServerFullName) != 0)
                return;

            using (var cnn = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand("insert tblServers (ServerName, ServerOSSerialNumber) values (@ServerName, @ServerOSSerialNumber)", cnn))
            {
                cnn.Open();
                cmd.Parameters.AddWithValue("@ServerName", item.ASServerFullName);
                cmd.Parameters.AddWithValue("@ServerOSSerialNumber", ServerOSSerialNumber ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Stops and deletes the item's Windows service; the service folder stays.
        /// </summary>
        public void UninstallService(ServiceItem item)
        {
            // An absent service returns at once: no progress text is shown, no log entry is
            // written and the item is not refreshed.
            if (!ServiceExists(item))
                return;

            var msg = string.Format("Uninstalling '{0}' service...", item.ServiceName);
            ProgressForm_SetTextInRow2(msg);
            FileTraceListener.WriteLineInfo(msg);
            try
            {
                // The result is not needed; the service only has to be stopped before Delete.
                StopIfRunning(item);

                using (var service = new ManagementObject(string.Format(@"\\{0}\root\cimv2:Win32_Service.Name='{1}'", item.MachineName, item.ServiceName)))
                {
                    // Delete takes no arguments; its return value is the WMI ReturnValue, where 0
                    // means success.
                    var returnValue = Convert.ToUInt32(service.InvokeMethod("Delete", null));
                    if (returnValue != 0)
                        throw new InvalidOperationException(string.Format("The '{0}' service could not be deleted (Win32_Service.Delete returned {1}).", item.ServiceName, returnValue));
                }
                FileTraceListener.WriteLineInfo("'{0}' service has been uninstalled.", item.ServiceName);
            }
            catch (Exception ex)
            {
                ExceptionHandler(this, ex);
            }
            // The refresh afterwards shows the service as absent.
            RefreshServiceItem(item);
        }
        #endregion

        #region Progress form
        /// <summary>
        /// Runs the action on the progress window on the UI thread; nothing is shown before the
        /// main window exists.
        /// </summary>
        private void OnProgressForm(Action<ProgressForm> action)
        {
            // Calls are dropped while MainForm has no window handle. For example, the MainForm
            // that RunSelfUpdate creates is never shown, so InstallService's progress text goes
            // nowhere there.
            if (!IsHandleCreated || IsDisposed)
                return;
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once: worker threads never wait on
                // the UI, and queued updates run in the order they were posted.
                BeginInvoke(new Action(() => OnProgressForm(action)));
                return;
            }
            // Recreated when the user closed, and so disposed, the previous window.
            if (_progressForm == null || _progressForm.IsDisposed)
                _progressForm = new ProgressForm();
            action(_progressForm);
        }

        public void ProgressForm_Show()
        {
            OnProgressForm(form =>
            {
                // Showing an already visible window does nothing, so it keeps its current
                // position.
                if (form.Visible)
                    return;
                form.Show(this);
                // Centred after Show, over MainForm: with Left 100, Width 800 and a form width of
                // 300, the form's left edge is 100 + 250 = 350.
                form.Location = new System.Drawing.Point(Left + (Width - form.Width) / 2, Top + (Height - form.Height) / 2);
            });
        }

        public void ProgressForm_Hide()
        {
            OnProgressForm(form => form.Hide());
        }

        public void ProgressForm_SetTextInRow1(string text)
        {
            OnProgressForm(form => form.lblRow1.Text = text);
        }

        public void ProgressForm_SetTextInRow2(string text)
        {
            OnProgressForm(form => form.lblRow2.Text = text);
        }

        public void ProgressForm_ShowProgress(int minimum, int maximum)
        {
            OnProgressForm(form =>
            {
                form.prbProgress.Minimum = minimum;
                form.prbProgress.Maximum = maximum;
                // Each new progress range starts at its minimum.
                form.prbProgress.Value = minimum;
                form.prbProgress.Visible = true;
            });
        }

        public void ProgressForm_SetProgress(int value)
        {
            // Clamped into range, because ProgressBar throws for values outside it: with a range
            // of 0–10, 12 becomes 10 and -3 becomes 0.
            OnProgressForm(form => form.prbProgress.Value = Math.Max(form.prbProgress.Minimum, Math.Min(value, form.prbProgress.Maximum)));
        }

        public void ProgressForm_HideProgress()
        {
            OnProgressForm(form => form.prbProgress.Visible = false);
        }
        #endregion
    }
}
