/*
 * Lists the service items held in MainForm.ServiceItems in a grid and lets the user install,
 * uninstall, start, stop, pause or resume, restart and inspect either the selected item or every
 * item at once. Load adds the grid columns and binds them through a binding source. Item changes
 * re-evaluate the "All" buttons, and selection changes refill the detail panel and its per-service
 * buttons. Bulk operations run their work in a WorkerThread: the caller first suspends the shared
 * MainForm.CheckServicesTimerThread, and the worker's OnCompleted callback resumes it, hides the
 * progress form and restores the cursor. When a service has a cluster resource, start and stop go
 * through MainForm.ClusterManager and skip items owned by another node. Restart All is built from
 * Stop All followed by Start All, linked through two private completion events.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ServiceProcess;
using TeltaTia.ClusterManager;
using System.IO;
using System.Linq;

namespace TeltaTia
{
	/// <summary>
	/// Derives from UserControlEx, which is built with the MainForm. Service items, credentials,
	/// cluster manager, progress form and check timer are all reached through MainForm rather than
	/// held here.
	/// </summary>
	public class ServicesUserControl : UserControlEx
	{
		/// <summary>
		/// Raised at the end of the Start All worker's OnCompleted callback. RestartAllServices is
		/// the only subscriber and uses it to know when the start phase has finished.
		/// </summary>
		private event EventHandler StartAllServicesCompleted;
		/// <summary>
		/// Raised at the end of the Stop All worker's OnCompleted callback. RestartAllServices
		/// waits on it before it begins starting services.
		/// </summary>
		private event EventHandler StopAllServicesCompleted;

		/// <summary>
		/// {0} is the owning node and is used twice; {1} is the cluster group.
		/// UpdateCurrentSelectedServiceInformation fills it in only when the selected service is
		/// hosted on another node.
		/// </summary>
		private string _clusterHostInfoFormat = "This service is currently hosted on the {0} node in the cluster. To manage it either login to {0} or failover over the cluster group {1} to this node.";

		/// <summary>
		/// Its Current is the selected row's ServiceItem, which every per-service button and the
		/// context menu act on. Its ListChanged event drives the button state.
		/// </summary>
		private BindingObservableListSource<ServiceItem> _dataSource = new BindingObservableListSource<ServiceItem>();

		public ServicesUserControl(MainForm mainForm) : base(mainForm)
		{
			// Only the designer layout is built here. Grid columns and data binding wait for the
			// Load event, so the grid has no columns until the control is first shown.
			InitializeComponent();
		}

		private void ServicesUserControl_Load(object sender, EventArgs e)
		{
			// With auto generation off, only the columns added below appear. Each DataPropertyName
			// must name a ServiceItem property for the cell to show a value.
			grdServices.AutoGenerateColumns = false;
			// Overrides the designer's header style, which sets WrapMode to True, so each header
			// stays on one line before AutoResizeColumns runs.
			grdServices.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

			DataGridViewColumn column;
			
			column = new DataGridViewTextBoxColumn();
			column.Name = "Instance";
			column.HeaderText = "Analysis Server Instance";
			column.DataPropertyName = "ASServerFullName";
			grdServices.Columns.Add(column);

			// Image columns are fixed at 20 pixels and cannot be resized, which is enough for the
			// 16x16 status icons.
			column = new DataGridViewImageColumn();
			column.Name = "ServiceStatusImage";
			column.HeaderText = "";
			column.Width = 20;
			column.DataPropertyName = "ServiceStatusImage";
			column.Resizable = DataGridViewTriState.False;
			grdServices.Columns.Add(column);
			
			// The Name "ServiceStatusText" is what grdServices_CellFormatting tests for; it
			// differs from the bound property ServiceStatus.
			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceStatusText";
			column.HeaderText = "Status";
			column.DataPropertyName = "ServiceStatus";
			grdServices.Columns.Add(column);

			column = new DataGridViewImageColumn();
			column.Name = "ServiceStateImage";
			column.HeaderText = "";
			column.Width = 20;
			column.DataPropertyName = "ServiceStateImage";
			column.Resizable = DataGridViewTriState.False;
			grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceStateText";
			column.HeaderText = "State";
			column.DataPropertyName = "ServiceStateText";
			grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn();
			column.Name = "ServicePort";
			column.HeaderText = "Port";
			column.DataPropertyName = "ServicePort";
			grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceName";
			column.HeaderText = "Service Name";
			column.DataPropertyName = "ServiceName";
			grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceVersion";
			column.HeaderText = "Version";
			column.DataPropertyName = "ServiceVersion";
			grdServices.Columns.Add(column);
				
			column = new DataGridViewTextBoxColumn();
			column.Name = "ServerID";
			column.HeaderText = "ID";
			column.DataPropertyName = "ServerID";
			grdServices.Columns.Add(column);
			
			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceClusterResource";
			column.HeaderText = "Cluster Resource";
			column.DataPropertyName = "ServiceClusterResource";
			grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceStartupType";
			column.HeaderText = "Startup Type";
			column.DataPropertyName = "ServiceStartupType";
			grdServices.Columns.Add(column);
			
			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceLogonAccount";
			column.HeaderText = "Logon Account";
			column.DataPropertyName = "ServiceLogonAccount";
			grdServices.Columns.Add(column);
			
			column = new DataGridViewTextBoxColumn();
			column.Name = "ServiceFolder";
			column.HeaderText = "Running Folder";
			column.DataPropertyName = "ServiceFolder";
			grdServices.Columns.Add(column);
			
			// The observable wrapper lets changes to items in MainForm.ServiceItems reach the grid
			// as ListChanged events. _dataSource_ListChanged indexes MainForm.ServiceItems with
			// the event's row index, which relies on the grid showing the items in list order.
			this._dataSource.DataSource = new BindingObservableList<ServiceItem>(this.MainForm.ServiceItems);
			this._dataSource.ListChanged += new ListChangedEventHandler(_dataSource_ListChanged);
			this._dataSource.CurrentItemChanged += new EventHandler(_dataSource_CurrentItemChanged);
			grdServices.DataSource = this._dataSource;

			// Sets the "All" buttons for the initial item states. AutoResizeColumns then fits the
			// columns to the values loaded at this moment only.
			this.UpdateCommonButtons();
			grdServices.AutoResizeColumns();

			// The check timer may not exist. When it does, its start and completion events toggle
			// the small wait icon in the header strip.
			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.OnStarted += new WorkerThreadEventHandler(CheckServicesTimerThread_OnStarted);
				this.MainForm.CheckServicesTimerThread.OnCompleted += new WorkerThreadEventHandler(CheckServicesTimerThread_OnCompleted);
			}
		}

		private void _dataSource_CurrentItemChanged(object sender, EventArgs e)
		{
			var service = (sender as BindingSource).Current as ServiceItem;
		}

		private void _dataSource_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Only ItemChanged matters, which is a property change on an existing item. The detail
			// panel is refilled only when the changed item is the selected one, compared by
			// reference, but the "All" buttons are re-evaluated for any item.
			if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				var serviceItem = this.MainForm.ServiceItems[e.NewIndex];
				var currentItem = this._dataSource.Current;
				
				if (object.ReferenceEquals(serviceItem, currentItem))
				{
					this.UpdateCurrentSelectedServiceInformation();
				}

				this.UpdateCommonButtons();
			}
		}

		/// <summary>
		/// Detaches the ListChanged and timer handlers attached in Load once the window handle is
		/// gone, so later timer passes no longer call back into this control.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);

			this._dataSource.ListChanged -= new ListChangedEventHandler(_dataSource_ListChanged);

			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.OnStarted -= new WorkerThreadEventHandler(CheckServicesTimerThread_OnStarted);
				this.MainForm.CheckServicesTimerThread.OnCompleted -= new WorkerThreadEventHandler(CheckServicesTimerThread_OnCompleted);
			}
		}

		/// <summary>
		/// Performs the same detaching as OnHandleDestroyed when the hosting form closes this
		/// control, before its handle is destroyed.
		/// </summary>
		public override void OnUserControlClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnUserControlClosing(e);

			this._dataSource.ListChanged -= new ListChangedEventHandler(_dataSource_ListChanged);

			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.OnStarted -= new WorkerThreadEventHandler(CheckServicesTimerThread_OnStarted);
				this.MainForm.CheckServicesTimerThread.OnCompleted -= new WorkerThreadEventHandler(CheckServicesTimerThread_OnCompleted);
			}
		}

		private void btnInstallAllServices_Click(object sender, EventArgs e)
		{
			this.InstallAllServices();
		}

		private void btnUninstallAllServices_Click(object sender, EventArgs e)
		{
			this.UninstallAllServices();
		}

		private void btnStartAll_Click(object sender, EventArgs e)
		{
			// Passing true makes the worker's completion callback hide the progress form. Only
			// Restart All passes false.
			this.StartAllServices(true);
		}

		private void btnStopAll_Click(object sender, EventArgs e)
		{
			this.StopAllServices(true);
		}

		private void btnRestartAll_Click(object sender, EventArgs e)
		{
			this.RestartAllServices();
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			this.RefreshServices();
		}

		/// <summary>
		/// Each per-service button acts on the binding source's Current, which is null when the
		/// grid has no rows, so the click is ignored.
		/// </summary>
		private void btnInstallService_Click(object sender, EventArgs e)
		{
			var serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			this.InstallService(serviceItem);
		}

		private void btnUninstallService_Click(object sender, EventArgs e)
		{
			var serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			this.UninstallService(serviceItem);
		}

		private void btnStartService_Click(object sender, EventArgs e)
		{
			var serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			this.StartService(serviceItem);
		}

		private void btnStopService_Click(object sender, EventArgs e)
		{
			var serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			this.StopService(serviceItem);
		}

		private void btnPauseService_Click(object sender, EventArgs e)
		{
			var serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			this.PauseService(serviceItem);
		}

		private void btnRestartService_Click(object sender, EventArgs e)
		{
			var serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			this.RestartService(serviceItem);
		}

		private void btnProperties_Click(object sender, EventArgs e)
		{
			var serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			this.OpenPropertiesDialog(serviceItem);
		}

		private void grdServices_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			// Only the status text column gets past this check.
			if (this.grdServices.Columns[e.ColumnIndex].Name != "ServiceStatusText")
				return;

			var row = this.grdServices.Rows[e.RowIndex];

			var serviceItem = row.DataBoundItem as ServiceItem;
		}

		private void grdServices_SelectionChanged(object sender, EventArgs e)
		{
			// Every selection change, including one made by a right-click that moves the position,
			// refills the detail panel from the new Current item.
			this.UpdateCurrentSelectedServiceInformation();
		}

		private void grdServices_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// A negative RowIndex means the header row was double-clicked, so no service is
			// opened.
			if (e.RowIndex < 0)
				return;

			var serviceItem = _dataSource.Current;
			if (serviceItem == null)
				return;

			// Opens the same properties dialog as OpenPropertiesDialog, for the binding source's
			// Current rather than the clicked row.
			using (new CenterDialog(this.FindForm()))
			{
				new Forms.ServicePropertiesDialog(this.MainForm, serviceItem).ShowDialog();
			}
		}

		private void grdServices_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Turning off ThrowException and setting Cancel suppresses the grid's default error
			// dialog for a bad cell value. The message is only written to the trace log.
			e.ThrowException = false;
			e.Cancel = true;

			if (e.Exception != null)
			{
				FileTraceListener.WriteLineException(e.Exception.Message);
			}
		}

		private void grdServices_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Only a right-click on a data row opens the menu. Left-clicks are left to normal grid
			// selection.
			if (e.Button != System.Windows.Forms.MouseButtons.Right)
				return;

			if (e.RowIndex < 0)
				return;

			// Moving the binding position selects the clicked row, so the menu and the detail
			// panel refer to the same item.
			_dataSource.Position = e.RowIndex;
			if (_dataSource.Current == null)
				return;

			// The menu keeps the item in Tag, so the chosen action applies to the row that was
			// clicked even if the selection changes while the menu is open.
			ctxGridMenu.Tag = _dataSource.Current;

			var p = System.Windows.Forms.Cursor.Position;
			// Shows the menu 16 pixels right of and below the cursor. For example, a cursor at
			// (400, 300) places it at (416, 316).
			p.Offset(16, 16);
			ctxGridMenu.Show(p);
		}

		private void ctxGridMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			ctxGridMenu.Close();

			// Tag is cleared straight away so a later click cannot reuse a stale item. A null Tag
			// stops every action, including the "All" ones.
			var serviceItem = ctxGridMenu.Tag as ServiceItem;
			ctxGridMenu.Tag = null;

			if (serviceItem == null)
				return;

			// Dispatch is by the item's display text, so renaming a menu item in the designer
			// silently disables its action. "Pause" and "Resume" both go to PauseService because
			// tsPause's text alternates between them and PauseService toggles.
			switch (e.ClickedItem.Text)
			{
				case "Install All": this.InstallAllServices(); break;
				case "Uninstall All": this.UninstallAllServices(); break;
				case "Start All": this.StartAllServices(true); break;
				case "Stop All": this.StopAllServices(true); break;
				case "Restart All": this.RestartAllServices(); break;
				case "Refresh": this.RefreshServices(); break;

				case "Install": this.InstallService(serviceItem); break;
				case "Uninstall": this.UninstallService(serviceItem); break;
				case "Start": this.StartService(serviceItem); break;
				case "Stop": this.StopService(serviceItem); break;
				case "Restart": this.RestartService(serviceItem); break;
				case "Properties": this.OpenPropertiesDialog(serviceItem); break;
				case "Pause": case "Resume": this.PauseService(serviceItem); break;
			}
		}

		private void CheckServicesTimerThread_OnStarted(WorkerThread workerThread)
		{
			// Shows the header wait icon while a check pass runs. The property is set through
			// ControlHelper rather than directly.
			ControlHelper.SetProperty(this.pbxProgressWait, "Visible", true);
		}

		private void CheckServicesTimerThread_OnCompleted(WorkerThread workerThread)
		{
			ControlHelper.SetProperty(this.pbxProgressWait, "Visible", false);
		}

		private void UpdateCurrentSelectedServiceInformation()
		{
			// When called from another thread, the method re-queues itself on the grid's UI thread
			// with BeginInvoke and returns at once, so callers do not wait for the panel to
			// update.
			if (this.InvokeRequired)
			{
				this.grdServices.BeginInvoke(new MethodInvoker(UpdateCurrentSelectedServiceInformation));
				return;
			}

			var serviceItem = _dataSource.Current;
			if (serviceItem == null)
				return;

			// An empty ClusterOwner never matches. When the owner is a node other than
			// MainForm.ClusterMachineName, the status buttons are disabled and the host message is
			// shown with the owner and group filled in.
			var isHostedOnOtherNode = !string.IsNullOrEmpty(serviceItem.ClusterOwner) && !string.Equals(serviceItem.ClusterOwner, this.MainForm.ClusterMachineName, StringComparison.OrdinalIgnoreCase);

			// Disabling the panel blocks Start, Stop, Pause and Restart together. This is also the
			// line that re-enables the panel after StartService, StopService or PauseService
			// disabled it.
			this.pnlServiceStatusButtons.Enabled = !isHostedOnOtherNode;
			this.lblClusterHostInfo.Visible = isHostedOnOtherNode;
			if (isHostedOnOtherNode)
			{
				this.lblClusterHostInfo.Text = string.Format(_clusterHostInfoFormat, serviceItem.ClusterOwner, serviceItem.ClusterGroup);
			}

			// Each button and its context-menu twin share one Enabled value. For example, an
			// installed, paused service gets Start disabled (not stopped), Stop and Restart
			// enabled, and Pause enabled with the text "Resume".
			btnProperties.Enabled = tsProperties.Enabled = serviceItem.IsInstalled;
			btnStartService.Enabled = tsStart.Enabled = serviceItem.IsInstalled && serviceItem.IsStopped;
			btnStopService.Enabled = tsStop.Enabled = serviceItem.IsInstalled && !serviceItem.IsStopped;
			btnPauseService.Enabled = tsPause.Enabled = serviceItem.IsInstalled && (serviceItem.IsRunning || serviceItem.IsPaused);
			btnRestartService.Enabled = tsRestart.Enabled = serviceItem.IsInstalled && !serviceItem.IsStopped;
			btnPauseService.Text = tsPause.Text = serviceItem.IsPaused ? "Resume" : "Pause";

			pbxServiceStatus.Image = serviceItem.ServiceStatusImage;
			txtServiceStatus.Text = serviceItem.ServiceStatus;
			txtServiceName.Text = serviceItem.ServiceName;
			txtServiceFolder.Text = serviceItem.ServiceFolder;
			txtServiceStartupType.Text = serviceItem.ServiceStartupType;
			txtServiceVersion.Text = serviceItem.ServiceVersion;
			txtServicePort.Text = serviceItem.ServicePort;
			txtServiceLogonUser.Text = serviceItem.ServiceLogonAccount;
			// Built-in accounts are shown without their domain prefix. For example, "NT
			// AUTHORITY\LocalService" is shown as "LocalService".
			if (serviceItem.ServiceLogonAccount.StartsWith("NT AUTHORITY\\", StringComparison.OrdinalIgnoreCase))
				txtServiceLogonUser.Text = serviceItem.ServiceLogonAccount.Split('\\')[1];

			this.btnUninstallService.Enabled = tsUninstall.Enabled = serviceItem.IsInstalled;
		}

		/// <summary>
		/// Creates a "Generic Service" cluster resource in the item's cluster group named "AS Data
		/// Collection Service (&lt;InstanceName&gt;)". Its ServiceName private property points at
		/// the Windows service, and it is made dependent on the item's AS cluster resource. Returns
		/// true on success. Any exception is passed to MainForm.ExceptionHandler and false is
		/// returned; the callers in this control ignore the result.
		/// </summary>
		private bool CreateASDataCollectionClusterResource(ClusterManager.ClusterManager clusterManager, ServiceItem serviceItem)
		{
			try
			{
				this.MainForm.ProgressForm_SetTextInRow2("Creating a cluster resource");

				string clusterResourceName = string.Format("AS Data Collection Service ({0})", serviceItem.InstanceName);
				var clusterResource = clusterManager.CreateResource(serviceItem.ClusterGroup, clusterResourceName, "Generic Service", false);
				clusterResource.PrivateProperties.SetPropertyValue("ServiceName", serviceItem.ServiceName);
				clusterResource.RestartAction = RestartAct.RestartNoNotify;
				// The private property and restart action are saved before the dependency is set,
				// so the dependency call works on the stored resource.
				clusterResource.SaveToManagementObject(clusterManager.OperationSystem);

				clusterManager.SetDependentResourcesByResource(clusterResource, new string[] { serviceItem.ASClusterResource });
				
				return true;
			}
			catch (Exception ex)
			{
				MainForm.ExceptionHandler(null, ex);
			}

			return false;
		}

		private void btnOpenRunningFolder_Click(object sender, EventArgs e)
		{
			var folder = this.txtServiceFolder.Text;
			// Walks up the path until a folder exists. For example, "C:\A\B\C" with only "C:\A"
			// present tries "C:\A\B" and then opens "C:\A". If no level exists,
			// Path.GetDirectoryName of the root returns null and OpenFolder receives null.
			while (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
			{
				folder = Path.GetDirectoryName(folder);
			}
			
			MainForm.OpenFolder(folder);
		}

		private void btnOpenLogFile_Click(object sender, EventArgs e)
		{
			try
			{
				var serviceFolder = this.txtServiceFolder.Text;
				if (!Directory.Exists(serviceFolder))
				{
					using (new CenterDialog(this.FindForm()))
					{
						MessageBox.Show("The service folder does not exist. Probably the service is not installed yet.", "Open Service Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					return;
				}

				var serviceLogFolder = Path.Combine(serviceFolder, "LogFiles");
				if (!Directory.Exists(serviceLogFolder))
				{
					using (new CenterDialog(this.FindForm()))
					{
						MessageBox.Show("The service log folder does not exist.", "Open Service Log File", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					return;
				}

				// Only files named "ASDataCollectionService_*" directly in LogFiles are
				// considered. An empty result returns without any message.
				var logFiles = Directory.GetFiles(serviceLogFolder, 
								"ASDataCollectionService_*", 
								SearchOption.TopDirectoryOnly);
				if (logFiles == null || logFiles.Length == 0)
				{
					return;
				}
				
				// The newest log is taken to be the one that sorts last by name, ignoring case.
				// For example, "ASDataCollectionService_001.log" and
				// "ASDataCollectionService_002.log" give "_002". Any exception from the file
				// system or from Process.Start is swallowed by the catch below.
				Array.Sort(logFiles, StringComparer.OrdinalIgnoreCase);
				var lastLogFile = logFiles.Last();

				System.Diagnostics.Process.Start("notepad", lastLogFile);
			}
			catch
			{
				// Do nothing.
			}
		}

		private void btnOpenServicesConsole_Click(object sender, EventArgs e)
		{
			// Opens the Windows Services snap-in through mmc. Nothing about the selected service
			// is passed to it.
			System.Diagnostics.Process.Start("mmc", "services.msc");
		}

		private void UpdateCommonButtons()
		{
			// Re-queues itself on the UI thread when called from a worker, the same way as
			// UpdateCurrentSelectedServiceInformation.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new System.Windows.Forms.MethodInvoker(UpdateCommonButtons));
				return;
			}

			var serviceItems = _dataSource.DataSource;
			// With fewer than two items the "All" buttons keep their previous state. Install All
			// and its menu item are never changed here.
			if (serviceItems == null || serviceItems.Count < 2)
				return;

			bool allUninstalled = true;
			bool allRunning = true;
			bool allStopped = true;

			// Folds every item into three flags. For example, two installed services, one running
			// and one stopped, leave all three flags false, so Uninstall All, Start All, Stop All
			// and Restart All are all enabled. If both are stopped, allStopped stays true and Stop
			// All is disabled.
			foreach (var item in serviceItems)
			{
				allUninstalled &= !item.IsInstalled;
				allRunning &= item.IsRunning;
				allStopped &= item.IsStopped;
			}

			btnUninstallAll.Enabled =
				tsUninstallAll.Enabled = !allUninstalled;
			btnStartAll.Enabled = 
				tsStartAll.Enabled = !allRunning && !allUninstalled;
			btnStopAll.Enabled = 
				tsStopAll.Enabled = !allStopped && !allUninstalled;
			btnRestartAll.Enabled = 
				tsRestartAll.Enabled = !allUninstalled;
		}

		/// <summary>
		/// The timer is suspended for the whole install. It is resumed in the finally block only
		/// when a prompt is cancelled; otherwise the worker's OnCompleted callback resumes it.
		/// Outside cluster mode, the service installs with whatever logon values the item already
		/// holds.
		/// </summary>
		private void InstallService(ServiceItem serviceItem)
		{
			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.SuspendTimer();
			}

			if (this.MainForm.RegisterServicesAsClusterResource)
			{
				bool operationCancelled = false;
				try
				{
					// In cluster mode the account prompt is skipped only when the item is already
					// installed under a custom user account and MainForm already has both a
					// username and a password.
					if(!serviceItem.IsInstalled 
						|| !serviceItem.IsCustomUserLogonAccount 
						|| string.IsNullOrEmpty(this.MainForm.ServiceUsername)
						|| string.IsNullOrEmpty(this.MainForm.ServicePassword))
					{
						DialogResult dialogResult;
						using (new CenterDialog(this.MainForm))
						{
							dialogResult = MessageBox.Show(
								MainForm.strGetAccountInClusterMode, "Information",
								MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
						}

						// The assignment inside the condition records the cancel for the finally
						// block before returning.
						if ((operationCancelled = (dialogResult != DialogResult.OK)))
						{
							return;
						}

						var logOnForm = new LogOnUserForm(this.MainForm.ServiceUsername, this.MainForm.ServicePassword);
						if ((operationCancelled = (logOnForm.ShowDialog(this) != DialogResult.OK)))
						{
							return;
						}

						// The entered credentials become MainForm's user account and are also
						// copied onto this item, so MainForm.InstallService sees them.
						this.MainForm.ServiceAccount = ServiceAccount.User;
						this.MainForm.ServiceUsername = logOnForm.Username;
						this.MainForm.ServicePassword = logOnForm.Password;

						serviceItem.ServiceLogonAccount = this.MainForm.ServiceAccount.ToString();
						serviceItem.ServiceLogonUsername = logOnForm.Username;
						serviceItem.ServiceLogonPassword = logOnForm.Password;
					}
				}
				finally
				{
					if (operationCancelled && this.MainForm.CheckServicesTimerThread != null)
					{
						this.MainForm.CheckServicesTimerThread.ResumeTimer();
					}
				}
			}

			var origCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			// The progress form and wait cursor are set on the UI thread before the worker starts.
			// OnCompleted restores the cursor value captured here.
			this.MainForm.ProgressForm_Show();

			var th = new WorkerThread("Installing AS Data Collection service");
			th.OnCompleted += delegate(WorkerThread workerThread)
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.CheckServicesTimerThread.ResumeTimer();
				}
						
				this.MainForm.ProgressForm_Hide();
				System.Windows.Forms.Cursor.Current = origCursor;
			};
			th.StartThread((state) =>
			{
				var installFolder = MainForm.InstallFolder;
				var asDataFolder = serviceItem.ServiceFolder;

				this.MainForm.InstallService(installFolder, asDataFolder, serviceItem);

				// A cluster resource is created only when the item has none yet.
				// RefreshClusterInformation runs whether or not creation succeeded.
				if (this.MainForm.RegisterServicesAsClusterResource && string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
				{
					try
					{
						if (this.MainForm.ClusterManager != null)
						{
							CreateASDataCollectionClusterResource(this.MainForm.ClusterManager, serviceItem);
						}
					}
					catch (Exception ex)
					{
						MainForm.ExceptionHandler(null, ex);
					}

					this.MainForm.RefreshClusterInformation();
				}
			}, null);
		}

		/// <summary>
		/// Unlike InstallService, the account prompt appears only when MainForm lacks a username or
		/// password. Items' individual logon settings are not consulted.
		/// </summary>
		private void InstallAllServices()
		{
			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.SuspendTimer();
			}

			if (this.MainForm.RegisterServicesAsClusterResource)
			{
				if(string.IsNullOrEmpty(this.MainForm.ServiceUsername) 
					|| string.IsNullOrEmpty(this.MainForm.ServicePassword))
				{
					bool operationCancelled = false;
					try
					{
						DialogResult dialogResult;
						using (new CenterDialog(this.MainForm))
						{
							dialogResult = MessageBox.Show(
								MainForm.strGetAccountInClusterMode, "Information",
								MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
						}

						if ((operationCancelled = (dialogResult != DialogResult.OK)))
						{
							return;
						}

						var logOnForm = new LogOnUserForm(this.MainForm.ServiceUsername, this.MainForm.ServicePassword);
						if ((operationCancelled = (logOnForm.ShowDialog(this) != DialogResult.OK)))
						{
							return;
						}

						this.MainForm.ServiceAccount = ServiceAccount.User;
						this.MainForm.ServiceUsername = logOnForm.Username;
						this.MainForm.ServicePassword = logOnForm.Password;
					}
					finally
					{
						if (operationCancelled && this.MainForm.CheckServicesTimerThread != null)
						{
							this.MainForm.CheckServicesTimerThread.ResumeTimer();
						}
					}
				}
			}

			// Every item is given MainForm's account, username and password, in cluster mode or
			// not, before anything is installed.
			foreach (var serviceItem in this.MainForm.ServiceItems)
			{
				serviceItem.ServiceLogonAccount = this.MainForm.ServiceAccount.ToString();
				serviceItem.ServiceLogonUsername = this.MainForm.ServiceUsername;
				serviceItem.ServiceLogonPassword = this.MainForm.ServicePassword;
			}
			
			var origCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			// Runs a refresh synchronously on the UI thread, then hides the progress form, before
			// the worker starts.
			this.RefreshServicesInformation(true);

			var th = new WorkerThread("Installing All AS Data Collection services");
			th.OnCompleted += delegate(WorkerThread workerThread)
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.CheckServicesTimerThread.ResumeTimer();
				}

				this.MainForm.ProgressForm_Hide();
				System.Windows.Forms.Cursor.Current = origCursor;
			};
			th.StartThread((state) =>
			{
				this.MainForm.ProgressForm_Show();
				if (this.MainForm.ServiceItems.Count > 0)
				{
					// The bar runs from 0 to the item count and advances once per item. For
					// example, with 3 items it reads 1, 2, 3.
					this.MainForm.ProgressForm_ShowProgress(0, this.MainForm.ServiceItems.Count);
				}
				
				int progress = 0;

				foreach (var serviceItem in this.MainForm.ServiceItems)
				{
					var installFolder = MainForm.InstallFolder;
					var asDataFolder = serviceItem.ServiceFolder;

					this.MainForm.InstallService(installFolder, asDataFolder, serviceItem);

					this.MainForm.ProgressForm_SetProgress(++progress);
				}

				this.MainForm.ProgressForm_HideProgress();
				
				if(this.MainForm.RegisterServicesAsClusterResource)
				{
					try
					{
						if (this.MainForm.ClusterManager != null)
						{
							// A second pass with the bar reset to 0 creates cluster resources only
							// for items that still have none. It is skipped entirely when there is
							// no ClusterManager.
							if (this.MainForm.ServiceItems.Count > 0)
							{
								this.MainForm.ProgressForm_ShowProgress(0, this.MainForm.ServiceItems.Count);
							}

							progress = 0;
							foreach (var serviceItem in this.MainForm.ServiceItems)
							{
								if (string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
								{
									CreateASDataCollectionClusterResource(this.MainForm.ClusterManager, serviceItem);
								}

								this.MainForm.ProgressForm_SetProgress(++progress);
							}

							this.MainForm.ProgressForm_HideProgress();
						}
					}
					catch (Exception ex)
					{
						MainForm.ExceptionHandler(null, ex);
					}

					this.RefreshServicesInformation(true);
				}
			}, null);
		}

		/// <summary>
		/// The cluster question is asked only for items registered as a cluster resource, and it
		/// defaults to No. The timer stays suspended until the worker's OnCompleted callback
		/// resumes it.
		/// </summary>
		private void UninstallService(ServiceItem serviceItem)
		{
			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.SuspendTimer();
			}
			
			bool deleteClusterResources = false;
			if (serviceItem.IsRegisterAsClusterResource)
			{
				DialogResult dialogResult;
				using (new CenterDialog(this.FindForm()))
				{
					dialogResult = MessageBox.Show("Do you want to delete the cluster resource related to ASDataCollection service being uninstalled?",
						 "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				}

				deleteClusterResources = dialogResult == DialogResult.Yes;
			}

			var origCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			this.MainForm.ProgressForm_Show();

			var th = new WorkerThread("Uninstalling AS Data Collection service");
			th.OnCompleted += delegate(WorkerThread workerThread)
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.CheckServicesTimerThread.ResumeTimer();
				}

				this.MainForm.ProgressForm_Hide();
				System.Windows.Forms.Cursor.Current = origCursor;
			};
			th.StartThread((state) =>
			{
				// The resource is deleted only after the service is uninstalled, and only when the
				// user answered Yes and the item has a resource name.
				this.MainForm.UninstallService(serviceItem);

				if (deleteClusterResources && this.MainForm.ClusterManager != null)
				{
					if (!string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
					{
						this.MainForm.ClusterManager.DeleteResource(serviceItem.ServiceClusterResource);
					}

					this.MainForm.RefreshClusterInformation();
				}
			}, null);
		}

		/// <summary>
		/// The first confirmation defaults to Yes. Declining it resumes the timer and starts
		/// nothing.
		/// </summary>
		private void UninstallAllServices()
		{
			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.SuspendTimer();
			}

			{
				// The bare braces around this block scope its dialogResult, so the cluster prompt
				// below can declare a variable of the same name.
				DialogResult dialogResult;
				using (new CenterDialog(this.FindForm()))
				{
					dialogResult = MessageBox.Show(
						$"You are about to uninstall all AS Data Collection Service(s).{Environment.NewLine}Do you want to proceed?",
						"Uninstall all services", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				}

				if (dialogResult != DialogResult.Yes)
				{
					if (this.MainForm.CheckServicesTimerThread != null)
					{
						this.MainForm.CheckServicesTimerThread.ResumeTimer();
					}
					return;
				}
			}

			bool deleteClusterResources = false;
			// The second question, defaulting to No, is asked only in cluster mode. It decides
			// whether resources are deleted after every service is uninstalled.
			if (this.MainForm.RegisterServicesAsClusterResource)
			{
				DialogResult dialogResult;
				using (new CenterDialog(this.FindForm()))
				{
					dialogResult = MessageBox.Show(
						$"You are about to uninstall the AS Data Collection Service(s).{Environment.NewLine}If the service(s) are uninstalled from all other cluster nodes,{Environment.NewLine}do you want to also remove the AS Data Collection Failover Cluster Resource(s)?",
						"", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				}

				deleteClusterResources = dialogResult == DialogResult.Yes;
			}

			var origCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			RefreshServicesInformation(true);

			var th = new WorkerThread("Uninstalling all AS Data Collection services");
			th.OnCompleted += delegate(WorkerThread workerThread)
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.CheckServicesTimerThread.ResumeTimer();
				}

				this.MainForm.ProgressForm_Hide();
				System.Windows.Forms.Cursor.Current = origCursor;
			};
			th.StartThread((state) =>
			{
				this.MainForm.ProgressForm_Show();
				if (this.MainForm.ServiceItems.Count > 0)
				{
					this.MainForm.ProgressForm_ShowProgress(0, this.MainForm.ServiceItems.Count);
				}
				
				int progress = 0;
				foreach (var serviceItem in this.MainForm.ServiceItems)
				{
					this.MainForm.UninstallService(serviceItem);
					
					this.MainForm.ProgressForm_SetProgress(++progress);
				}
				
				this.MainForm.ProgressForm_HideProgress();

				// The resource pass, and the refresh that follows it, happen only when deletion
				// was chosen and a ClusterManager exists.
				if (deleteClusterResources && this.MainForm.ClusterManager != null)
				{
					if (this.MainForm.ServiceItems.Count > 0)
					{
						this.MainForm.ProgressForm_ShowProgress(0, this.MainForm.ServiceItems.Count);
					}
					
					progress = 0;
					foreach (var serviceItem in this.MainForm.ServiceItems)
					{
						if (!string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
						{
							this.MainForm.ClusterManager.DeleteResource(serviceItem.ServiceClusterResource);
						}

						this.MainForm.ProgressForm_SetProgress(++progress);
					}

					this.MainForm.ProgressForm_HideProgress();
					this.RefreshServicesInformation(true);
				}
			}, null);
		}

		/// <summary>
		/// Runs on the UI thread for a single Start and on the worker thread during Start All,
		/// which is why the panel is disabled through ControlHelper. On exception it logs the error
		/// and refreshes the detail panel, and that refresh re-enables the panel.
		/// </summary>
		private void StartService(ServiceItem serviceItem)
		{
			ControlHelper.SetProperty(pnlServiceStatusButtons, "Enabled", false);

			try
			{
				var msg = string.Format("Starting '{0}' service...", serviceItem.ServiceName);
				this.MainForm.ProgressForm_SetTextInRow2(msg);
				FileTraceListener.WriteLineInfo(msg);

				using (var service = new ServiceController(serviceItem.ServiceName, 
														serviceItem.MachineName))
				{
					// Clustered services are started through the cluster when their resource is
					// not Online. Otherwise the Windows service is started directly, but only if
					// it is neither running nor start-pending, since ServiceController.Start on a
					// running service throws.
					if (!string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
					{
						var serviceOwner = serviceItem.ClusterOwner;
						// Here an empty ClusterOwner counts as another owner unless
						// ClusterMachineName has the same value, whereas the detail panel treats
						// an empty owner as local. Returning skips the wait and the timer restart.
						if (!string.Equals(serviceOwner, this.MainForm.ClusterMachineName, StringComparison.OrdinalIgnoreCase))
						{
							FileTraceListener.WriteLineInfo("Owner of the resource is a different cluster node. Continue to the next service.", 
															serviceItem.ServiceClusterResource);
							return;
						}

						if (this.MainForm.ClusterManager != null)
						{
							var clusterResource = this.MainForm.ClusterManager.GetResource(serviceItem.ServiceClusterResource);
							if (clusterResource != null 
								&& clusterResource.State != StateResources.Online)
							{
								FileTraceListener.WriteLineInfo("Bringing the cluster resource online.");
								this.MainForm.ClusterManager.BringResourceOnline(serviceItem.ServiceClusterResource);
							}
							else if (service.Status != ServiceControllerStatus.Running
								&& service.Status != ServiceControllerStatus.StartPending)
							{
								service.Start();
							}
						}
					}
					else
					{
						FileTraceListener.WriteLineInfo("Starting the service in standalone mode.");
						service.Start();
					}
				
					// WaitForStatus without a timeout blocks until the service reports Running.
					// During Start All that is the worker thread; for the Start button it is the
					// UI thread.
					service.WaitForStatus(ServiceControllerStatus.Running);
				}

				FileTraceListener.WriteLineInfo("'{0}' service has been started.", serviceItem.ServiceName);

				if (MainForm.CheckServicesTimerThread != null)
				{
					// After a successful start the check timer restarts, so a fresh check pass
					// updates the item.
					MainForm.CheckServicesTimerThread.RestartTimer();
				}
			}
			catch (Exception ex)
			{
				FileTraceListener.WriteLineException(ex.ToString());
				this.UpdateCurrentSelectedServiceInformation();
			}
		}

		/// <summary>
		/// The parameter defaults to true. RestartAllServices passes false so the progress form
		/// stays visible for the next phase.
		/// </summary>
		private void StartAllServices(bool hideProgressFormOnCompletion = true)
		{
			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.SuspendTimer();
			}

			// Passing false keeps the progress form open for the start work that follows.
			RefreshServicesInformation(false);

			var origCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			var msg = "Starting all AS Data Collection services...";
			this.MainForm.ProgressForm_SetTextInRow1(msg);
			// The progress bar is shown only for two or more items. With a single item only the
			// row texts change.
			if (this.MainForm.ServiceItems.Count > 1)
			{
				this.MainForm.ProgressForm_ShowProgress(0, this.MainForm.ServiceItems.Count);
			}
			this.MainForm.ProgressForm_Show();

			FileTraceListener.WriteLineInfo(msg);

			var th = new WorkerThread("Starting all AS Data Collection services");
			th.OnCompleted += delegate(WorkerThread workerThread)
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.CheckServicesTimerThread.ResumeTimer();
				}
						
				if (hideProgressFormOnCompletion)
				{
					this.MainForm.ProgressForm_Hide();
				}

				System.Windows.Forms.Cursor.Current = origCursor;

				if (this.StartAllServicesCompleted != null)
				{
					this.StartAllServicesCompleted(this, EventArgs.Empty);
				}
			};
			th.StartThread((state) =>
			{
				int progress = 0;
				foreach (var serviceItem in this.MainForm.ServiceItems)
				{
					// Each StartService call handles its own errors, so one failing item does not
					// stop the loop, and the bar still advances for it.
					this.StartService(serviceItem);

					this.MainForm.ProgressForm_SetProgress(++progress);
				}

				FileTraceListener.WriteLineInfo("All AS Data Collection services have been started.");

				this.RefreshServicesInformation(false);
			}, null);
		}

		/// <summary>
		/// Mirrors StartService: it uses TakeResourceOffline for clustered services not already
		/// Offline, and a direct Stop when the service is neither stopped nor stop-pending. It
		/// waits without a timeout for Stopped and restarts the check timer on success.
		/// </summary>
		private void StopService(ServiceItem serviceItem)
		{
			ControlHelper.SetProperty(pnlServiceStatusButtons, "Enabled", false);
			try
			{
				var msg = string.Format("Stopping '{0}' service...", serviceItem.ServiceName);
				this.MainForm.ProgressForm_SetTextInRow2(msg);
				FileTraceListener.WriteLineInfo(msg);

				using (var service = new ServiceController(serviceItem.ServiceName,
														serviceItem.MachineName))
				{
					if (!string.IsNullOrEmpty(serviceItem.ServiceClusterResource))
					{
						var serviceOwner = serviceItem.ClusterOwner;
						// The same owner rule as StartService applies: an empty owner counts as
						// another node here, and the early return skips the wait.
						if (!string.Equals(serviceOwner, this.MainForm.ClusterMachineName, StringComparison.OrdinalIgnoreCase))
						{
							FileTraceListener.WriteLineInfo("Owner of the resource is a different node. Continue to the next service.", 
															serviceItem.ServiceClusterResource);
							return;
						}

						if (this.MainForm.ClusterManager != null)
						{
							var clusterResource = this.MainForm.ClusterManager.GetResource(serviceItem.ServiceClusterResource);
							if (clusterResource != null
								&& clusterResource.State != StateResources.Offline)
							{
								FileTraceListener.WriteLineInfo("Taking the cluster resource offline.");
								this.MainForm.ClusterManager.TakeResourceOffline(serviceItem.ServiceClusterResource);
							}
							else if (service.Status != ServiceControllerStatus.Stopped
								&& service.Status != ServiceControllerStatus.StopPending)
							{
								service.Stop();
							}
						}
					}
					else
					{
						// Standalone services are stopped without checking their current state.
						service.Stop();
					}

					service.WaitForStatus(ServiceControllerStatus.Stopped);
				}

				FileTraceListener.WriteLineInfo("'{0}' service has been stopped.", serviceItem.ServiceName);

				if (MainForm.CheckServicesTimerThread != null)
				{
					MainForm.CheckServicesTimerThread.RestartTimer();
				}
			}
			catch (Exception ex)
			{
				FileTraceListener.WriteLineException(ex.ToString());
				this.UpdateCurrentSelectedServiceInformation();
			}
		}

		/// <summary>
		/// Declining the confirmation resumes the timer and returns false. No worker starts and
		/// StopAllServicesCompleted is not raised.
		/// </summary>
		private bool StopAllServices(bool hideProgressFormOnCompletion = true)
		{
			if (this.MainForm.CheckServicesTimerThread != null)
			{
				this.MainForm.CheckServicesTimerThread.SuspendTimer();
			}

			DialogResult dialogResult;
			using (new CenterDialog(this.FindForm()))
			{
				dialogResult = MessageBox.Show(
					$"You are about to stop all AS Data Collection Services.{Environment.NewLine}Do you want to proceed?", 
					"Stop all services", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			}

			if (dialogResult != DialogResult.Yes)
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.CheckServicesTimerThread.ResumeTimer();
				}
				return false;
			}

			RefreshServicesInformation(false);

			var origCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			var msg = "Stopping all AS Data Collection services...";
			this.MainForm.ProgressForm_SetTextInRow1(msg);
			if (this.MainForm.ServiceItems.Count > 1)
			{
				this.MainForm.ProgressForm_ShowProgress(0, this.MainForm.ServiceItems.Count);
			}
			this.MainForm.ProgressForm_Show();

			FileTraceListener.WriteLineInfo(msg);

			var th = new WorkerThread("Stopping all AS Data Collection services");
			th.OnCompleted += delegate(WorkerThread workerThread)
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.CheckServicesTimerThread.ResumeTimer();
				}
						
				if (hideProgressFormOnCompletion)
				{
					this.MainForm.ProgressForm_Hide();
				}

				System.Windows.Forms.Cursor.Current = origCursor;

				if (this.StopAllServicesCompleted != null)
				{
					this.StopAllServicesCompleted(this, EventArgs.Empty);
				}
			};
			th.StartThread((state) =>
			{
				int progress = 0;
				foreach (var serviceItem in this.MainForm.ServiceItems)
				{
					this.StopService(serviceItem);

					this.MainForm.ProgressForm_SetProgress(++progress);
				}

				FileTraceListener.WriteLineInfo("All AS Data Collection services have been stopped.");

				// The refresh runs inside the worker, before OnCompleted raises
				// StopAllServicesCompleted.
				this.RefreshServicesInformation(false);
			}, null);
			return true;
		}

		/// <summary>
		/// Stops and then starts the service directly on the calling thread, blocking until both
		/// waits finish. The check timer is not suspended and cluster resources are not used.
		/// </summary>
		private void RestartService(ServiceItem serviceItem)
		{
			pnlServiceStatusButtons.Enabled = false;

			using (var service = new ServiceController(serviceItem.ServiceName,	serviceItem.MachineName))
			{
				service.Stop();
				service.WaitForStatus(ServiceControllerStatus.Stopped);

				service.Start();
				service.WaitForStatus(ServiceControllerStatus.Running);
			}

			// Re-enables the status panel only after both transitions have finished.
			if (!pnlServiceStatusButtons.Enabled)
				pnlServiceStatusButtons.Enabled = true;
		}

		/// <summary>
		/// Restart All is chained through the two private completion events: StopAllServices runs
		/// first, and only when its worker finishes does StartAllServices begin. Each handler
		/// unsubscribes itself, and a declined Stop All prompt unsubscribes the stop handler, so a
		/// later Start All or Stop All does not trigger the chain again.
		/// Both calls pass false so the progress form stays up between the two phases. The start
		/// handler hides it at the very end.
		/// </summary>
		private void RestartAllServices()
		{
			EventHandler onStopAllServiceCompleted = null;
			// The handler is declared as null first so the lambda can refer to itself when it
			// unsubscribes.
			onStopAllServiceCompleted = delegate(object s1, EventArgs e1)
			{
				EventHandler onStartAllServiceCompleted = null;
				onStartAllServiceCompleted = delegate(object s2, EventArgs e2)
				{
					this.MainForm.ProgressForm_Hide();
					this.StartAllServicesCompleted -= onStartAllServiceCompleted;
				};
				this.StartAllServicesCompleted += onStartAllServiceCompleted;

				// Start All begins from inside the Stop All completion callback, and so it runs on
				// whichever thread raises that callback.
				this.StartAllServices(false);
						
				this.StopAllServicesCompleted -= onStopAllServiceCompleted;
			};
			this.StopAllServicesCompleted += onStopAllServiceCompleted;

			// If the stop confirmation is declined, no completion event will come, so the handler
			// is removed here.
			if (!this.StopAllServices(false))
				this.StopAllServicesCompleted -= onStopAllServiceCompleted;
		}

		/// <summary>
		/// Pause and Resume share this toggle: a Running service is paused and a Paused one is
		/// continued, each with an unbounded wait. For any other state the panel is re-enabled
		/// straight away; otherwise it stays disabled until the next detail refresh re-enables it.
		/// </summary>
		private void PauseService(ServiceItem serviceItem)
		{
			pnlServiceStatusButtons.Enabled = false;

			using (var service = new ServiceController(serviceItem.ServiceName, serviceItem.MachineName))
			{
				if (service.Status == ServiceControllerStatus.Running)
				{
					service.Pause();
					service.WaitForStatus(ServiceControllerStatus.Paused);
				}
				else if (service.Status == ServiceControllerStatus.Paused)
				{
					service.Continue();
					service.WaitForStatus(ServiceControllerStatus.Running);
				}
				else
				{
					pnlServiceStatusButtons.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Public, so that other code can open the same modal properties dialog that a double-click
		/// opens.
		/// </summary>
		public void OpenPropertiesDialog(ServiceItem serviceItem)
		{
			using (new CenterDialog(this.FindForm()))
			{
				new Forms.ServicePropertiesDialog(this.MainForm, serviceItem).ShowDialog();
			}
		}

		public void RefreshServices()
		{
			// The wait cursor and the disabled Refresh button are restored in the finally block
			// even if the refresh throws.
			var origCursor = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			try
			{
				btnRefresh.Enabled = false;

				this.RefreshServicesInformation(true);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = origCursor;
				btnRefresh.Enabled = true;
			}
		}

		/// <summary>
		/// Callers pass false when more progress work follows, so the progress form stays open. The
		/// finally block hides it only when the flag is true, even after an exception.
		/// </summary>
		private void RefreshServicesInformation(bool hideProgressFormOnCompletion = true)
		{
			try
			{
				if (this.MainForm.CheckServicesTimerThread != null)
				{
					this.MainForm.ProgressForm_SetTextInRow1("Refreshing AS Data Collection Services Information...");
					this.MainForm.ProgressForm_Show();
					// The progress form and ExecuteOnce are used only when a check timer exists.
					// Cluster information is refreshed separately, whenever there is a
					// ClusterManager.
					this.MainForm.CheckServicesTimerThread.ExecuteOnce();
				}

				if (this.MainForm.ClusterManager != null)
				{
					this.MainForm.RefreshClusterInformation();
				}
			}
			finally
			{
				if (hideProgressFormOnCompletion)
				{
					this.MainForm.ProgressForm_Hide();
				}
			}
		}

		/// <summary>
		/// Holds the components created with this container, such as ctxGridMenu, so Dispose
		/// releases them.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Designer layout. Panel2 of the split container, which holds pnlResults, starts
		/// collapsed, so only pnlContent shows. The per-service Start, Stop, Pause, Restart and
		/// Uninstall buttons start disabled until a selection enables them. The Text values of the
		/// context-menu items must match the strings in ctxGridMenu_ItemClicked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.pnlContent = new System.Windows.Forms.Panel();
			this.btnRestartAll = new System.Windows.Forms.Button();
			this.btnRefresh = new System.Windows.Forms.Button();
			this.btnStopAll = new System.Windows.Forms.Button();
			this.btnStartAll = new System.Windows.Forms.Button();
			this.btnUninstallAll = new System.Windows.Forms.Button();
			this.grdServices = new System.Windows.Forms.DataGridView();
			this.btnInstallAll = new System.Windows.Forms.Button();
			this.panel4 = new System.Windows.Forms.Panel();
			this.pbxProgressWait = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pnlServiceStatusButtons = new System.Windows.Forms.Panel();
			this.btnPauseService = new System.Windows.Forms.Button();
			this.btnStartService = new System.Windows.Forms.Button();
			this.btnRestartService = new System.Windows.Forms.Button();
			this.btnStopService = new System.Windows.Forms.Button();
			this.btnProperties = new System.Windows.Forms.Button();
			this.btnOpenServicesConsole = new System.Windows.Forms.Button();
			this.label11 = new System.Windows.Forms.Label();
			this.btnOpenLogFile = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtServicePort = new System.Windows.Forms.Label();
			this.btnOpenRunningFolder = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.txtServiceVersion = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.txtServiceStatus = new System.Windows.Forms.Label();
			this.txtServiceName = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.pbxServiceStatus = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.txtServiceLogonUser = new System.Windows.Forms.Label();
			this.btnUninstallService = new System.Windows.Forms.Button();
			this.txtServiceFolder = new System.Windows.Forms.TextBox();
			this.txtServiceStartupType = new System.Windows.Forms.Label();
			this.btnInstallService = new System.Windows.Forms.Button();
			this.lblClusterHostInfo = new System.Windows.Forms.Label();
			this.pnlResults = new System.Windows.Forms.Panel();
			this.ctxGridMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsInstallAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsUninstallAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsStartAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsStopAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsRestartAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
			this.tsRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
			this.tsInstall = new System.Windows.Forms.ToolStripMenuItem();
			this.tsUninstall = new System.Windows.Forms.ToolStripMenuItem();
			this.tsStart = new System.Windows.Forms.ToolStripMenuItem();
			this.tsStop = new System.Windows.Forms.ToolStripMenuItem();
			this.tsPause = new System.Windows.Forms.ToolStripMenuItem();
			this.tsRestart = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
			this.tsProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.pnlContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grdServices)).BeginInit();
			this.panel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxProgressWait)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.pnlServiceStatusButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxServiceStatus)).BeginInit();
			this.ctxGridMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.IsSplitterFixed = true;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer.Panel1.Controls.Add(this.pnlContent);
			this.splitContainer.Panel2.Controls.Add(this.pnlResults);
			this.splitContainer.Panel2Collapsed = true;
			this.splitContainer.Panel2MinSize = 0;
			this.splitContainer.Size = new System.Drawing.Size(700, 350);
			this.splitContainer.SplitterDistance = 350;
			this.splitContainer.TabIndex = 1;
			// 
			// pnlContent
			// 
			this.pnlContent.AutoScroll = true;
			this.pnlContent.BackColor = System.Drawing.Color.White;
			this.pnlContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlContent.Controls.Add(this.btnRestartAll);
			this.pnlContent.Controls.Add(this.btnRefresh);
			this.pnlContent.Controls.Add(this.btnStopAll);
			this.pnlContent.Controls.Add(this.btnStartAll);
			this.pnlContent.Controls.Add(this.btnUninstallAll);
			this.pnlContent.Controls.Add(this.grdServices);
			this.pnlContent.Controls.Add(this.btnInstallAll);
			this.pnlContent.Controls.Add(this.panel4);
			this.pnlContent.Controls.Add(this.groupBox1);
			this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContent.Location = new System.Drawing.Point(0, 0);
			this.pnlContent.Margin = new System.Windows.Forms.Padding(0);
			this.pnlContent.Name = "pnlContent";
			this.pnlContent.Size = new System.Drawing.Size(700, 350);
			this.pnlContent.TabIndex = 0;
			// 
			// btnRestartAll
			// 
			this.btnRestartAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRestartAll.Location = new System.Drawing.Point(587, 147);
			this.btnRestartAll.Name = "btnRestartAll";
			this.btnRestartAll.Size = new System.Drawing.Size(90, 23);
			this.btnRestartAll.TabIndex = 6;
			this.btnRestartAll.Text = "Restart All";
			this.btnRestartAll.UseVisualStyleBackColor = true;
			this.btnRestartAll.Click += new System.EventHandler(this.btnRestartAll_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRefresh.Location = new System.Drawing.Point(587, 158);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(90, 23);
			this.btnRefresh.TabIndex = 5;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.UseVisualStyleBackColor = true;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// btnStopAll
			// 
			this.btnStopAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnStopAll.Location = new System.Drawing.Point(587, 121);
			this.btnStopAll.Name = "btnStopAll";
			this.btnStopAll.Size = new System.Drawing.Size(90, 23);
			this.btnStopAll.TabIndex = 4;
			this.btnStopAll.Text = "Stop All";
			this.btnStopAll.UseVisualStyleBackColor = true;
			this.btnStopAll.Click += new System.EventHandler(this.btnStopAll_Click);
			// 
			// btnStartAll
			// 
			this.btnStartAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnStartAll.Location = new System.Drawing.Point(587, 95);
			this.btnStartAll.Name = "btnStartAll";
			this.btnStartAll.Size = new System.Drawing.Size(90, 23);
			this.btnStartAll.TabIndex = 3;
			this.btnStartAll.Text = "Start All";
			this.btnStartAll.UseVisualStyleBackColor = true;
			this.btnStartAll.Click += new System.EventHandler(this.btnStartAll_Click);
			// 
			// btnUninstallAll
			// 
			this.btnUninstallAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnUninstallAll.Location = new System.Drawing.Point(587, 57);
			this.btnUninstallAll.Name = "btnUninstallAll";
			this.btnUninstallAll.Size = new System.Drawing.Size(90, 23);
			this.btnUninstallAll.TabIndex = 2;
			this.btnUninstallAll.Text = "Uninstall All";
			this.btnUninstallAll.UseVisualStyleBackColor = true;
			this.btnUninstallAll.Click += new System.EventHandler(this.btnUninstallAllServices_Click);
			// 
			// grdServices
			// 
			this.grdServices.AllowUserToAddRows = false;
			this.grdServices.AllowUserToDeleteRows = false;
			this.grdServices.AllowUserToResizeRows = false;
			this.grdServices.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.grdServices.BackgroundColor = System.Drawing.Color.White;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.grdServices.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.grdServices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.LightSkyBlue;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.Black;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.grdServices.DefaultCellStyle = dataGridViewCellStyle2;
			this.grdServices.Location = new System.Drawing.Point(8, 31);
			this.grdServices.MultiSelect = false;
			this.grdServices.Name = "grdServices";
			this.grdServices.ReadOnly = true;
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.grdServices.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.grdServices.RowHeadersVisible = false;
			dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(226)))), ((int)(((byte)(175)))));
			this.grdServices.RowsDefaultCellStyle = dataGridViewCellStyle4;
			this.grdServices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.grdServices.ShowEditingIcon = false;
			this.grdServices.Size = new System.Drawing.Size(567, 149);
			this.grdServices.TabIndex = 0;
			this.grdServices.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grdServices_CellFormatting);
			this.grdServices.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.grdServices_CellMouseClick);
			this.grdServices.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.grdServices_CellMouseDoubleClick);
			this.grdServices.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.grdServices_DataError);
			this.grdServices.SelectionChanged += new System.EventHandler(this.grdServices_SelectionChanged);
			// 
			// btnInstallAll
			// 
			this.btnInstallAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInstallAll.Location = new System.Drawing.Point(587, 31);
			this.btnInstallAll.Name = "btnInstallAll";
			this.btnInstallAll.Size = new System.Drawing.Size(90, 23);
			this.btnInstallAll.TabIndex = 1;
			this.btnInstallAll.Text = "Install All";
			this.btnInstallAll.UseVisualStyleBackColor = true;
			this.btnInstallAll.Click += new System.EventHandler(this.btnInstallAllServices_Click);
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.Color.LightGray;
			this.panel4.Controls.Add(this.pbxProgressWait);
			this.panel4.Controls.Add(this.pictureBox4);
			this.panel4.Controls.Add(this.label9);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(698, 25);
			this.panel4.TabIndex = 0;
			// 
			// pbxProgressWait
			// 
			this.pbxProgressWait.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pbxProgressWait.Image = SharedResourcesAdmin.ProgressWait;
			this.pbxProgressWait.Location = new System.Drawing.Point(671, 5);
			this.pbxProgressWait.Margin = new System.Windows.Forms.Padding(0);
			this.pbxProgressWait.Name = "pbxProgressWait";
			this.pbxProgressWait.Size = new System.Drawing.Size(16, 16);
			this.pbxProgressWait.TabIndex = 2;
			this.pbxProgressWait.TabStop = false;
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = SharedResourcesAdmin.AsService16x16;
			this.pictureBox4.Location = new System.Drawing.Point(6, 5);
			this.pictureBox4.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.Size = new System.Drawing.Size(16, 16);
			this.pictureBox4.TabIndex = 1;
			this.pictureBox4.TabStop = false;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.BackColor = System.Drawing.Color.Transparent;
			this.label9.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label9.Location = new System.Drawing.Point(26, 5);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(178, 14);
			this.label9.TabIndex = 0;
			this.label9.Text = "AS Data Collection Services";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.pnlServiceStatusButtons);
			this.groupBox1.Controls.Add(this.btnProperties);
			this.groupBox1.Controls.Add(this.btnOpenServicesConsole);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.btnOpenLogFile);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtServicePort);
			this.groupBox1.Controls.Add(this.btnOpenRunningFolder);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.txtServiceVersion);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.txtServiceStatus);
			this.groupBox1.Controls.Add(this.txtServiceName);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.pbxServiceStatus);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.txtServiceLogonUser);
			this.groupBox1.Controls.Add(this.btnUninstallService);
			this.groupBox1.Controls.Add(this.txtServiceFolder);
			this.groupBox1.Controls.Add(this.txtServiceStartupType);
			this.groupBox1.Controls.Add(this.btnInstallService);
			this.groupBox1.Controls.Add(this.lblClusterHostInfo);
			this.groupBox1.Location = new System.Drawing.Point(8, 186);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(676, 159);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Currently Selected Service Information";
			// 
			// pnlServiceStatusButtons
			// 
			this.pnlServiceStatusButtons.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlServiceStatusButtons.Controls.Add(this.btnPauseService);
			this.pnlServiceStatusButtons.Controls.Add(this.btnStartService);
			this.pnlServiceStatusButtons.Controls.Add(this.btnRestartService);
			this.pnlServiceStatusButtons.Controls.Add(this.btnStopService);
			this.pnlServiceStatusButtons.Location = new System.Drawing.Point(580, 59);
			this.pnlServiceStatusButtons.Name = "pnlServiceStatusButtons";
			this.pnlServiceStatusButtons.Size = new System.Drawing.Size(93, 100);
			this.pnlServiceStatusButtons.TabIndex = 36;
			// 
			// btnPauseService
			// 
			this.btnPauseService.Enabled = false;
			this.btnPauseService.Location = new System.Drawing.Point(0, 49);
			this.btnPauseService.Name = "btnPauseService";
			this.btnPauseService.Size = new System.Drawing.Size(90, 21);
			this.btnPauseService.TabIndex = 36;
			this.btnPauseService.Text = "Pause";
			this.btnPauseService.UseVisualStyleBackColor = true;
			this.btnPauseService.Click += new System.EventHandler(this.btnPauseService_Click);
			// 
			// btnStartService
			// 
			this.btnStartService.Enabled = false;
			this.btnStartService.Location = new System.Drawing.Point(0, 3);
			this.btnStartService.Name = "btnStartService";
			this.btnStartService.Size = new System.Drawing.Size(90, 21);
			this.btnStartService.TabIndex = 33;
			this.btnStartService.Text = "Start";
			this.btnStartService.UseVisualStyleBackColor = true;
			this.btnStartService.Click += new System.EventHandler(this.btnStartService_Click);
			// 
			// btnRestartService
			// 
			this.btnRestartService.Enabled = false;
			this.btnRestartService.Location = new System.Drawing.Point(0, 72);
			this.btnRestartService.Name = "btnRestartService";
			this.btnRestartService.Size = new System.Drawing.Size(90, 21);
			this.btnRestartService.TabIndex = 35;
			this.btnRestartService.Text = "Restart";
			this.btnRestartService.UseVisualStyleBackColor = true;
			this.btnRestartService.Click += new System.EventHandler(this.btnRestartService_Click);
			// 
			// btnStopService
			// 
			this.btnStopService.Enabled = false;
			this.btnStopService.Location = new System.Drawing.Point(0, 26);
			this.btnStopService.Name = "btnStopService";
			this.btnStopService.Size = new System.Drawing.Size(90, 21);
			this.btnStopService.TabIndex = 34;
			this.btnStopService.Text = "Stop";
			this.btnStopService.UseVisualStyleBackColor = true;
			this.btnStopService.Click += new System.EventHandler(this.btnStopService_Click);
			// 
			// btnProperties
			// 
			this.btnProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnProperties.Location = new System.Drawing.Point(482, 12);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(90, 21);
			this.btnProperties.TabIndex = 3;
			this.btnProperties.Text = "Properties";
			this.btnProperties.UseVisualStyleBackColor = true;
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// btnOpenServicesConsole
			// 
			this.btnOpenServicesConsole.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenServicesConsole.Image = SharedResourcesAdmin.MsServices16x16;
			this.btnOpenServicesConsole.Location = new System.Drawing.Point(548, 128);
			this.btnOpenServicesConsole.Name = "btnOpenServicesConsole";
			this.btnOpenServicesConsole.Size = new System.Drawing.Size(24, 23);
			this.btnOpenServicesConsole.TabIndex = 32;
			this.btnOpenServicesConsole.UseVisualStyleBackColor = true;
			this.btnOpenServicesConsole.Click += new System.EventHandler(this.btnOpenServicesConsole_Click);
			// 
			// label11
			// 
			this.label11.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(500, 133);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(51, 13);
			this.label11.TabIndex = 31;
			this.label11.Text = "Services:";
			// 
			// btnOpenLogFile
			// 
			this.btnOpenLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenLogFile.Image = SharedResourcesAdmin.TextBlock;
			this.btnOpenLogFile.Location = new System.Drawing.Point(476, 128);
			this.btnOpenLogFile.Name = "btnOpenLogFile";
			this.btnOpenLogFile.Size = new System.Drawing.Size(24, 23);
			this.btnOpenLogFile.TabIndex = 29;
			this.btnOpenLogFile.UseVisualStyleBackColor = true;
			this.btnOpenLogFile.Click += new System.EventHandler(this.btnOpenLogFile_Click);
			// 
			// label2
			// 
			this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(431, 133);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(47, 13);
			this.label2.TabIndex = 30;
			this.label2.Text = "Log File:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(48, 76);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 13);
			this.label1.TabIndex = 28;
			this.label1.Text = "Port:";
			// 
			// txtServicePort
			// 
			this.txtServicePort.Location = new System.Drawing.Point(83, 76);
			this.txtServicePort.Name = "txtServicePort";
			this.txtServicePort.Size = new System.Drawing.Size(81, 13);
			this.txtServicePort.TabIndex = 27;
			// 
			// btnOpenRunningFolder
			// 
			this.btnOpenRunningFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenRunningFolder.Image = SharedResourcesAdmin.OpenFolderAction;
			this.btnOpenRunningFolder.Location = new System.Drawing.Point(405, 128);
			this.btnOpenRunningFolder.Name = "btnOpenRunningFolder";
			this.btnOpenRunningFolder.Size = new System.Drawing.Size(24, 23);
			this.btnOpenRunningFolder.TabIndex = 26;
			this.btnOpenRunningFolder.UseVisualStyleBackColor = true;
			this.btnOpenRunningFolder.Click += new System.EventHandler(this.btnOpenRunningFolder_Click);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(32, 57);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(45, 13);
			this.label10.TabIndex = 23;
			this.label10.Text = "Version:";
			// 
			// txtServiceVersion
			// 
			this.txtServiceVersion.Location = new System.Drawing.Point(83, 57);
			this.txtServiceVersion.Name = "txtServiceVersion";
			this.txtServiceVersion.Size = new System.Drawing.Size(81, 13);
			this.txtServiceVersion.TabIndex = 3;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(37, 38);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(40, 13);
			this.label6.TabIndex = 0;
			this.label6.Text = "Status:";
			// 
			// txtServiceStatus
			// 
			this.txtServiceStatus.Location = new System.Drawing.Point(103, 38);
			this.txtServiceStatus.Name = "txtServiceStatus";
			this.txtServiceStatus.Size = new System.Drawing.Size(67, 13);
			this.txtServiceStatus.TabIndex = 1;
			this.txtServiceStatus.Text = "Not installed";
			// 
			// txtServiceName
			// 
			this.txtServiceName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtServiceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.txtServiceName.Location = new System.Drawing.Point(83, 19);
			this.txtServiceName.Name = "txtServiceName";
			this.txtServiceName.Size = new System.Drawing.Size(418, 13);
			this.txtServiceName.TabIndex = 2;
			this.txtServiceName.Text = "AS Data Collection Service";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(6, 95);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(71, 13);
			this.label5.TabIndex = 15;
			this.label5.Text = "Startup Type:";
			// 
			// pbxServiceStatus
			// 
			this.pbxServiceStatus.Location = new System.Drawing.Point(83, 38);
			this.pbxServiceStatus.Name = "pbxServiceStatus";
			this.pbxServiceStatus.Size = new System.Drawing.Size(16, 16);
			this.pbxServiceStatus.TabIndex = 21;
			this.pbxServiceStatus.TabStop = false;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(39, 19);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(38, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "Name:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(38, 133);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(39, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Folder:";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(12, 114);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(65, 13);
			this.label7.TabIndex = 16;
			this.label7.Text = "Logon User:";
			// 
			// txtServiceLogonUser
			// 
			this.txtServiceLogonUser.Location = new System.Drawing.Point(83, 114);
			this.txtServiceLogonUser.Name = "txtServiceLogonUser";
			this.txtServiceLogonUser.Size = new System.Drawing.Size(321, 13);
			this.txtServiceLogonUser.TabIndex = 5;
			// 
			// btnUninstallService
			// 
			this.btnUninstallService.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnUninstallService.Enabled = false;
			this.btnUninstallService.Location = new System.Drawing.Point(580, 34);
			this.btnUninstallService.Name = "btnUninstallService";
			this.btnUninstallService.Size = new System.Drawing.Size(90, 21);
			this.btnUninstallService.TabIndex = 1;
			this.btnUninstallService.Text = "Uninstall";
			this.btnUninstallService.UseVisualStyleBackColor = true;
			this.btnUninstallService.Click += new System.EventHandler(this.btnUninstallService_Click);
			// 
			// txtServiceFolder
			// 
			this.txtServiceFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtServiceFolder.Location = new System.Drawing.Point(83, 130);
			this.txtServiceFolder.Name = "txtServiceFolder";
			this.txtServiceFolder.ReadOnly = true;
			this.txtServiceFolder.Size = new System.Drawing.Size(320, 20);
			this.txtServiceFolder.TabIndex = 6;
			// 
			// txtServiceStartupType
			// 
			this.txtServiceStartupType.Location = new System.Drawing.Point(83, 95);
			this.txtServiceStartupType.Name = "txtServiceStartupType";
			this.txtServiceStartupType.Size = new System.Drawing.Size(116, 13);
			this.txtServiceStartupType.TabIndex = 4;
			// 
			// btnInstallService
			// 
			this.btnInstallService.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInstallService.Location = new System.Drawing.Point(580, 12);
			this.btnInstallService.Name = "btnInstallService";
			this.btnInstallService.Size = new System.Drawing.Size(90, 21);
			this.btnInstallService.TabIndex = 0;
			this.btnInstallService.Text = "Install";
			this.btnInstallService.UseVisualStyleBackColor = true;
			this.btnInstallService.Click += new System.EventHandler(this.btnInstallService_Click);
			// 
			// lblClusterHostInfo
			// 
			this.lblClusterHostInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lblClusterHostInfo.ForeColor = System.Drawing.Color.DarkRed;
			this.lblClusterHostInfo.Location = new System.Drawing.Point(176, 38);
			this.lblClusterHostInfo.Name = "lblClusterHostInfo";
			this.lblClusterHostInfo.Size = new System.Drawing.Size(391, 73);
			this.lblClusterHostInfo.TabIndex = 24;
			this.lblClusterHostInfo.Text = "label2";
			this.lblClusterHostInfo.Visible = false;
			// 
			// pnlResults
			// 
			this.pnlResults.BackColor = System.Drawing.Color.White;
			this.pnlResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlResults.Location = new System.Drawing.Point(0, 0);
			this.pnlResults.Name = "pnlResults";
			this.pnlResults.Padding = new System.Windows.Forms.Padding(1);
			this.pnlResults.Size = new System.Drawing.Size(150, 46);
			this.pnlResults.TabIndex = 0;
			// 
			// ctxGridMenu
			// 
			this.ctxGridMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsInstallAll,
			this.tsUninstallAll,
			this.tsStartAll,
			this.tsStopAll,
			this.tsRestartAll,
			this.toolStripSeparator16,
			this.tsRefresh,
			this.toolStripSeparator17,
			this.tsInstall,
			this.tsUninstall,
			this.tsStart,
			this.tsStop,
			this.tsPause,
			this.tsRestart,
			this.toolStripSeparator18,
			this.tsProperties});
			this.ctxGridMenu.Name = "ctxGridMenu";
			this.ctxGridMenu.Size = new System.Drawing.Size(153, 330);
			this.ctxGridMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ctxGridMenu_ItemClicked);
			// 
			// tsInstallAll
			// 
			this.tsInstallAll.Name = "tsInstallAll";
			this.tsInstallAll.Size = new System.Drawing.Size(152, 22);
			this.tsInstallAll.Text = "Install All";
			// 
			// tsUninstallAll
			// 
			this.tsUninstallAll.Name = "tsUninstallAll";
			this.tsUninstallAll.Size = new System.Drawing.Size(152, 22);
			this.tsUninstallAll.Text = "Uninstall All";
			// 
			// tsStartAll
			// 
			this.tsStartAll.Name = "tsStartAll";
			this.tsStartAll.Size = new System.Drawing.Size(152, 22);
			this.tsStartAll.Text = "Start All";
			// 
			// tsStopAll
			// 
			this.tsStopAll.Name = "tsStopAll";
			this.tsStopAll.Size = new System.Drawing.Size(152, 22);
			this.tsStopAll.Text = "Stop All";
			// 
			// tsRestartAll
			// 
			this.tsRestartAll.Name = "tsRestartAll";
			this.tsRestartAll.Size = new System.Drawing.Size(152, 22);
			this.tsRestartAll.Text = "Restart All";
			// 
			// toolStripSeparator16
			// 
			this.toolStripSeparator16.Name = "toolStripSeparator16";
			this.toolStripSeparator16.Size = new System.Drawing.Size(149, 6);
			// 
			// tsRefresh
			// 
			this.tsRefresh.Name = "tsRefresh";
			this.tsRefresh.Size = new System.Drawing.Size(152, 22);
			this.tsRefresh.Text = "Refresh";
			// 
			// toolStripSeparator17
			// 
			this.toolStripSeparator17.Name = "toolStripSeparator17";
			this.toolStripSeparator17.Size = new System.Drawing.Size(149, 6);
			// 
			// tsInstall
			// 
			this.tsInstall.Name = "tsInstall";
			this.tsInstall.Size = new System.Drawing.Size(152, 22);
			this.tsInstall.Text = "Install";
			// 
			// tsUninstall
			// 
			this.tsUninstall.Name = "tsUninstall";
			this.tsUninstall.Size = new System.Drawing.Size(152, 22);
			this.tsUninstall.Text = "Uninstall";
			// 
			// tsStart
			// 
			this.tsStart.Name = "tsStart";
			this.tsStart.Size = new System.Drawing.Size(152, 22);
			this.tsStart.Text = "Start";
			// 
			// tsStop
			// 
			this.tsStop.Name = "tsStop";
			this.tsStop.Size = new System.Drawing.Size(152, 22);
			this.tsStop.Text = "Stop";
			// 
			// tsPause
			// 
			this.tsPause.Name = "tsPause";
			this.tsPause.Size = new System.Drawing.Size(152, 22);
			this.tsPause.Text = "Pause";
			// 
			// tsRestart
			// 
			this.tsRestart.Name = "tsRestart";
			this.tsRestart.Size = new System.Drawing.Size(152, 22);
			this.tsRestart.Text = "Restart";
			// 
			// toolStripSeparator18
			// 
			this.toolStripSeparator18.Name = "toolStripSeparator18";
			this.toolStripSeparator18.Size = new System.Drawing.Size(149, 6);
			// 
			// tsProperties
			// 
			this.tsProperties.Name = "tsProperties";
			this.tsProperties.Size = new System.Drawing.Size(152, 22);
			this.tsProperties.Text = "Properties";
			// 
			// ServicesUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "ServicesUserControl";
			this.Size = new System.Drawing.Size(700, 350);
			this.Load += new System.EventHandler(this.ServicesUserControl_Load);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.pnlContent.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grdServices)).EndInit();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbxProgressWait)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.pnlServiceStatusButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbxServiceStatus)).EndInit();
			this.ctxGridMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.Panel pnlContent;
		private System.Windows.Forms.Panel pnlResults;
		private System.Windows.Forms.Button btnUninstallAll;
		private System.Windows.Forms.Button btnInstallAll;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.PictureBox pbxServiceStatus;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label txtServiceLogonUser;
		/// <summary>
		/// A read-only TextBox, so the path can be selected and copied. Its Text, not the bound
		/// item, is what the folder and log-file buttons read.
		/// </summary>
		private System.Windows.Forms.TextBox txtServiceFolder;
		private System.Windows.Forms.Button btnInstallService;
		private System.Windows.Forms.Label txtServiceStartupType;
		private System.Windows.Forms.Button btnUninstallService;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label txtServiceName;
		private System.Windows.Forms.Label txtServiceStatus;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Label label9;
		/// <summary>
		/// Bound to _dataSource in Load. It is single-select and read-only, with full-row
		/// selection.
		/// </summary>
		private System.Windows.Forms.DataGridView grdServices;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label txtServiceVersion;
		/// <summary>
		/// Toggled only by the check timer's start and completion events.
		/// </summary>
		private System.Windows.Forms.PictureBox pbxProgressWait;
		private System.Windows.Forms.Button btnStopAll;
		private System.Windows.Forms.Button btnStartAll;
		/// <summary>
		/// Hidden unless the selected service's cluster owner is another node. It then shows the
		/// filled-in host message.
		/// </summary>
		private System.Windows.Forms.Label lblClusterHostInfo;
		private System.Windows.Forms.Button btnOpenRunningFolder;
		private System.Windows.Forms.Button btnRefresh;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label txtServicePort;
		private System.Windows.Forms.Button btnRestartAll;
		private System.Windows.Forms.Button btnOpenLogFile;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnOpenServicesConsole;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Button btnProperties;
		private System.Windows.Forms.Button btnRestartService;
		private System.Windows.Forms.Button btnStopService;
		private System.Windows.Forms.Button btnStartService;
		/// <summary>
		/// Holds Start, Stop, Pause and Restart. The operations disable it while they run, and the
		/// cluster-owner check in the detail refresh sets it back.
		/// </summary>
		private System.Windows.Forms.Panel pnlServiceStatusButtons;
		private System.Windows.Forms.Button btnPauseService;
		/// <summary>
		/// Its Tag carries the right-clicked ServiceItem from grdServices_CellMouseClick to
		/// ctxGridMenu_ItemClicked.
		/// </summary>
		private System.Windows.Forms.ContextMenuStrip ctxGridMenu;
		private System.Windows.Forms.ToolStripMenuItem tsInstallAll;
		private System.Windows.Forms.ToolStripMenuItem tsUninstallAll;
		private System.Windows.Forms.ToolStripMenuItem tsStartAll;
		private System.Windows.Forms.ToolStripMenuItem tsStopAll;
		private System.Windows.Forms.ToolStripMenuItem tsRestartAll;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
		private System.Windows.Forms.ToolStripMenuItem tsRefresh;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
		private System.Windows.Forms.ToolStripMenuItem tsInstall;
		private System.Windows.Forms.ToolStripMenuItem tsUninstall;
		private System.Windows.Forms.ToolStripMenuItem tsStart;
		private System.Windows.Forms.ToolStripMenuItem tsStop;
		/// <summary>
		/// Its Text alternates between "Pause" and "Resume" with the selected service's state, and
		/// the menu dispatch maps both texts to PauseService.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem tsPause;
		private System.Windows.Forms.ToolStripMenuItem tsRestart;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
		private System.Windows.Forms.ToolStripMenuItem tsProperties;
	}
}
