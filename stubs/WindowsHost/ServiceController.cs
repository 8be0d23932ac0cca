// Stand-in for System.ServiceProcess (Windows' service manager): the members the program calls,
// with the framework's signatures, over the services/ files of the machine folder (Machine.cs).
// State changes take effect at once.

using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using WindowsHostStandIn;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public enum ServiceAccount
    {
        LocalService = 0,
        NetworkService = 1,
        LocalSystem = 2,
        User = 3
    }

    [Serializable]
    public class TimeoutException : SystemException
    {
        public TimeoutException() { }
        public TimeoutException(string message) : base(message) { }
        public TimeoutException(string message, Exception innerException) : base(message, innerException) { }
        protected TimeoutException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public class ServiceController : Component
    {
        private string _displayName;
        private ServiceControllerStatus? _status;

        public ServiceController(string name) : this(name, ".")
        {
        }

        public ServiceController(string name, string machineName)
        {
            // The real ServiceController also rejects machine names that are malformed, not only
            // empty ones, but this stub accepts any non-empty string here and leaves other machine
            // names to the local-machine check made on first use.
            if (string.IsNullOrEmpty(machineName))
                throw new ArgumentException(string.Format("MachineName value {0} is invalid.", machineName));
            ServiceName = name;
            MachineName = machineName;
        }

        public string ServiceName { get; set; }

        public string MachineName { get; set; }

        public string DisplayName
        {
            get
            {
                if (_displayName == null)
                    Load();
                return _displayName;
            }
        }

        /// <summary>
        /// Read once and kept until Refresh, as the framework does.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (_status == null)
                    Load();
                return _status.Value;
            }
        }

        public static ServiceController[] GetServices()
        {
            return GetServices(".");
        }

        public static ServiceController[] GetServices(string machineName)
        {
            CheckMachine(machineName);
            return Machine.Names("services").Select(n => new ServiceController(n, machineName)).ToArray();
        }

        public void Refresh()
        {
            _status = null;
            _displayName = null;
        }

        public void Start()
        {
            Control(ServiceControl.Start, "Cannot start service {0} on computer '{1}'.");
        }

        public void Stop()
        {
            Control(ServiceControl.Stop, "Cannot stop {0} service on computer '{1}'.");
        }

        public void Pause()
        {
            Control(ServiceControl.Pause, "Cannot pause {0} service on computer '{1}'.");
        }

        public void Continue()
        {
            Control(ServiceControl.Continue, "Cannot resume {0} service on computer '{1}'.");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        /// <summary>
        /// The framework's WaitForStatus first throws InvalidEnumArgumentException for a status
        /// value outside the enum; this stub has no such check, so an undefined value never matches
        /// and the loop runs until the timeout.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var start = DateTime.UtcNow;
            Refresh();
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow - start > timeout)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
                Refresh();
            }
        }

        private static void CheckMachine(string machineName)
        {
            if (!Machine.IsLocal(machineName))
                throw new InvalidOperationException(string.Format("Cannot open Service Control Manager on computer '{0}'. This operation might require other privileges.", machineName), new Win32Exception(1722));
        }

        private void Load()
        {
            CheckMachine(MachineName);
            var values = Machine.Read(Machine.Find("services", ServiceName));
            if (values == null)
                throw new InvalidOperationException(string.Format("Service {0} was not found on computer '{1}'.", ServiceName, MachineName), new Win32Exception(1060));
            string state, displayName;
            values.TryGetValue("State", out state);
            _status = string.IsNullOrEmpty(state) ? ServiceControllerStatus.Stopped : (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), state.Replace(" ", ""), true);
            _displayName = values.TryGetValue("DisplayName", out displayName) ? displayName : ServiceName;
        }

        private void Control(ServiceControl control, string message)
        {
            CheckMachine(MachineName);
            var error = Machine.ControlService(ServiceName, control);
            if (error != 0)
                throw new InvalidOperationException(string.Format(message, ServiceName, MachineName), new Win32Exception(error));
        }
    }
}
