// Stand-in for the WMI service of a Windows machine: the classes, queries and methods the program
// uses, served from the machine folder (layout in Machine.cs). root\cimv2: Win32_Service,
// Win32_OperatingSystem; root\MSCluster (only when cluster/ exists): MSCluster_Cluster,
// MSCluster_Node, MSCluster_ResourceGroup, MSCluster_Resource and their associations. Queries:
// "SELECT * | a, b FROM Class [WHERE Prop = 'v' [AND ...]]" and
// "ASSOCIATORS OF {Class.Name="x"} WHERE AssocClass = X".

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace WindowsHostStandIn
{
    /// <summary>
    /// An object path: \\Server\Namespace:Class.Name="Key" (every part optional).
    /// </summary>
    internal class WmiPath
    {
        public string Server = ".";
        public string Namespace = @"root\cimv2";
        public string ClassName;
        public string Key;

        public static WmiPath Parse(string path, WmiPath scope = null)
        {
            var result = new WmiPath();
            if (scope != null)
            {
                result.Server = scope.Server;
                result.Namespace = scope.Namespace;
            }
            var rest = (path ?? string.Empty).Trim().Replace('/', '\\');
            var hasServer = rest.StartsWith(@"\\");
            if (hasServer)
            {
                var end = rest.IndexOf('\\', 2);
                result.Server = end < 0 ? rest.Substring(2) : rest.Substring(2, end - 2);
                rest = end < 0 ? string.Empty : rest.Substring(end + 1);
            }
            var colon = rest.IndexOf(':');
            if (colon >= 0 || hasServer || rest.Contains("\\"))
            {
                result.Namespace = colon >= 0 ? rest.Substring(0, colon) : rest;
                rest = colon >= 0 ? rest.Substring(colon + 1) : string.Empty;
            }
            if (rest.Length == 0)
                return result;
            var key = Regex.Match(rest, @"^(?<class>\w+)(?:\.\w+\s*=\s*(?:""(?<v>(?:[^""\\]|\\.)*)""|'(?<v>(?:[^'\\]|\\.)*)'))?$");
            if (!key.Success)
                throw new ManagementException(ManagementStatus.InvalidObjectPath, "Invalid object path");
            result.ClassName = key.Groups["class"].Value;
            if (key.Groups["v"].Success)
                result.Key = Provider.Unescape(key.Groups["v"].Value);
            return result;
        }

        public override string ToString()
        {
            var path = string.Format(@"\\{0}\{1}", Server, Namespace);
            if (ClassName != null)
                path += ":" + ClassName;
            if (Key != null)
                path += ".Name=\"" + Key.Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"";
            return path;
        }
    }

    internal static class Provider
    {
        private const string Cimv2 = @"root\cimv2";
        private const string Cluster = @"root\MSCluster";

        /// <summary>
        /// A class: its folder (one file per instance, named by the Name key) or single file,
        /// properties ("Name:type", type u uint32, b bool, S string[] as a;b, o embedded object as
        /// Prop.Name lines, else string) and defaults for missing lines.
        /// </summary>
        private class WmiClass
        {
            public string Namespace, Name, Folder;
            public bool Single;
            public string[][] Properties;
            public Dictionary<string, string> Defaults;

            public WmiClass(string ns, string name, string folder, bool single, string properties, string defaults)
            {
                Namespace = ns;
                Name = name;
                Folder = folder;
                Single = single;
                Properties = properties.Split(' ').Select(p => (p + ":").Split(':')).ToArray();
                Defaults = defaults.Split('|').Where(d => d.Length > 0).ToDictionary(d => d.Split('=')[0], d => d.Substring(d.IndexOf('=') + 1));
            }
        }

        /// <summary>
        /// When the os file is missing, Win32_OperatingSystem reports the fixed defaults listed
        /// here rather than the machine's own values. Likewise, without a cluster file
        /// MSCluster_Cluster is named CLUSTER, and a service file without a State line reads as
        /// Stopped.
        /// </summary>
        private static readonly WmiClass[] Classes =
        {
            new WmiClass(Cimv2, "Win32_Service", "services", false,
                "Name DisplayName Description PathName ServiceType ErrorControl StartMode StartName State",
                "ServiceType=Own Process|ErrorControl=Normal|StartMode=Manual|StartName=LocalSystem|State=Stopped"),
            new WmiClass(Cimv2, "Win32_OperatingSystem", "os", true, "Name Caption Version SerialNumber",
                "Name=Microsoft Windows Server 2008 R2 Enterprise|Caption=Microsoft Windows Server 2008 R2 Enterprise|Version=6.1.7601|SerialNumber=00486-001-0001076-84000"),
            new WmiClass(Cluster, "MSCluster_Cluster", "cluster/cluster", true, "Name", "Name=CLUSTER"),
            new WmiClass(Cluster, "MSCluster_Node", "cluster/nodes", false, "Name State:u", "State=0"),
            new WmiClass(Cluster, "MSCluster_ResourceGroup", "cluster/groups", false,
                "Name Caption Description InstallDate Status Flags:u Characteristics:u State:u AutoFailbackType:u FailbackWindowEnd:u FailbackWindowStart:u FailoverPeriod:u FailoverThreshold:u AntiAffinityClassNames:S PersistentState:b PrivateProperties:o InternalState OwnerNode",
                "State=0|Status=OK"),
            new WmiClass(Cluster, "MSCluster_Resource", "cluster/resources", false,
                "Name Description Type State:u Status RestartAction:u SeparateMonitor:b PrivateProperties:o OwnerGroup OwnerNode",
                "State=3|Status=OK|RestartAction=2|SeparateMonitor=False"),
        };

        /// <summary>
        /// In-parameters of each method, in order.
        /// </summary>
        private static readonly Dictionary<string, string> Methods = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Win32_Service.Create", "Name DisplayName PathName ServiceType ErrorControl StartMode DesktopInteract StartName StartPassword LoadOrderGroup LoadOrderGroupDependencies ServiceDependencies" },
            { "Win32_Service.Delete", "" },
            { "Win32_Service.Change", "StartName StartPassword" },
            { "MSCluster_Resource.CreateResource", "Group ResourceName ResourceType SeparateMonitor" },
            { "MSCluster_Resource.BringOnline", "TimeOut" },
            { "MSCluster_Resource.TakeOffline", "TimeOut" },
            { "MSCluster_Resource.DeleteResource", "" },
            { "MSCluster_Resource.AddDependency", "Resource" },
        };

        public static string Unescape(string value)
        {
            return Regex.Replace(value, @"\\(.)", "$1");
        }

        #region Queries
        public static List<ManagementBaseObject> Query(WmiPath scope, string query)
        {
            CheckNamespace(scope);
            var select = Regex.Match(query ?? string.Empty, @"^\s*SELECT\s+(?<props>.+?)\s+FROM\s+(?<class>\w+)(?:\s+WHERE\s+(?<where>.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (select.Success)
            {
                var cls = FindClass(scope.Namespace, select.Groups["class"].Value);
                var conditions = ParseWhere(cls, select.Groups["where"].Success ? select.Groups["where"].Value : null);
                var selected = select.Groups["props"].Value.Trim() == "*" ? null : select.Groups["props"].Value.Split(',').Select(p => p.Trim()).ToArray();
                if (selected != null && selected.Any(p => !cls.Properties.Any(c => string.Equals(c[0], p, StringComparison.OrdinalIgnoreCase))))
                    throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query");
                var result = new List<ManagementBaseObject>();
                foreach (var instance in Instances(cls).Where(o => conditions.All(c => string.Equals(Text(o.Values[c.Key]), c.Value, StringComparison.OrdinalIgnoreCase))))
                {
                    if (selected != null)
                        instance.Values = selected.ToDictionary(p => p, p => instance.Values[p], StringComparer.OrdinalIgnoreCase);
                    result.Add(instance);
                }
                return result;
            }
            // Only a single AssocClass condition is understood here. ResultClass, Role and the
            // other ASSOCIATORS OF clauses that WMI accepts give InvalidQuery in this stub.
            var associators = Regex.Match(query ?? string.Empty, @"^\s*ASSOCIATORS\s+OF\s+\{(?<path>[^}]+)\}\s+WHERE\s+AssocClass\s*=\s*(?<assoc>\w+)\s*$", RegexOptions.IgnoreCase);
            if (associators.Success)
                return Associators(Load(WmiPath.Parse(associators.Groups["path"].Value, scope)), associators.Groups["assoc"].Value).Cast<ManagementBaseObject>().ToList();
            throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query");
        }

        private static List<KeyValuePair<string, string>> ParseWhere(WmiClass cls, string where)
        {
            var conditions = new List<KeyValuePair<string, string>>();
            while (where != null)
            {
                // Only equality tests joined by AND are parsed. OR, NOT, LIKE, <> and range
                // comparisons, which WMI evaluates, give InvalidQuery here, as do tests on
                // embedded-object properties.
                var condition = Regex.Match(where, @"^\s*(?<p>\w+)\s*=\s*(?:'(?<v>(?:[^'\\]|\\.)*)'|""(?<v>(?:[^""\\]|\\.)*)""|(?<v>[^\s'""]+))\s*(?:AND\s+(?<rest>.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                var property = condition.Success ? cls.Properties.FirstOrDefault(p => string.Equals(p[0], condition.Groups["p"].Value, StringComparison.OrdinalIgnoreCase)) : null;
                if (property == null || property[1] == "o")
                    throw new ManagementException(ManagementStatus.InvalidQuery, "Invalid query");
                conditions.Add(new KeyValuePair<string, string>(property[0], Unescape(condition.Groups["v"].Value)));
                where = condition.Groups["rest"].Success ? condition.Groups["rest"].Value : null;
            }
            return conditions;
        }

        private static IEnumerable<ManagementObject> Associators(ManagementObject source, string assocClass)
        {
            var name = source.WmiPath.Key;
            switch (source.WmiPath.ClassName.ToLowerInvariant() + "/" + assocClass.ToLowerInvariant())
            {
                case "mscluster_node/mscluster_nodetoactivegroup":
                    return Instances("MSCluster_ResourceGroup").Where(g => SameName(g["OwnerNode"], name));
                case "mscluster_resourcegroup/mscluster_nodetoactivegroup":
                    return Instances("MSCluster_Node").Where(n => SameName(source["OwnerNode"], n.WmiPath.Key));
                case "mscluster_resourcegroup/mscluster_resourcegrouptoresource":
                    return Instances("MSCluster_Resource").Where(r => SameName(r["OwnerGroup"], name));
                case "mscluster_resource/mscluster_resourcegrouptoresource":
                    return Instances("MSCluster_ResourceGroup").Where(g => SameName(source["OwnerGroup"], g.WmiPath.Key));
                case "mscluster_resource/mscluster_resourcetodependentresource":
                    return Instances("MSCluster_Resource").Where(r => Dependencies(name).Contains(r.WmiPath.Key, StringComparer.OrdinalIgnoreCase)
                        || Dependencies(r.WmiPath.Key).Contains(name, StringComparer.OrdinalIgnoreCase));
                default:
                    return new ManagementObject[0];
            }
        }
        #endregion

        #region Instances
        public static ManagementObject Load(WmiPath path)
        {
            CheckNamespace(path);
            var cls = FindClass(path.Namespace, path.ClassName);
            if (path.Key == null)
                return new ManagementObject(path, cls.Properties.ToDictionary(p => p[0], p => (object)null, StringComparer.OrdinalIgnoreCase));
            var instance = Instances(cls).FirstOrDefault(o => string.Equals(o.WmiPath.Key, path.Key, StringComparison.OrdinalIgnoreCase));
            if (instance == null)
                throw new ManagementException(ManagementStatus.NotFound, "Not found");
            return instance;
        }

        public static void Put(WmiPath path, Dictionary<string, object> values)
        {
            var instance = Load(path);
            var cls = FindClass(instance.WmiPath.Namespace, instance.WmiPath.ClassName);
            lock (Machine.Lock)
            {
                var file = InstanceFile(cls, instance.WmiPath.Key);
                var lines = Machine.Read(file) ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var property in cls.Properties.Where(p => p[0] != "Name" && p[0] != "OwnerNode"))
                {
                    object value;
                    if (!values.TryGetValue(property[0], out value))
                        continue;
                    if (property[1] == "o")
                    {
                        foreach (var key in lines.Keys.Where(k => k.StartsWith(property[0] + ".", StringComparison.OrdinalIgnoreCase)).ToList())
                            lines.Remove(key);
                        if (value != null)
                            foreach (var embedded in ((ManagementBaseObject)value).Values)
                                lines[property[0] + "." + embedded.Key] = Text(embedded.Value) ?? string.Empty;
                    }
                    else
                        lines[property[0]] = Text(value);
                }
                Machine.Write(file, lines);
            }
        }

        public static void Delete(WmiPath path)
        {
            var instance = Load(path);
            File.Delete(InstanceFile(FindClass(path.Namespace, instance.WmiPath.ClassName), instance.WmiPath.Key));
        }

        private static IEnumerable<ManagementObject> Instances(string className)
        {
            return Instances(Classes.First(c => c.Name == className));
        }

        private static IEnumerable<ManagementObject> Instances(WmiClass cls)
        {
            if (cls.Single)
                return new[] { Build(cls, null, Machine.Read(Path.Combine(Machine.Folder, cls.Folder)) ?? new Dictionary<string, string>()) };
            return Machine.Names(cls.Folder).Select(n => Build(cls, n, Machine.Read(Path.Combine(Machine.Folder, cls.Folder, n)))).Where(o => o != null);
        }

        private static ManagementObject Build(WmiClass cls, string name, Dictionary<string, string> lines)
        {
            if (lines == null)
                return null;
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var property in cls.Properties)
            {
                string text;
                if (property[1] == "o")
                {
                    var embedded = new ManagementBaseObject();
                    foreach (var line in lines.Where(l => l.Key.StartsWith(property[0] + ".", StringComparison.OrdinalIgnoreCase)))
                        embedded.Values[line.Key.Substring(property[0].Length + 1)] = line.Value;
                    values[property[0]] = embedded;
                }
                else if (lines.TryGetValue(property[0], out text) || cls.Defaults.TryGetValue(property[0], out text))
                    values[property[0]] = property[1] == "u" ? uint.Parse(text, CultureInfo.InvariantCulture)
                        : property[1] == "b" ? bool.Parse(text)
                        : property[1] == "S" ? text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                        : (object)text;
                else
                    values[property[0]] = null;
            }
            if (name != null)
                values["Name"] = name;
            if (cls.Name == "Win32_Service" && values["DisplayName"] == null)
                values["DisplayName"] = name;
            if (cls.Name == "MSCluster_Resource")
                values["OwnerNode"] = GroupOwner(values["OwnerGroup"] as string);
            var path = new WmiPath { Server = Environment.MachineName, Namespace = cls.Namespace, ClassName = cls.Name, Key = (string)values["Name"] };
            return new ManagementObject(path, values);
        }

        private static string InstanceFile(WmiClass cls, string name)
        {
            return cls.Single ? Path.Combine(Machine.Folder, cls.Folder) : Machine.Find(cls.Folder, name);
        }

        private static WmiClass FindClass(string ns, string className)
        {
            var cls = Classes.FirstOrDefault(c => string.Equals(c.Namespace, ns, StringComparison.OrdinalIgnoreCase) && string.Equals(c.Name, className, StringComparison.OrdinalIgnoreCase));
            if (cls == null)
                throw new ManagementException(ManagementStatus.InvalidClass, "Invalid class");
            return cls;
        }

        private static void CheckNamespace(WmiPath path)
        {
            // Any machine other than this one fails here as if it were unreachable, whereas WMI
            // would connect to it.
            if (!Machine.IsLocal(path.Server))
                throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
            var ns = path.Namespace.TrimStart('\\');
            if (!string.Equals(ns, Cimv2, StringComparison.OrdinalIgnoreCase)
                && !(string.Equals(ns, Cluster, StringComparison.OrdinalIgnoreCase) && Directory.Exists(Path.Combine(Machine.Folder, "cluster"))))
                throw new ManagementException(ManagementStatus.InvalidNamespace, "Invalid namespace");
            path.Namespace = string.Equals(ns, Cimv2, StringComparison.OrdinalIgnoreCase) ? Cimv2 : Cluster;
        }

        private static string Text(object value)
        {
            if (value is string[])
                return string.Join(";", (string[])value);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool SameName(object a, string b)
        {
            return a != null && string.Equals((string)a, b, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Methods
        public static ManagementBaseObject MethodParameters(WmiPath path, string method)
        {
            CheckNamespace(path);
            var cls = FindClass(path.Namespace, path.ClassName);
            string names;
            if (!Methods.TryGetValue(cls.Name + "." + method, out names))
                throw new ManagementException(ManagementStatus.InvalidMethod, "Invalid method");
            var parameters = new ManagementBaseObject();
            foreach (var name in names.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                parameters.Values[name] = null;
            return parameters;
        }

        /// <summary>
        /// Win32_Service methods answer with ReturnValue as Windows does; cluster methods throw
        /// ManagementException on failure.
        /// </summary>
        public static ManagementBaseObject Invoke(WmiPath path, string method, ManagementBaseObject inParameters)
        {
            MethodParameters(path, method);
            var p = inParameters.Values;
            var name = path.Key;
            if (!method.StartsWith("Create", StringComparison.OrdinalIgnoreCase))
                name = Load(path).WmiPath.Key ?? throw new ManagementException(ManagementStatus.InvalidMethod, "Invalid method");
            lock (Machine.Lock)
            {
                switch (path.ClassName.ToLowerInvariant() + "." + method.ToLowerInvariant())
                {
                    case "win32_service.create":
                        return Result(CreateService(p));
                    case "win32_service.delete":
                        Delete(path);
                        return Result(0);
                    // Only StartName is applied, and StartPassword is ignored. In Windows,
                    // Win32_Service.Change also takes display name, path, start mode, error
                    // control and dependencies and applies them.
                    case "win32_service.change":
                        if (p["StartName"] != null)
                            Put(path, new Dictionary<string, object> { { "StartName", p["StartName"] } });
                        return Result(0);
                    case "mscluster_resource.createresource":
                        CreateResource((string)p["Group"], (string)p["ResourceName"], (string)p["ResourceType"], Convert.ToBoolean(p["SeparateMonitor"]));
                        break;
                    // TimeOut is ignored. The state change, including any dependencies and the
                    // Windows service, completes before the call returns.
                    case "mscluster_resource.bringonline":
                        SetResourceOnline(name, true);
                        break;
                    case "mscluster_resource.takeoffline":
                        SetResourceOnline(name, false);
                        break;
                    case "mscluster_resource.deleteresource":
                        var state = Convert.ToUInt32(Load(path)["State"]);
                        if (state != 3 && state != 4)
                            throw new ManagementException(ManagementStatus.Failed, string.Format("The cluster resource '{0}' is neither offline nor failed (state {1}).", name, state));
                        Delete(path);
                        break;
                    case "mscluster_resource.adddependency":
                        var dependency = (string)p["Resource"];
                        // Only the existence of the dependency is checked. The cluster service
                        // also refuses a dependency on a resource in another group or on the
                        // resource itself.
                        if (Machine.Find("cluster/resources", dependency ?? string.Empty) == null)
                            throw new ManagementException(ManagementStatus.NotFound, "Not found");
                        var file = Machine.Find("cluster/resources", name);
                        var lines = Machine.Read(file);
                        lines["Dependencies"] = string.Join(";", Dependencies(name).Concat(new[] { dependency }).Distinct(StringComparer.OrdinalIgnoreCase));
                        Machine.Write(file, lines);
                        break;
                }
            }
            return new ManagementBaseObject();
        }

        private static ManagementBaseObject Result(uint returnValue)
        {
            var result = new ManagementBaseObject();
            result.Values["ReturnValue"] = returnValue;
            return result;
        }

        /// <summary>
        /// 0, 21 (invalid parameter) or 23 (service exists), as Win32_Service.Create answers.
        /// </summary>
        private static uint CreateService(Dictionary<string, object> p)
        {
            var name = p["Name"] as string;
            var startMode = (p["StartMode"] as string) ?? "Manual";
            var modes = new[] { "Boot", "System", "Automatic", "Manual", "Disabled" };
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(p["PathName"] as string) || !modes.Contains(startMode, StringComparer.OrdinalIgnoreCase))
                return 21;
            if (Machine.Find("services", name) != null)
                return 23;
            // Only the display name, path, start mode and account are recorded. ServiceType,
            // ErrorControl, DesktopInteract, StartPassword, the load order group and
            // ServiceDependencies are accepted but ignored, whereas Windows applies them when it
            // creates a service.
            Machine.Write(Path.Combine(Machine.Folder, "services", name), new Dictionary<string, string>
            {
                { "DisplayName", (p["DisplayName"] as string) ?? name },
                { "PathName", (string)p["PathName"] },
                { "StartMode", string.Equals(startMode, "Automatic", StringComparison.OrdinalIgnoreCase) ? "Auto" : startMode },
                { "StartName", (p["StartName"] as string) ?? "LocalSystem" },
                { "State", "Stopped" },
            });
            return 0;
        }

        private static void CreateResource(string group, string name, string type, bool separateMonitor)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(type))
                throw new ManagementException(ManagementStatus.InvalidParameter, "Invalid parameter");
            if (Machine.Find("cluster/groups", group ?? string.Empty) == null)
                throw new ManagementException(ManagementStatus.NotFound, string.Format("The cluster group '{0}' was not found.", group));
            if (Machine.Find("cluster/resources", name) != null)
                throw new ManagementException(ManagementStatus.AlreadyExists, string.Format("The cluster resource '{0}' already exists.", name));
            var lines = new Dictionary<string, string>
            {
                { "OwnerGroup", group },
                { "Type", type },
                { "State", "3" },
                { "SeparateMonitor", separateMonitor.ToString() },
            };
            if (string.Equals(type, "Generic Service", StringComparison.OrdinalIgnoreCase))
            {
                lines["PrivateProperties.ServiceName"] = string.Empty;
                lines["PrivateProperties.StartupParameters"] = string.Empty;
                lines["PrivateProperties.UseNetworkName"] = "0";
            }
            Machine.Write(Path.Combine(Machine.Folder, "cluster", "resources", name), lines);
        }

        /// <summary>
        /// Online first brings what the resource depends on online, offline first takes its
        /// dependents offline. A Generic Service resource of a group on this node starts or stops
        /// its Windows service; when the service cannot start the resource fails.
        /// </summary>
        private static void SetResourceOnline(string name, bool online)
        {
            var file = Machine.Find("cluster/resources", name);
            var lines = Machine.Read(file);
            if (online)
            {
                foreach (var dependency in Dependencies(name))
                    SetResourceOnline(dependency, true);
            }
            else
            {
                foreach (var dependent in Machine.Names("cluster/resources").Where(r => Dependencies(r).Contains(name, StringComparer.OrdinalIgnoreCase)))
                    SetResourceOnline(dependent, false);
            }
            string type, service, group;
            lines.TryGetValue("Type", out type);
            lines.TryGetValue("PrivateProperties.ServiceName", out service);
            lines.TryGetValue("OwnerGroup", out group);
            if (string.Equals(type, "Generic Service", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(service)
                && Machine.IsLocal(GroupOwner(group) ?? string.Empty))
            {
                var error = Machine.ControlService(service, online ? ServiceControl.Start : ServiceControl.Stop);
                if (online && error != 0 && error != 1056)
                {
                    lines["State"] = "4";
                    Machine.Write(file, lines);
                    throw new ManagementException(ManagementStatus.Failed, string.Format("The cluster resource '{0}' failed: its service '{1}' could not be started (error {2}).", name, service, error));
                }
            }
            lines["State"] = online ? "2" : "3";
            Machine.Write(file, lines);
        }

        private static string[] Dependencies(string resource)
        {
            var lines = Machine.Read(Machine.Find("cluster/resources", resource));
            string dependencies;
            return lines != null && lines.TryGetValue("Dependencies", out dependencies)
                ? dependencies.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
        }

        private static string GroupOwner(string group)
        {
            var lines = Machine.Read(Machine.Find("cluster/groups", group ?? string.Empty));
            string owner = null;
            if (lines != null)
                lines.TryGetValue("OwnerNode", out owner);
            return owner;
        }
        #endregion
    }
}
