// Stand-in for the Windows machine behind the service manager and WMI: its state lives in plain
// text files in one folder (TELTATIA_MACHINE_DIR, default ~/.teltatia/machine) that the program,
// the tests and a shell all share. Every file holds "Property=value" lines; the layout:
//   os                                 Win32_OperatingSystem (SerialNumber, Caption, Version)
//   services/<ServiceName>             Win32_Service (DisplayName, PathName, State, StartMode, StartName, Description)
//   cluster/cluster                    MSCluster_Cluster (Name); without cluster/ there is no root\MSCluster
//   cluster/nodes/<NodeName>           MSCluster_Node (State: 0 up)
//   cluster/groups/<GroupName>         MSCluster_ResourceGroup (OwnerNode, State, ...)
//   cluster/resources/<ResourceName>   MSCluster_Resource (OwnerGroup, Type, State, RestartAction,
//                                      PrivateProperties.<Name>, Dependencies=name;name)
// The machines ".", "localhost" and Environment.MachineName are this machine; any other is unreachable.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WindowsHostStandIn
{
    internal static class Machine
    {
        public static readonly object Lock = new object();

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("TELTATIA_MACHINE_DIR");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".teltatia", "machine")
                    : folder;
            }
        }

        public static bool IsLocal(string machineName)
        {
            return machineName == "." || string.Equals(machineName, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(machineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The file of the named entry in a folder of the machine folder, matched ignoring case;
        /// null when there is none.
        /// </summary>
        public static string Find(string folder, string name)
        {
            return Names(folder).Where(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                .Select(n => Path.Combine(Folder, folder, n)).FirstOrDefault();
        }

        public static string[] Names(string folder)
        {
            var path = Path.Combine(Folder, folder);
            if (!Directory.Exists(path))
                return new string[0];
            return Directory.GetFiles(path).Select(Path.GetFileName).Where(n => !n.StartsWith(".")).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// The "key=value" lines of a file (keys ignore case); null when it does not exist.
        /// </summary>
        public static Dictionary<string, string> Read(string file)
        {
            if (file == null || !File.Exists(file))
                return null;
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var line in File.ReadAllLines(file))
            {
                var i = line.IndexOf('=');
                if (i > 0 && !line.StartsWith("#"))
                    values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
            return values;
        }

        public static void Write(string file, Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var temp = Path.Combine(Path.GetDirectoryName(file), "." + Path.GetFileName(file) + ".tmp");
            File.WriteAllLines(temp, values.Where(v => v.Value != null).Select(v => v.Key + "=" + v.Value));
            if (File.Exists(file))
                File.Delete(file);
            File.Move(temp, file);
        }

        /// <summary>
        /// Changes a service's State as the service manager would and returns the Win32 error code:
        /// 0, 1060 (no such service), 1056 (already running), 1058 (disabled), 1061 (cannot accept
        /// the control now) or 1062 (not started).
        /// </summary>
        public static int ControlService(string name, ServiceControl control)
        {
            lock (Lock)
            {
                var file = Find("services", name);
                var values = Read(file);
                if (values == null)
                    return 1060;
                string state;
                values.TryGetValue("State", out state);
                var stopped = string.IsNullOrEmpty(state) || string.Equals(state, "Stopped", StringComparison.OrdinalIgnoreCase);
                string newState;
                switch (control)
                {
                    case ServiceControl.Start:
                        if (!stopped)
                            return 1056;
                        string startMode;
                        if (values.TryGetValue("StartMode", out startMode) && string.Equals(startMode, "Disabled", StringComparison.OrdinalIgnoreCase))
                            return 1058;
                        newState = "Running";
                        break;
                    case ServiceControl.Stop:
                        if (stopped)
                            return 1062;
                        newState = "Stopped";
                        break;
                    case ServiceControl.Pause:
                        if (stopped)
                            return 1062;
                        if (!string.Equals(state, "Running", StringComparison.OrdinalIgnoreCase))
                            return 1061;
                        newState = "Paused";
                        break;
                    default:
                        if (stopped)
                            return 1062;
                        if (!string.Equals(state, "Paused", StringComparison.OrdinalIgnoreCase))
                            return 1061;
                        newState = "Running";
                        break;
                }
                values["State"] = newState;
                Write(file, values);
                return 0;
            }
        }
    }

    internal enum ServiceControl { Start, Stop, Pause, Continue }
}
