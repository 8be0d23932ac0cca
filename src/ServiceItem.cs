/*
 * Models one service instance on a server: its install and run status, startup and logon settings,
 * license details and cluster membership. Each settable property raises PropertyChanged when it
 * receives a new value. Setting ASServerFullName upper-cases the name and fills the machine,
 * instance, folder, path and service-name fields through MainForm helpers. Some setters normalise
 * their input, and some also announce text or image properties that are computed on read from the
 * status strings and enums. ServiceItemsList collects these items in an ObservableList, finds them
 * case-insensitively by full name or instance name, and offers two static comparisons that order
 * them by those names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Drawing;

namespace TeltaTia
{
    /// <summary>
    /// Each setter stores the value and raises PropertyChanged only when object.Equals finds it
    /// differs from the current value, so assigning the same value twice notifies once. The
    /// properties under Custom Properties have no backing fields and are recomputed on every read.
    /// </summary>
    public class ServiceItem : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Holds the upper-cased name, or null, and is the source from which the ASServerFullName
        /// setter derives the machine, instance, folder, path and service-name fields.
        /// </summary>
        private string _ASServerFullName = string.Empty;
        private string _MachineName = string.Empty;
        private string _InstanceName = string.Empty;
        /// <summary>
        /// Starts as UnknownState, which ServiceStateImage shows with the yellow warning icon, the
        /// same icon used for every state other than Working and NoConnection.
        /// </summary>
        private ServiceStatusEnum _ServiceState = ServiceStatusEnum.UnknownState;

        private string _ServiceFolder = string.Empty;
        private string _ServicePath = string.Empty;
        private string _ServiceName = string.Empty;
        private string _ServiceDescription = string.Empty;
        /// <summary>
        /// Starts with the same text the ServiceStatus setter puts in place of null or empty input,
        /// so a new item reports IsInstalled as false.
        /// </summary>
        private string _ServiceStatus = "Not Installed";
        private string _ServiceStartupType = string.Empty;
        private string _ServiceLogonAccount = string.Empty;
        private string _ServiceLogonUsername = string.Empty;
        private string _ServiceLogonPassword = string.Empty;
        private string _ServiceVersion = string.Empty;
        private string _ServicePort = string.Empty;

        private string _LicenseText = string.Empty;
        private LicenseStatusEnum _LicenseStatus = LicenseStatusEnum.Unknown;
        private string _LicenseExpDate = string.Empty;
        private string _SupportExpDate = string.Empty;
        private string _LicenseType = string.Empty;
        private int _ServerID = 0;
        private string _ServerUUID = string.Empty;
        private string _ServerOSSerialNumber = string.Empty;
        private bool _RunningInClusterMode = false;
        private string _ClusterGroup = string.Empty;
        private string _ClusterOwner = string.Empty;
        private string _ASClusterResource = string.Empty;
        private string _ServiceClusterResource = string.Empty;
        #endregion

        #region Properties

        public string ASServerFullName
        {
            get
            {
                return _ASServerFullName;
            }

            set
            {
                // The check runs on the raw value before upper-casing. Assigning "srv1" while
                // "SRV1" is stored therefore still re-parses the name and raises the event again.
                if (!object.Equals(_ASServerFullName, value))
                {
                    if (value != null)
                    {
                        _ASServerFullName = value.ToUpper();

                        // Parsing has to come first: the next three calls read the InstanceName
                        // property, which returns the _InstanceName written here. Because the
                        // derived fields are written directly to their backing fields, no
                        // PropertyChanged is raised for MachineName, InstanceName, ServiceFolder,
                        // ServicePath or ServiceName.
                        MainForm.ParseServerFullName(_ASServerFullName, out _MachineName, out _InstanceName);
                        _ServiceFolder = MainForm.GetServiceFolder(InstanceName);
                        _ServicePath = MainForm.GetServicePath(InstanceName);
                        _ServiceName = MainForm.GetServiceName(InstanceName);
                    }
                    else
                    {
                        // Null clears the derived fields to empty strings, not to null, so their
                        // getters keep returning non-null text.
                        _ASServerFullName = value;
                        _MachineName = string.Empty;
                        _InstanceName = string.Empty;
                        _ServiceFolder = string.Empty;
                        _ServicePath = string.Empty;
                        _ServiceName = string.Empty;
                    }

                    // Only the full name is announced, although up to five other values may have
                    // changed with it.
                    this.RaisePropertyChanged("ASServerFullName");
                }
            }
        }

        /// <summary>
        /// Setting MachineName or InstanceName directly leaves ASServerFullName, ServiceFolder,
        /// ServicePath and ServiceName as they were; only the ASServerFullName setter keeps them in
        /// step.
        /// </summary>
        public string MachineName
        {
            get
            {
                return _MachineName;
            }

            set
            {
                if (!object.Equals(_MachineName, value))
                {
                    _MachineName = value;
                    this.RaisePropertyChanged("MachineName");
                }
            }
        }

        public string InstanceName
        {
            get
            {
                return _InstanceName;
            }

            set
            {
                if (!object.Equals(_InstanceName, value))
                {
                    _InstanceName = value;
                    this.RaisePropertyChanged("InstanceName");
                }
            }
        }

        public ServiceStatusEnum ServiceState
        {
            get
            {
                return _ServiceState;
            }

            set
            {
                // ServiceStateText and ServiceStateImage are computed from this enum, so they are
                // announced along with it.
                if (!object.Equals(_ServiceState, value))
                {
                    _ServiceState = value;
                    this.RaisePropertyChanged("ServiceState");
                    this.RaisePropertyChanged("ServiceStateText");
                    this.RaisePropertyChanged("ServiceStateImage");
                }
            }
        }

        public string ServiceFolder
        {
            get
            {
                return _ServiceFolder;
            }

            set
            {
                if (!object.Equals(_ServiceFolder, value))
                {
                    _ServiceFolder = value;
                    this.RaisePropertyChanged("ServiceFolder");
                }
            }
        }

        public string ServicePath
        {
            get
            {
                return _ServicePath;
            }

            set
            {
                if (!object.Equals(_ServicePath, value))
                {
                    _ServicePath = value;
                    this.RaisePropertyChanged("ServicePath");
                }
            }
        }

        public string ServiceName
        {
            get
            {
                return _ServiceName;
            }

            set
            {
                if (!object.Equals(_ServiceName, value))
                {
                    _ServiceName = value;
                    this.RaisePropertyChanged("ServiceName");
                }
            }
        }

        public string ServiceDescription
        {
            get
            {
                return _ServiceDescription;
            }

            set
            {
                if (!object.Equals(_ServiceDescription, value))
                {
                    _ServiceDescription = value;
                    this.RaisePropertyChanged("ServiceDescription");
                }
            }
        }

        public string ServiceStatus
        {
            get
            {
                return _ServiceStatus;
            }

            set
            {
                // Null or empty becomes "Not Installed". Assigning "" to an item that is already
                // not installed therefore finds no change and raises nothing.
                if (string.IsNullOrEmpty(value))
                    value = "Not Installed";

                if (!object.Equals(_ServiceStatus, value))
                {
                    _ServiceStatus = value;
                    // ServiceStatusImage is computed from this string and is announced with it.
                    // The Is... flags below read the same string, but no event is raised for them.
                    this.RaisePropertyChanged("ServiceStatus");
                    this.RaisePropertyChanged("ServiceStatusImage");
                }
            }
        }

        public string ServiceStartupType
        {
            get
            {
                return _ServiceStartupType;
            }

            set
            {
                // A case-insensitive "auto" is stored as "Automatic". For example, "AUTO" becomes
                // "Automatic", while "Manual" or null is stored unchanged, because string.Equals
                // with null returns false.
                value = string.Equals(value, "auto", StringComparison.OrdinalIgnoreCase) ? "Automatic" : value;

                if (!object.Equals(_ServiceStartupType, value))
                {
                    _ServiceStartupType = value;
                    this.RaisePropertyChanged("ServiceStartupType");
                }
            }
        }

        public string ServiceLogonAccount
        {
            get
            {
                return _ServiceLogonAccount;
            }

            set
            {
                if (!object.Equals(_ServiceLogonAccount, value))
                {
                    _ServiceLogonAccount = value;
                    this.RaisePropertyChanged("ServiceLogonAccount");
                }
            }
        }

        public string ServiceLogonUsername
        {
            get
            {
                return _ServiceLogonUsername;
            }

            set
            {
                if (!object.Equals(_ServiceLogonUsername, value))
                {
                    _ServiceLogonUsername = value;
                    this.RaisePropertyChanged("ServiceLogonUsername");
                }
            }
        }

        public string ServiceLogonPassword
        {
            get
            {
                return _ServiceLogonPassword;
            }

            set
            {
                if (!object.Equals(_ServiceLogonPassword, value))
                {
                    _ServiceLogonPassword = value;
                    this.RaisePropertyChanged("ServiceLogonPassword");
                }
            }
        }

        public string ServiceVersion
        {
            get
            {
                return _ServiceVersion;
            }

            set
            {
                if (!object.Equals(_ServiceVersion, value))
                {
                    _ServiceVersion = value;
                    this.RaisePropertyChanged("ServiceVersion");
                }
            }
        }

        public string ServicePort
        {
            get
            {
                return _ServicePort;
            }

            set
            {
                if (!object.Equals(_ServicePort, value))
                {
                    _ServicePort = value;
                    this.RaisePropertyChanged("ServicePort");
                }
            }
        }

        public string LicenseText
        {
            get
            {
                return _LicenseText;
            }

            set
            {
                if (!object.Equals(_LicenseText, value))
                {
                    _LicenseText = value;
                    this.RaisePropertyChanged("LicenseText");
                }
            }
        }

        public LicenseStatusEnum LicenseStatus
        {
            get
            {
                return _LicenseStatus;
            }

            set
            {
                // LicenseStatusText and LicenseStatusImage are computed from this enum, so they
                // are announced along with it.
                if (!object.Equals(_LicenseStatus, value))
                {
                    _LicenseStatus = value;
                    this.RaisePropertyChanged("LicenseStatus");
                    this.RaisePropertyChanged("LicenseStatusText");
                    this.RaisePropertyChanged("LicenseStatusImage");
                }
            }
        }

        public string LicenseExpDate
        {
            get
            {
                return _LicenseExpDate;
            }

            set
            {
                if (!object.Equals(_LicenseExpDate, value))
                {
                    _LicenseExpDate = value;
                    this.RaisePropertyChanged("LicenseExpDate");
                }
            }
        }

        public string SupportExpDate
        {
            get
            {
                return _SupportExpDate;
            }

            set
            {
                if (!object.Equals(_SupportExpDate, value))
                {
                    _SupportExpDate = value;
                    this.RaisePropertyChanged("SupportExpDate");
                }
            }
        }

        public string LicenseType
        {
            get
            {
                return _LicenseType;
            }

            set
            {
                if (!object.Equals(_LicenseType, value))
                {
                    _LicenseType = value;
                    this.RaisePropertyChanged("LicenseType");
                }
            }
        }

        public int ServerID
        {
            get
            {
                return _ServerID;
            }

            set
            {
                if (!object.Equals(_ServerID, value))
                {
                    _ServerID = value;
                    this.RaisePropertyChanged("ServerID");
                }
            }
        }

        public string ServerUUID
        {
            get
            {
                return _ServerUUID;
            }

            set
            {
                if (!object.Equals(_ServerUUID, value))
                {
                    _ServerUUID = value;
                    this.RaisePropertyChanged("ServerUUID");
                }
            }
        }

        public string ServerOSSerialNumber
        {
            get
            {
                return _ServerOSSerialNumber;
            }

            set
            {
                if (!object.Equals(_ServerOSSerialNumber, value))
                {
                    _ServerOSSerialNumber = value;
                    this.RaisePropertyChanged("ServerOSSerialNumber");
                }
            }
        }

        public bool RunningInClusterMode
        {
            get
            {
                return _RunningInClusterMode;
            }

            set
            {
                if (!object.Equals(_RunningInClusterMode, value))
                {
                    _RunningInClusterMode = value;
                    this.RaisePropertyChanged("RunningInClusterMode");
                }
            }
        }
        
        public string ClusterGroup
        {
            get
            {
                return _ClusterGroup;
            }

            set
            {
                if (!object.Equals(_ClusterGroup, value))
                {
                    _ClusterGroup = value;
                    this.RaisePropertyChanged("ClusterGroup");
                }
            }
        }

        public string ClusterOwner
        {
            get
            {
                return _ClusterOwner;
            }

            set
            {
                if (!object.Equals(_ClusterOwner, value))
                {
                    _ClusterOwner = value;
                    this.RaisePropertyChanged("ClusterOwner");
                }
            }
        }

        public string ASClusterResource
        {
            get
            {
                return _ASClusterResource;
            }

            set
            {
                if (!object.Equals(_ASClusterResource, value))
                {
                    _ASClusterResource = value;
                    this.RaisePropertyChanged("ASClusterResource");
                }
            }
        }

        public string ServiceClusterResource
        {
            get
            {
                return _ServiceClusterResource;
            }

            set
            {
                if (!object.Equals(_ServiceClusterResource, value))
                {
                    _ServiceClusterResource = value;
                    this.RaisePropertyChanged("ServiceClusterResource");
                }
            }
        }
        #endregion

        #region Custom Properties
        public bool IsInstalled
        {
            // True for any status text except "Not Installed" (in any case) or empty. An
            // unrecognised text such as "Unknown" therefore counts as installed.
            get
            { return !string.Equals(ServiceStatus, "Not Installed", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(ServiceStatus); }
        }

        public bool IsRunning
        {
            // These Is... flags compare ServiceStatus case-insensitively with fixed texts. For
            // example, "running" makes IsRunning true.
            get
            { return string.Equals(ServiceStatus, "Running", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsStopped
        {
            get
            { return string.Equals(ServiceStatus, "Stopped", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsPaused
        {
            get
            { return string.Equals(ServiceStatus, "Paused", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsStopPending
        {
            get
            { return string.Equals(ServiceStatus, "Stop Pending", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsStartPending
        {
            get
            { return string.Equals(ServiceStatus, "Start Pending", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsContinuePending
        {
            get
            { return string.Equals(ServiceStatus, "Continue Pending", StringComparison.OrdinalIgnoreCase); }
        }

        public bool IsPausePending
        {
            get
            { return string.Equals(ServiceStatus, "Pause Pending", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// True only when an account is set and it is not one of the three built-in accounts named
        /// by the ServiceAccount enum.
        /// </summary>
        public bool IsCustomUserLogonAccount
        {
            get
            {
                // ServiceAccount member names are compared ignoring case. For example,
                // "localsystem" returns false, while "DOMAIN\svc" passes all three checks and
                // returns true.
                if (string.IsNullOrEmpty(ServiceLogonAccount))
                    return false;
                else if (string.Equals(ServiceLogonAccount, ServiceAccount.LocalService.ToString(), StringComparison.OrdinalIgnoreCase))
                    return false;
                else if (string.Equals(ServiceLogonAccount, ServiceAccount.LocalSystem.ToString(), StringComparison.OrdinalIgnoreCase))
                    return false;
                else if (string.Equals(ServiceLogonAccount, ServiceAccount.NetworkService.ToString(), StringComparison.OrdinalIgnoreCase))
                    return false;
                return true;
            }
        }

        /// <summary>
        /// True whenever ServiceClusterResource is non-empty, whatever RunningInClusterMode holds.
        /// </summary>
        public bool IsRegisterAsClusterResource
        {
            get { return !string.IsNullOrEmpty(ServiceClusterResource); }
        }

        public bool IsRunningOnLocalMachine
        {
            // Compares the name parsed from ASServerFullName with the current process's machine
            // name, ignoring case. An empty MachineName therefore returns false.
            get { return string.Equals(MachineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase); }
        }

        public Image ServiceStatusImage
        {
            get
            {
                // Unlike the Is... flags, the switch matches text case-sensitively. A status of
                // "running" makes IsRunning true but falls through to the default NotAllowedAction
                // image.
                switch (ServiceStatus)
                {
                    case "Stopped":
                        return SharedResourcesAdmin.StopServiceRedAction;
                    case "Stop Pending":
                        return SharedResourcesAdmin.StopServiceAction;
                    case "Running":
                        return SharedResourcesAdmin.StartServiceGreenAction;
                    case "Start Pending":
                        return SharedResourcesAdmin.StartServiceAction;
                    case "Paused":
                        return SharedResourcesAdmin.PauseActionGreen;
                    case "Continue Pending":
                    // Both of these pending states share the same pause image.
                    case "Pause Pending":
                        return SharedResourcesAdmin.PauseServiceAction;
                    case "Not Installed":
                        // This case also covers the value the setter stores for null or empty
                        // input.
                        return SharedResourcesAdmin.WarningYellow16x16;
                    default:
                        return SharedResourcesAdmin.NotAllowedAction;
                }
            }
        }

        public string LicenseStatusText
        {
            // The message text comes from RequestLicenseDialog for the current enum value; no text
            // is built here.
            get { return RequestLicenseDialog.GetLicenseStatusMessage(LicenseStatus); }
        }

        public Image LicenseStatusImage
        {
            get
            {
                // The checks run in order: Success is tested first and gives the green icon. Only
                // after that is the combined MaintenanceExceeded | InvalidProductKey value passed
                // to EnumExtensions.HasFlag, and any other result gives NotAllowedAction.
                if (Extensions.EnumExtensions.HasFlag(LicenseStatus, LicenseStatusEnum.Success))
                    return SharedResourcesAdmin.SuccessGreen16x16;
                else if (Extensions.EnumExtensions.HasFlag(LicenseStatus, LicenseStatusEnum.MaintenanceExceeded | LicenseStatusEnum.InvalidProductKey))
                    return SharedResourcesAdmin.WarningYellow16x16;
                else
                    return SharedResourcesAdmin.NotAllowedAction;
            }
        }

        public string ServiceStateText
        {
            // Passes the enum member name, for example "NoConnection", to
            // StringExtensions.SeparateWordsByCapitalLetters for display.
            get { return Extensions.StringExtensions.SeparateWordsByCapitalLetters(ServiceState.ToString()); }
        }

        public Image ServiceStateImage
        {
            get
            {
                // Working shows green and NoConnection shows red; every other member, including
                // the initial UnknownState, falls to the yellow default.
                switch (ServiceState)
                {
                    case ServiceStatusEnum.Working:
                        return SharedResourcesAdmin.SuccessGreen16x16;
                    case ServiceStatusEnum.NoConnection:
                        return SharedResourcesAdmin.ErrorRed;
                    default:
                        return SharedResourcesAdmin.WarningYellow16x16;
                }
            }
        }
        #endregion

        public override string ToString()
        {
            // Formats 22 properties as name=value pairs in the order of placeholders 0 to 21. The
            // license fields and ServiceState are not part of the output.
            return string.Format("ASServerFullName={0}, MachineName={1}, InstanceName={2}, ServiceFolder={3}, ServicePath={4}, ServiceName={5}, ServiceDescription={6}, ServiceStatus={7}, ServiceStartupType={8}, ServiceLogonAccount={9}, ServiceLogonUsername={10}, ServiceLogonPassword={11}, ServiceVersion={12}, ServicePort={13}, ServerID={14}, ServerUUID={15}, ServerOSSerialNumber={16}, RunningInClusterMode={17}, ClusterGroup={18}, ClusterOwner={19}, ASClusterResource={20}, ServiceClusterResource={21}",
                ASServerFullName, MachineName, InstanceName, ServiceFolder, ServicePath, ServiceName, ServiceDescription, ServiceStatus, ServiceStartupType, ServiceLogonAccount, ServiceLogonUsername, ServiceLogonPassword, ServiceVersion, ServicePort, ServerID, ServerUUID, ServerOSSerialNumber, RunningInClusterMode, ClusterGroup, ClusterOwner, ASClusterResource, ServiceClusterResource);
        }

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Protected Methods
        protected void RaisePropertyChanged(string propertyName)
        {
            // Checking for null skips the call when no handler is attached, since invoking a null
            // delegate would throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

	/// <summary>
	/// Holds ServiceItem objects and adds lookups and orderings based on the ASServerFullName and
	/// InstanceName properties.
	/// </summary>
	public class ServiceItemsList : ObservableList<ServiceItem>
	{
		/// <summary>
		/// One object per list instance. None of the methods in this class lock on it.
		/// </summary>
		public object SyncObject = new object();

		public bool ContainsFullName(string fullName)
		{
			// Matching ignores case, so "srv1\inst" finds an item stored as "SRV1\INST". A null
			// result from Find is taken to mean no match.
			return Find(x => string.Equals(x.ASServerFullName, fullName, StringComparison.OrdinalIgnoreCase)) != null;
		}

		public bool ContainsInstanceName(string instanceName)
		{
			// Matches ignoring case in the same way, so two items on different machines with the
			// same instance name both satisfy this test.
			return Find(x => string.Equals(x.InstanceName, instanceName, StringComparison.OrdinalIgnoreCase)) != null;
		}

		#region Comparer
		/// <summary>
		/// Can be used as a Comparison&lt;ServiceItem&gt;. Names are ordered by ordinal value
		/// ignoring case, and a null name sorts before any non-null name. Both items must be
		/// non-null, because their properties are read directly.
		/// </summary>
		public static int ComparisonByFullName(ServiceItem x, ServiceItem y)
		{
			return StringComparer.OrdinalIgnoreCase.Compare(x.ASServerFullName, y.ASServerFullName);
		}

		/// <summary>
		/// Uses the same ordering as ComparisonByFullName, but on InstanceName. Items with equal
		/// instance names on different machines compare as 0.
		/// </summary>
		public static int ComparisonByInstanceName(ServiceItem x, ServiceItem y)
		{
			return StringComparer.OrdinalIgnoreCase.Compare(x.InstanceName, y.InstanceName);
		}
		#endregion
	}
}
