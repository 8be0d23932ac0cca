/*
 * Lists the analysis-server instances known to the main form, plus optionally every other server
 * in tblServers, with their license status in a grid, and lets the user request, import, paste,
 * export or delete a license for the selected one. Load defines the grid columns, then fills the
 * lists on a worker thread with LoadLicenses and binds the grid back on the UI thread. Request,
 * import and paste all end in ApplyLicense. It validates the text, stores it in tblConfiguration,
 * copies its attributes onto the item, writes a local XML file and shows that file in the browser
 * pane. Selecting a row also writes the item's license text to a file in the license folder and
 * displays it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using TeltaTia.Forms;
using TeltaTia.LicensingUtil;
using System.Xml;
using System.ComponentModel;
using System.Drawing;

#endregion

namespace TeltaTia
{
	public class LicensesUserControl : UserControlEx
	{
		/// <summary>
		/// Initialized when the type is first used, so MainForm.BaseFolder must already hold its
		/// final value by then. The static write helpers and the request dialog all build paths
		/// from this folder.
		/// </summary>
		public static string LicenseFolderPath = Path.Combine(MainForm.BaseFolder, "Licenses");
		/// <summary>
		/// Arguments are the server full name and a client or machine name. Callers replace
		/// backslashes with '#' so a named instance doesn't become a subfolder. For example,
		/// "SRV\INST" with client "PC1" gives "SRV#INST_PC1_License.xml".
		/// </summary>
		public static string LicenseFileNameTemplate = "{0}_{1}_License.xml";
		public static string RequestLicenseFileNameTemplate = "{0}_{1}_License_Request.xml";

		/// <summary>
		/// The list shown in the grid: the main form's items, plus the non-local items while the
		/// checkbox is checked. LoadLicenses clears and refills it in place; the field itself is
		/// never reassigned.
		/// </summary>
		ServiceItemsList ServiceItems = new ServiceItemsList();
		/// <summary>
		/// Servers from tblServers whose name matches no item in the main form's list. They are
		/// kept apart so the checkbox can add and remove them without querying again.
		/// </summary>
		List<ServiceItem> NonLocalServiceItems = new List<ServiceItem>();

		/// <summary>
		/// Its Current item is the selection that every button handler and SelectionChanged act on.
		/// Its event handlers are attached in Load and detached on handle destruction and on
		/// closing.
		/// </summary>
		BindingObservableListSource<ServiceItem> _dataSource = new BindingObservableListSource<ServiceItem>();

		#region Designer

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel pnlContent;
		private System.Windows.Forms.Panel pnlUpdateSettingsHeader;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.Panel pnlResults;
		private System.Windows.Forms.DataGridView grdServices;
		private System.Windows.Forms.WebBrowser webBrowser;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnOpenInNotepad;
		private System.Windows.Forms.Button btnOpenFolder;
		private System.Windows.Forms.Button btnExportLicense;
		private System.Windows.Forms.Button btnImportLicense;
		private System.Windows.Forms.Button btnRequestLicense;
		private System.Windows.Forms.CheckBox chkShowAllLicenses;
		private System.Windows.Forms.Button btnDeleteLicense;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button btnRefreshLicenses;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Button btnPasteLicense;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout: the top pane holds the grid and the action buttons, and the bottom pane holds
		/// the WebBrowser that shows the current license file, with Notepad and folder buttons. The
		/// event hookups here connect the handlers in this class.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.pnlContent = new System.Windows.Forms.Panel();
			this.btnPasteLicense = new System.Windows.Forms.Button();
			this.btnRefreshLicenses = new System.Windows.Forms.Button();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.btnDeleteLicense = new System.Windows.Forms.Button();
			this.chkShowAllLicenses = new System.Windows.Forms.CheckBox();
			this.btnRequestLicense = new System.Windows.Forms.Button();
			this.btnExportLicense = new System.Windows.Forms.Button();
			this.btnImportLicense = new System.Windows.Forms.Button();
			this.grdServices = new System.Windows.Forms.DataGridView();
			this.pnlUpdateSettingsHeader = new System.Windows.Forms.Panel();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label14 = new System.Windows.Forms.Label();
			this.pnlResults = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.btnOpenInNotepad = new System.Windows.Forms.Button();
			this.btnOpenFolder = new System.Windows.Forms.Button();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.pnlContent.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grdServices)).BeginInit();
			this.pnlUpdateSettingsHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.pnlResults.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitContainer.Panel1.BackColor = System.Drawing.Color.White;
			this.splitContainer.Panel1.Controls.Add(this.pnlContent);
			this.splitContainer.Panel2.Controls.Add(this.pnlResults);
			this.splitContainer.Size = new System.Drawing.Size(700, 350);
			this.splitContainer.SplitterDistance = 199;
			this.splitContainer.TabIndex = 3;
			// 
			// pnlContent
			// 
			this.pnlContent.AutoScroll = true;
			this.pnlContent.BackColor = System.Drawing.Color.White;
			this.pnlContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlContent.Controls.Add(this.btnPasteLicense);
			this.pnlContent.Controls.Add(this.btnRefreshLicenses);
			this.pnlContent.Controls.Add(this.pictureBox2);
			this.pnlContent.Controls.Add(this.pictureBox1);
			this.pnlContent.Controls.Add(this.btnDeleteLicense);
			this.pnlContent.Controls.Add(this.chkShowAllLicenses);
			this.pnlContent.Controls.Add(this.btnRequestLicense);
			this.pnlContent.Controls.Add(this.btnExportLicense);
			this.pnlContent.Controls.Add(this.btnImportLicense);
			this.pnlContent.Controls.Add(this.grdServices);
			this.pnlContent.Controls.Add(this.pnlUpdateSettingsHeader);
			this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlContent.Location = new System.Drawing.Point(0, 0);
			this.pnlContent.Name = "pnlContent";
			this.pnlContent.Size = new System.Drawing.Size(700, 199);
			this.pnlContent.TabIndex = 0;
			// 
			// btnPasteLicense
			// 
			this.btnPasteLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPasteLicense.Location = new System.Drawing.Point(596, 139);
			this.btnPasteLicense.Name = "btnPasteLicense";
			this.btnPasteLicense.Size = new System.Drawing.Size(99, 23);
			this.btnPasteLicense.TabIndex = 5;
			this.btnPasteLicense.Text = "Paste License";
			this.btnPasteLicense.UseVisualStyleBackColor = true;
			this.btnPasteLicense.Click += new System.EventHandler(this.btnPasteLicense_Click);
			// 
			// btnRefreshLicenses
			// 
			this.btnRefreshLicenses.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRefreshLicenses.Location = new System.Drawing.Point(596, 169);
			this.btnRefreshLicenses.Name = "btnRefreshLicenses";
			this.btnRefreshLicenses.Size = new System.Drawing.Size(99, 23);
			this.btnRefreshLicenses.TabIndex = 6;
			this.btnRefreshLicenses.Text = "Refresh Licenses";
			this.btnRefreshLicenses.UseVisualStyleBackColor = true;
			this.btnRefreshLicenses.Click += new System.EventHandler(this.btnRefreshLicenses_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Location = new System.Drawing.Point(596, 165);
			this.pictureBox2.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(100, 1);
			this.pictureBox2.TabIndex = 19;
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Location = new System.Drawing.Point(596, 83);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(100, 1);
			this.pictureBox1.TabIndex = 18;
			this.pictureBox1.TabStop = false;
			// 
			// btnDeleteLicense
			// 
			this.btnDeleteLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteLicense.Location = new System.Drawing.Point(596, 57);
			this.btnDeleteLicense.Name = "btnDeleteLicense";
			this.btnDeleteLicense.Size = new System.Drawing.Size(99, 23);
			this.btnDeleteLicense.TabIndex = 2;
			this.btnDeleteLicense.Text = "Delete License";
			this.btnDeleteLicense.UseVisualStyleBackColor = true;
			this.btnDeleteLicense.Click += new System.EventHandler(this.btnDeleteLicense_Click);
			// 
			// chkShowAllLicenses
			// 
			this.chkShowAllLicenses.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkShowAllLicenses.AutoSize = true;
			this.chkShowAllLicenses.Location = new System.Drawing.Point(7, 177);
			this.chkShowAllLicenses.Name = "chkShowAllLicenses";
			this.chkShowAllLicenses.Size = new System.Drawing.Size(311, 17);
			this.chkShowAllLicenses.TabIndex = 17;
			this.chkShowAllLicenses.Text = "Show All Licenses in the database (not only for this machine)";
			this.chkShowAllLicenses.UseVisualStyleBackColor = true;
			this.chkShowAllLicenses.CheckedChanged += new System.EventHandler(this.chkShowAllLicenses_CheckedChanged);
			// 
			// btnRequestLicense
			// 
			this.btnRequestLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRequestLicense.Location = new System.Drawing.Point(596, 31);
			this.btnRequestLicense.Name = "btnRequestLicense";
			this.btnRequestLicense.Size = new System.Drawing.Size(99, 23);
			this.btnRequestLicense.TabIndex = 1;
			this.btnRequestLicense.Text = "Request License";
			this.btnRequestLicense.UseVisualStyleBackColor = true;
			this.btnRequestLicense.Click += new System.EventHandler(this.btnRequestLicense_Click);
			// 
			// btnExportLicense
			// 
			this.btnExportLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnExportLicense.Location = new System.Drawing.Point(596, 113);
			this.btnExportLicense.Name = "btnExportLicense";
			this.btnExportLicense.Size = new System.Drawing.Size(99, 23);
			this.btnExportLicense.TabIndex = 4;
			this.btnExportLicense.Text = "Export License";
			this.btnExportLicense.UseVisualStyleBackColor = true;
			this.btnExportLicense.Click += new System.EventHandler(this.btnExportLicense_Click);
			// 
			// btnImportLicense
			// 
			this.btnImportLicense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnImportLicense.Location = new System.Drawing.Point(596, 87);
			this.btnImportLicense.Name = "btnImportLicense";
			this.btnImportLicense.Size = new System.Drawing.Size(99, 23);
			this.btnImportLicense.TabIndex = 3;
			this.btnImportLicense.Text = "Import License";
			this.btnImportLicense.UseVisualStyleBackColor = true;
			this.btnImportLicense.Click += new System.EventHandler(this.btnImportLicense_Click);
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
			this.grdServices.Location = new System.Drawing.Point(6, 31);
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
			this.grdServices.Size = new System.Drawing.Size(584, 144);
			this.grdServices.TabIndex = 0;
			this.grdServices.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.grdServices_CellFormatting);
			this.grdServices.SelectionChanged += new System.EventHandler(this.grdServices_SelectionChanged);
			// 
			// pnlUpdateSettingsHeader
			// 
			this.pnlUpdateSettingsHeader.BackColor = System.Drawing.Color.LightGray;
			this.pnlUpdateSettingsHeader.Controls.Add(this.pictureBox3);
			this.pnlUpdateSettingsHeader.Controls.Add(this.label14);
			this.pnlUpdateSettingsHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlUpdateSettingsHeader.Location = new System.Drawing.Point(0, 0);
			this.pnlUpdateSettingsHeader.Name = "pnlUpdateSettingsHeader";
			this.pnlUpdateSettingsHeader.Size = new System.Drawing.Size(698, 25);
			this.pnlUpdateSettingsHeader.TabIndex = 5;
			// 
			// pictureBox3
			// 
			this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox3.Image = SharedResourcesAdmin.License16x16;
			this.pictureBox3.Location = new System.Drawing.Point(6, 5);
			this.pictureBox3.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(16, 16);
			this.pictureBox3.TabIndex = 1;
			this.pictureBox3.TabStop = false;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.BackColor = System.Drawing.Color.Transparent;
			this.label14.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label14.Location = new System.Drawing.Point(26, 5);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(61, 14);
			this.label14.TabIndex = 0;
			this.label14.Text = "Licenses";
			// 
			// pnlResults
			// 
			this.pnlResults.BackColor = System.Drawing.Color.White;
			this.pnlResults.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlResults.Controls.Add(this.panel1);
			this.pnlResults.Controls.Add(this.btnOpenInNotepad);
			this.pnlResults.Controls.Add(this.btnOpenFolder);
			this.pnlResults.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlResults.Location = new System.Drawing.Point(0, 0);
			this.pnlResults.Margin = new System.Windows.Forms.Padding(0);
			this.pnlResults.Name = "pnlResults";
			this.pnlResults.Padding = new System.Windows.Forms.Padding(1);
			this.pnlResults.Size = new System.Drawing.Size(700, 147);
			this.pnlResults.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.webBrowser);
			this.panel1.Location = new System.Drawing.Point(7, 4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(584, 135);
			this.panel1.TabIndex = 16;
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.Margin = new System.Windows.Forms.Padding(0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(582, 133);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
			// 
			// btnOpenInNotepad
			// 
			this.btnOpenInNotepad.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenInNotepad.Location = new System.Drawing.Point(596, 87);
			this.btnOpenInNotepad.Name = "btnOpenInNotepad";
			this.btnOpenInNotepad.Size = new System.Drawing.Size(99, 23);
			this.btnOpenInNotepad.TabIndex = 4;
			this.btnOpenInNotepad.Text = "Open in Notepad";
			this.btnOpenInNotepad.UseVisualStyleBackColor = true;
			this.btnOpenInNotepad.Click += new System.EventHandler(this.btnOpenInNotepad_Click);
			// 
			// btnOpenFolder
			// 
			this.btnOpenFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpenFolder.Location = new System.Drawing.Point(596, 116);
			this.btnOpenFolder.Name = "btnOpenFolder";
			this.btnOpenFolder.Size = new System.Drawing.Size(99, 23);
			this.btnOpenFolder.TabIndex = 5;
			this.btnOpenFolder.Text = "Open Folder";
			this.btnOpenFolder.UseVisualStyleBackColor = true;
			this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
			// 
			// LicensesUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "LicensesUserControl";
			this.Size = new System.Drawing.Size(700, 350);
			this.Load += new System.EventHandler(this.LicensesUserControl_Load);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.pnlContent.ResumeLayout(false);
			this.pnlContent.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grdServices)).EndInit();
			this.pnlUpdateSettingsHeader.ResumeLayout(false);
			this.pnlUpdateSettingsHeader.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.pnlResults.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Constructors
		/// <summary>
		/// Only builds the controls; the columns and data are added in Load, so the grid is empty
		/// until then.
		/// </summary>
		public LicensesUserControl(MainForm mainForm)
			: base(mainForm)
		{
			this.InitializeComponent();
		} 

		private void LicensesUserControl_Load(object sender, EventArgs e)
		{
			// Turned off so that only the eight columns defined below appear, each bound by
			// DataPropertyName to a ServiceItem property.
			grdServices.AutoGenerateColumns = false;
			grdServices.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

			DataGridViewColumn column;

			column = new DataGridViewTextBoxColumn()
			{
				Name = "Instance",
				HeaderText = "Analysis Server Instance",
				DataPropertyName = "ASServerFullName",
			}; grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn()
			{
				Name = "ServerID",
				HeaderText = "ServerID",
				DataPropertyName = "ServerID",
			}; grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn()
			{
				Name = "ServerOSSerialNumber",
				HeaderText = "OS Serial Number",
				DataPropertyName = "ServerOSSerialNumber",
			}; grdServices.Columns.Add(column);

			column = new DataGridViewImageColumn()
			{
				Name = "LicenseStatusImage",
				HeaderText = "",
				Width = 20,
				DataPropertyName = "LicenseStatusImage",
			}; 
			// The status icon column stays at its 20-pixel width.
			column.Resizable = DataGridViewTriState.False;
			grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn()
			{
				Name = "LicenseStatusText",
				HeaderText = "License Status",
				DataPropertyName = "LicenseStatusText",
			}; grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn()
			{
				Name = "LicenseType",
				HeaderText = "License Type",
				DataPropertyName = "LicenseType",
			}; grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn()
			{
				Name = "SupportExpDate",
				HeaderText = "Support Expiration",
				DataPropertyName = "SupportExpDate",
			}; grdServices.Columns.Add(column);

			column = new DataGridViewTextBoxColumn()
			{
				Name = "LicenseExpDate",
				HeaderText = "License Expiration",
				DataPropertyName = "LicenseExpDate",
			}; grdServices.Columns.Add(column);

			// Created up front because selecting a row and applying a license both write files
			// into this folder.
			if (!Directory.Exists(LicenseFolderPath))
			{
				Directory.CreateDirectory(LicenseFolderPath);
			}

			// The database query in LoadLicenses runs off the UI thread. The grid is bound only
			// after ServiceItems has been filled.
			WorkerThread.Start(state =>
			{
				LoadLicenses();

				// If the control was closed before loading finished, there is no handle for
				// BeginInvoke to use, so binding is skipped.
				if (IsHandleCreated)
				{
					BeginInvoke(new MethodInvoker(() =>
					{
						// Binding and event wiring happen on the UI thread through BeginInvoke,
						// because grid controls must be touched from the thread that created them.
						this._dataSource.DataSource = new BindingObservableList<ServiceItem>(this.ServiceItems);
						this._dataSource.ListChanged += new ListChangedEventHandler(this._dataSource_ListChanged);
						this._dataSource.CurrentItemChanged += new EventHandler(this._dataSource_CurrentItemChanged);
						grdServices.DataSource = this._dataSource;
						grdServices.AutoResizeColumns();
					}));
				}

			}, null, "Load Licenses", null, true);

		}

		/// <summary>
		/// Rebuilds both lists: it copies the main form's items, queries every server row and keeps
		/// those that are not already present. It then hands both lists to MainForm.LoadLicenses.
		/// From Load it runs on the worker thread; from RefreshLicenses it runs on the UI thread.
		/// </summary>
		private void LoadLicenses()
		{
			this.ServiceItems.Clear();
			foreach (ServiceItem item in this.MainForm.ServiceItems)
			{
				this.ServiceItems.Add(item);
			}

			NonLocalServiceItems.Clear();
			using (SqlConnection cnn = new SqlConnection(this.MainForm.ConnectionString))
			using (SqlCommand cmd = new SqlCommand())
			{
				cnn.Open();
				cmd.Connection = cnn;
				cmd.CommandText = @"select * from tblServers order by ServerName";
				cmd.CommandType = CommandType.Text;
				using (SqlDataReader rdr = cmd.ExecuteReader())
				{
					while (rdr.Read())
					{
						// Direct casts expect ServerID to be a smallint and the name and serial
						// columns to be non-null strings. A DBNull value throws
						// InvalidCastException.
						Int16 serverID = (Int16)rdr["ServerID"];
						string serverFullName = ((string)rdr["ServerName"]).ToUpper();
						string serverOSSerialNumber = (string)rdr["ServerOSSerialNumber"];

						// Matching ignores case, so a row "srv1" (upper-cased to "SRV1") matches a
						// local item "Srv1" and is skipped. Each server therefore appears once.
						if (this.ServiceItems.Find(x => string.Equals(x.ASServerFullName, serverFullName, StringComparison.OrdinalIgnoreCase)) == null)
						{
							NonLocalServiceItems.Add(new ServiceItem()
							{
								ServerID = serverID,
								ASServerFullName = serverFullName,
								ServerOSSerialNumber = serverOSSerialNumber
							});
						}

					}
				}
			}

			// Merges the non-local items only if the box is already checked. Otherwise they wait
			// in NonLocalServiceItems for the checkbox handler.
			if (chkShowAllLicenses.Checked)
			{
				this.ServiceItems.AddRange(NonLocalServiceItems);
			}

			MainForm.LoadLicenses(this.ServiceItems);
			// The non-local list gets its license data even while it is hidden. When the box is
			// checked those items are in both lists and pass through twice.
			MainForm.LoadLicenses(NonLocalServiceItems);
		}

		/// <summary>
		/// Runs synchronously on the UI thread, including the database query, then repaints the
		/// grid so changed item values show.
		/// </summary>
		private void RefreshLicenses()
		{
			LoadLicenses();
			this.grdServices.Refresh();
		}

		/// <summary>
		/// Request and import are allowed only for instances on this machine. Delete and export
		/// need a license status other than Unknown.
		/// </summary>
		private void _dataSource_CurrentItemChanged(object sender, EventArgs e)
		{
			ServiceItem serviceItem = (sender as BindingSource).Current as ServiceItem;
			this.btnRequestLicense.Enabled = serviceItem.IsRunningOnLocalMachine;
			this.btnImportLicense.Enabled = serviceItem.IsRunningOnLocalMachine;
			this.btnDeleteLicense.Enabled = (serviceItem.LicenseStatus != LicenseStatusEnum.Unknown);
			this.btnExportLicense.Enabled = (serviceItem.LicenseStatus != LicenseStatusEnum.Unknown);
		}

		private void _dataSource_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				ServiceItem serviceItem = this._dataSource.Current;
			}
		}

		/// <summary>
		/// Detached here and again on closing. Removing a delegate that is not attached is a no-op
		/// in .NET, so doing both is harmless.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			this._dataSource.ListChanged -= new ListChangedEventHandler(this._dataSource_ListChanged);
			this._dataSource.CurrentItemChanged -= new EventHandler(this._dataSource_CurrentItemChanged);
		}

		public override void OnUserControlClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnUserControlClosing(e);

			this._dataSource.ListChanged -= new ListChangedEventHandler(_dataSource_ListChanged);
			this._dataSource.CurrentItemChanged -= new EventHandler(this._dataSource_CurrentItemChanged);
		}
		#endregion

		#region grdServices
		/// <summary>
		/// Saves the selected item's license text as "&lt;server&gt;_&lt;MACHINE&gt;_License.xml"
		/// and points the browser at it. With no text, licenseFilePath stays empty, File.Exists is
		/// false, and the page goes blank. If the write fails, a warning appears, but any file
		/// already at that path is still shown.
		/// </summary>
		private void grdServices_SelectionChanged(object sender, EventArgs e)
		{
			string licenseFilePath = string.Empty;
			ServiceItem serviceItem = _dataSource.Current;
			if (serviceItem == null) return;

			if (!string.IsNullOrEmpty(serviceItem.LicenseText))
			{
				// Unlike ApplyLicense, this uses the local machine name rather than the license's
				// Client attribute. The server part is not upper-cased here.
				string licenseFileName = string.Format(LicenseFileNameTemplate, serviceItem.ASServerFullName, Environment.MachineName.ToUpper()).Replace("\\", "#");
				licenseFilePath = Path.Combine(LicenseFolderPath, licenseFileName);
				try
				{
					File.WriteAllText(licenseFilePath, serviceItem.LicenseText);
				}
				catch (System.Exception ex)
				{
					using (new CenterDialog(this.FindForm()))
					{
						MessageBox.Show(
							string.Format("Can't save the license into a local file.{0}Exception:{1}", Environment.NewLine, ex.Message)
							, "View License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}

			if (File.Exists(licenseFilePath))
			{
				this.webBrowser.Url = new Uri(licenseFilePath);
			}
			else
			{
				this.webBrowser.Navigate("about:blank");
			}
		}

		/// <summary>
		/// Runs for each cell as it is painted. The row-wide colour is set when the Instance cell
		/// is formatted, and the date columns are filled in when their own cells are formatted.
		/// </summary>
		private void grdServices_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			DataGridViewRow dataGridViewRow = this.grdServices.Rows[e.RowIndex];
			ServiceItem serviceItem = dataGridViewRow.DataBoundItem as ServiceItem;
			if (serviceItem == null) return;

			if (this.grdServices.Columns[e.ColumnIndex].Name == "Instance")
			{
				// Instances not on this machine are grayed, and stay gray when selected.
				dataGridViewRow.DefaultCellStyle.ForeColor = serviceItem.IsRunningOnLocalMachine ? Color.Black : Color.Gray;
				if (!serviceItem.IsRunningOnLocalMachine)
				{
					dataGridViewRow.DefaultCellStyle.SelectionForeColor = Color.Gray;
				}
			}

			if (this.grdServices.Columns[e.ColumnIndex].Name == "SupportExpDate")
			{
				// An empty support date is shown as "Trial Support" for Trial licenses, otherwise
				// as the license expiration date if there is one.
				if (string.IsNullOrEmpty(serviceItem.SupportExpDate))
				{
					if (serviceItem.LicenseType == "Trial")
					{
						dataGridViewRow.Cells["SupportExpDate"].Value = "Trial Support";
					}
					else if (!string.IsNullOrEmpty(serviceItem.LicenseExpDate))
					{
						dataGridViewRow.Cells["SupportExpDate"].Value = serviceItem.LicenseExpDate;
					}
				}
			}

			if (this.grdServices.Columns[e.ColumnIndex].Name == "LicenseExpDate")
			{
				// If it is licensed, and the expiration date is not specified, then it is perpetual license.
				if (serviceItem.LicenseStatus.HasFlag(LicenseStatusEnum.Licensed)
					&& string.IsNullOrEmpty((string)dataGridViewRow.Cells["LicenseExpDate"].Value))
				{
					dataGridViewRow.Cells["LicenseExpDate"].Value = "Perpetual";
				}
			}
		}
		#endregion

		#region Helper Methods

		/// <summary>
		/// Checks whether the license is valid or not.
		/// </summary>
		/// <param name="licenseText"></param>
		/// <param name="analysisServerFullName"></param>
		/// <returns></returns>
		public static LicenseStatusEnum CheckLicense(string licenseText, string analysisServerFullName)
		{
			// Validation is passed to RequestLicenseDialog for the DataCollectionCube product. It
			// uses the main form's static OS serial number, not the serial of the item being
			// licensed.
			FileTraceListener.WriteLineInfo("CheckLicense(): analysisServerFullName={0}; ServerOsSerialNumber={1};", analysisServerFullName, MainForm.ServerOSSerialNumber);

			return RequestLicenseDialog.CheckLicense(ProductTypeEnum.DataCollectionCube,
				licenseText, analysisServerFullName, MainForm.ServerOSSerialNumber, null,
				MainForm.UpdateVersionRevision);
		}

		/// <summary>
		/// Applies the license.
		/// </summary>
		/// <param name="licenseText"></param>
		/// <param name="serviceItem"></param>
		private bool ApplyLicense(string licenseText, ServiceItem serviceItem)
		{
			// Flow: check the text, then parse it, find the client name, write the database row,
			// copy attributes onto the item, write the local file and show it. A failed database
			// or file write shows an error and returns false. A status without Licensed shows the
			// status message and returns false. LoadXml sits outside any try, so a parse error
			// goes to the calling handler.
			LicenseStatusEnum licenseStatus = LicensesUserControl.CheckLicense(licenseText, serviceItem.ASServerFullName);
			if (licenseStatus.HasFlag(LicenseStatusEnum.Licensed))
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, LoadXml does not fetch external DTDs or entities.
				doc.XmlResolver = null;
				doc.LoadXml(licenseText);

				string clientName = string.Empty;
				try
				{
					// A missing Client node or Name attribute throws, and the catch falls back to
					// the machine name.
					clientName = doc.SelectSingleNode("//Client").Attributes["Name"].Value;
				}
				catch
				{
					clientName = Environment.MachineName;
				}
				try
				{
					// The database is written first; if it throws, the item and the file are left
					// unchanged.
					LicensesUserControl.WriteLicenseToDatabase(licenseText, serviceItem.ASServerFullName, clientName, serviceItem.ServerID, this.MainForm.ConnectionString);
					try
					{
						serviceItem.LicenseStatus = licenseStatus;
						serviceItem.LicenseText = licenseText;
						if (!string.IsNullOrEmpty(serviceItem.LicenseText))
						{
							try
							{
								XmlNode license = doc.SelectSingleNode("//License");
								// Reset first so attributes missing from the new license don't
								// leave the previous license's values behind.
								serviceItem.LicenseType = string.Empty;
								serviceItem.LicenseExpDate = string.Empty;
								serviceItem.SupportExpDate = string.Empty;
								if (license.Attributes["Type"] != null)
								{
									serviceItem.LicenseType = license.Attributes["Type"].Value;
								}
								// LicenseExpirationDate is preferred; ExpDate is read only when it
								// is absent.
								if (license.Attributes["LicenseExpirationDate"] != null)
								{
									serviceItem.LicenseExpDate = license.Attributes["LicenseExpirationDate"].Value;
								}
								else if (license.Attributes["ExpDate"] != null)
								{
									serviceItem.LicenseExpDate = license.Attributes["ExpDate"].Value;
								}
								if (license.Attributes["SupportExpirationDate"] != null)
								{
									serviceItem.SupportExpDate = license.Attributes["SupportExpirationDate"].Value;
								}
							}
							catch { }
						}
					}
					catch { }

					// The file is named with the license's client name, so it can differ from the
					// file that SelectionChanged writes for the same server.
					string licenseFilePath = LicensesUserControl.WriteLicenseToTextFile(licenseText, serviceItem.ASServerFullName, clientName);
					if (File.Exists(licenseFilePath))
					{
						this.webBrowser.Url = new Uri(licenseFilePath);
					}
					else
					{
						this.webBrowser.Navigate("about:blank");
					}

				}
				catch (Exception ex)
				{
					using (new CenterDialog(this.FindForm()))
					{
						MessageBox.Show(ex.Message, "Apply License"
							, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					return false;
				}
			}
			else
			{
				using (new CenterDialog(this.FindForm()))
				{
					MessageBox.Show(RequestLicenseDialog.GetLicenseStatusMessage(licenseStatus), "Check License"
						, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				return false;
			}
			return true;
		}

		
		/// <summary>
		/// Applies a fixed padding and font to each loaded page body.
		/// </summary>
		private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			if (webBrowser.Document != null && webBrowser.Document.Body != null)
			{
				this.webBrowser.Document.Body.Style = "PADDING:0px; FONT-FAMILY: Tahoma; FONT-SIZE: 9pt";
			}
		}
		#endregion

		#region btnRequestLicense_Click
		/// <summary>
		/// Gives the dialog the server name, license folder and public key. The success message
		/// appears only when ApplyLicense returns true.
		/// </summary>
		private void btnRequestLicense_Click(object sender, EventArgs e)
		{
			ServiceItem serviceItem = _dataSource.Current;
			if (serviceItem == null) return;

			RequestLicenseDialog frmLicenseRequest = new RequestLicenseDialog(ProductTypeEnum.DataCollectionCube);
			frmLicenseRequest.ServerNetBIOSName = serviceItem.ASServerFullName;
			frmLicenseRequest.LicenseFolderPath = LicensesUserControl.LicenseFolderPath;
			frmLicenseRequest.AssemblyPublicKey = MainForm.assemblyPublicKey;

			DialogResult result;
			using (new CenterDialog(this.FindForm()))
			{
				result = frmLicenseRequest.ShowDialog(this.FindForm());

				if (result == DialogResult.OK && !string.IsNullOrEmpty(frmLicenseRequest.LicenseText))
				{
					if (ApplyLicense(frmLicenseRequest.LicenseText, serviceItem))
					{
						using (new CenterDialog(this.FindForm()))
						{
							MessageBox.Show("A new License has been acquired successfully.", "Request License"
								, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
				}
			}
		}
		#endregion

		#region btnDeleteLicense_Click
		/// <summary>
		/// After confirmation, with No as the default button, it removes the License row for the
		/// item's ServerID and reloads. An item with Unknown status only gets an information
		/// message.
		/// </summary>
		private void btnDeleteLicense_Click(object sender, EventArgs e)
		{
			ServiceItem serviceItem = _dataSource.Current;
			if (serviceItem == null) return;

			if (serviceItem.LicenseStatus == LicenseStatusEnum.Unknown)
			{
				MessageBox.Show("No license in the database.", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			using (new CenterDialog(this.FindForm()))
			{
				if (MessageBox.Show(
						string.Format("You are about to delete the selected License.{0}Do you want to continue?", Environment.NewLine)
						, "Delete License"
						, MessageBoxButtons.YesNo
						, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes
					)
				{
					using (SqlConnection cnn = new SqlConnection(this.MainForm.ConnectionString))
					using (SqlCommand cmd = new SqlCommand())
					{
						cnn.Open();
						cmd.Connection = cnn;
						// This is the same row that WriteLicenseToDatabase inserts or updates.
						// ServerID is numeric and is formatted directly into the SQL.
						cmd.CommandText = string.Format("delete tblConfiguration where ConfigName='License' and ServerID={0}", serviceItem.ServerID);
						cmd.CommandType = CommandType.Text;
						try
						{
							cmd.ExecuteNonQuery();
							this.RefreshLicenses();
						}
						catch (Exception ex)
						{
							using (new CenterDialog(this.FindForm()))
							{
								MessageBox.Show(ex.Message, "Delete License", MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					}
				}
			}
		} 
		#endregion

		/// <summary>
		/// Reads the whole chosen file as text. ApplyLicense reports its own errors, so its result
		/// is ignored here.
		/// </summary>
		private void btnImportLicense_Click(object sender, EventArgs e)
		{
			ServiceItem serviceItem = _dataSource.Current;
			if (serviceItem == null) return;

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.AddExtension = true;
			dlg.DefaultExt = "xml";
			dlg.Filter = "Xml Files|*.xml|All Files|*.*";

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				string licenseText = File.ReadAllText(dlg.FileName);
				ApplyLicense(licenseText, serviceItem);
			}
		}

		/// <summary>
		/// The suggested file name uses the license's Client attribute, or the machine name as a
		/// fallback, upper-cased the same way WriteLicenseToTextFile does.
		/// </summary>
		private void btnExportLicense_Click(object sender, EventArgs e)
		{
			ServiceItem serviceItem = _dataSource.Current;
			if (serviceItem == null) return;
			if (string.IsNullOrEmpty(serviceItem.LicenseText)) return;

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(serviceItem.LicenseText);
			string clientName = string.Empty;
			try
			{
				clientName = doc.SelectSingleNode("//Client").Attributes["Name"].Value;
			}
			catch
			{
				clientName = Environment.MachineName;
			}

			string licenseFileName = string.Format(LicenseFileNameTemplate, serviceItem.ASServerFullName.ToUpper(), clientName.ToUpper()).Replace("\\", "#");
			string licenseFilePath = Path.Combine(LicenseFolderPath, licenseFileName);


			SaveFileDialog dlg = new SaveFileDialog();
			dlg.AddExtension = true;
			dlg.DefaultExt = "xml";
			dlg.FileName = licenseFileName;
			dlg.Filter = "Xml Files|*.xml|All Files|*.*";

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					LicensesUserControl.WriteLicenseToCustomTextFile(serviceItem.LicenseText, serviceItem.ASServerFullName, clientName, dlg.FileName);
				}
				catch (Exception ex)
				{
					using (new CenterDialog(this.FindForm()))
					{
						MessageBox.Show(ex.Message, "Export License", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// Applies the pasted text only when the dialog returns OK with non-empty text.
		/// </summary>
		private void btnPasteLicense_Click(object sender, EventArgs e)
		{
			ServiceItem serviceItem = _dataSource.Current;
			if (serviceItem == null) return;

			PasteLicenseDialog frmPaste = new PasteLicenseDialog();
			DialogResult result;
			using (new CenterDialog(this.FindForm()))
			{
				result = frmPaste.ShowDialog(this.FindForm());
				if (result == DialogResult.OK && !string.IsNullOrEmpty(frmPaste.LicenseText))
				{
					ApplyLicense(frmPaste.LicenseText, serviceItem);
				}
			}

		}

		private void btnRefreshLicenses_Click(object sender, EventArgs e)
		{
			this.RefreshLicenses();
		}

		/// <summary>
		/// Opens whatever local file the browser is showing. Failures to start Notepad are ignored.
		/// </summary>
		private void btnOpenInNotepad_Click(object sender, EventArgs e)
		{
			if (this.webBrowser.Url == null || string.IsNullOrEmpty(this.webBrowser.Url.LocalPath))
			{
				using (new CenterDialog(this.FindForm()))
				{
					MessageBox.Show("There is no file to show.");
				}
				return;
			}

			try
			{
				string filePath = this.webBrowser.Url.LocalPath;
				System.Diagnostics.Process.Start("notepad", filePath);
			}
			catch
			{
			}

		}

		/// <summary>
		/// Selects the shown file in Explorer, or opens the license folder if there is no such
		/// file. A null Url throws inside the try, so nothing opens.
		/// </summary>
		private void btnOpenFolder_Click(object sender, EventArgs e)
		{
			try
			{
				string filePath = this.webBrowser.Url.LocalPath;
				if (File.Exists(filePath))
				{
					System.Diagnostics.Process.Start("explorer", string.Format("/select, \"{0}\"", filePath));
				}
				else
				{
					filePath = LicenseFolderPath;
					System.Diagnostics.Process.Start("explorer", filePath);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Adds the non-local items to the bound list or removes them again. Remove matches the
		/// same instances, because both lists hold the objects created in LoadLicenses.
		/// </summary>
		private void chkShowAllLicenses_CheckedChanged(object sender, EventArgs e)
		{
			if (this.chkShowAllLicenses.Checked)
			{
				this.ServiceItems.AddRange(NonLocalServiceItems);
			}
			else
			{
				foreach (var item in NonLocalServiceItems)
				{
					this.ServiceItems.Remove(item);
				}
				// After rows are removed, the current row is reselected so a highlighted row
				// remains.
				if (grdServices.CurrentRow != null && !grdServices.CurrentRow.Selected)
				{
					grdServices.CurrentRow.Selected = true;
				}
			}

			// Column widths are recalculated because the visible rows changed.
			grdServices.AutoResizeColumns();

		}

		/// <summary>
		/// Writes the specified license text into a text file.
		/// </summary>
		/// <param name="licenseText"></param>
		/// <param name="serverName"></param>
		/// <param name="clientName"></param>
		/// <returns></returns>
		public static string WriteLicenseToTextFile(string licenseText, string serverName, string clientName)
		{
			// Deletes any existing file, then writes the text as UTF-8. Encoding.GetBytes adds no
			// byte-order mark, so none is written. Returns the full path for the caller to
			// display.
			FileTraceListener.WriteLineInfo("Writing the License into a text file.");
			FileTraceListener.WriteLine(string.Format("serverName=[{0}], clientName=[{1}]", serverName, clientName), 2);

			string licenseFileName = string.Format(LicenseFileNameTemplate, serverName.ToUpper(), clientName.ToUpper()).Replace("\\", "#");
			string licenseFilePath = Path.Combine(LicenseFolderPath, licenseFileName);

			FileTraceListener.WriteLine(string.Format("licenseFilePath=[{0}]", licenseFilePath), 2);

			if (File.Exists(licenseFilePath))
			{
				File.Delete(licenseFilePath);
			}
			File.WriteAllBytes(licenseFilePath, System.Text.Encoding.UTF8.GetBytes(licenseText));

			FileTraceListener.WriteLineInfo("The License has been written into a text file.");

			return licenseFilePath;
		}

		/// <summary>
		/// Writes the specified license text into the specified file.
		/// </summary>
		/// <param name="licenseText"></param>
		/// <param name="serverName"></param>
		/// <param name="clientName"></param>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string WriteLicenseToCustomTextFile(string licenseText, string serverName, string clientName, string path)
		{
			// Same as WriteLicenseToTextFile, but the caller chooses the path, which is returned
			// unchanged.
			FileTraceListener.WriteLineInfo("Writing the License into a text file.");
			FileTraceListener.WriteLine(string.Format("serverName=[{0}], clientName=[{1}]", serverName, clientName), 2);
			FileTraceListener.WriteLine(string.Format("licenseFilePath=[{0}]", path), 2);

			if (File.Exists(path))
			{
				File.Delete(path);
			}
			File.WriteAllBytes(path, System.Text.Encoding.UTF8.GetBytes(licenseText));

			FileTraceListener.WriteLineInfo("The License has been written into a text file.");

			return path;
		}
		/// <summary>
		/// Writes the license text into the database.
		/// </summary>
		/// <param name="licenseText"></param>
		/// <param name="serverName"></param>
		/// <param name="clientName"></param>
		/// <param name="serverID"></param>
		/// <param name="connectionString"></param>
		public static void WriteLicenseToDatabase(string licenseText, string serverName, string clientName, Int32 serverID, string connectionString)
		{
			// Inserts or updates the License row for the server. ConfigValue receives the license
			// as UTF-8 bytes, and ConfigOwner receives the local file path built from the names.
			// For serverID 7, both the existence check and the update filter on ServerID=7. The
			// license text goes in as a parameter.
			FileTraceListener.WriteLineInfo("Writing the License into the database.");

			FileTraceListener.WriteLine(string.Format("serverName=[{0}], clientName=[{1}], serverID=[{2}]", serverName, clientName, serverID), 2);

			string licenseFileName = string.Format(LicenseFileNameTemplate, serverName.ToUpper(), clientName.ToUpper()).Replace("\\", "#");
			string licenseFilePath = Path.Combine(LicenseFolderPath, licenseFileName);

			FileTraceListener.WriteLine(string.Format("licenseFilePath=[{0}]", licenseFilePath), 2);

			using (SqlConnection cnn = new SqlConnection(connectionString))
			{
				cnn.Open();

				string commandText = string.Format(@"if exists (select * from tblConfiguration where ConfigName='License' and ServerID={0}) 
														update tblConfiguration set ConfigValue = @ParamValue where ConfigName='License' and ServerID={0} 
													else 
														insert tblConfiguration (ConfigName,ConfigValue,ConfigOwner,ServerID) 
															values ('License',@ParamValue,@ConfigOwner,{0})", serverID);

				using (SqlCommand cmd = new SqlCommand(commandText, cnn))
				{
					cmd.Parameters.AddWithValue("@ParamValue", System.Text.Encoding.UTF8.GetBytes(licenseText));
					cmd.Parameters.AddWithValue("@ConfigOwner", licenseFilePath);
					cmd.ExecuteNonQuery();
				}
			}
			FileTraceListener.WriteLineInfo("The License has been written into the database.");
		} 

	}
}
