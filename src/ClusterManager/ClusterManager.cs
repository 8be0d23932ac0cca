/*
 * Reads and changes a failover cluster through WMI on one named node. It uses root\MSCluster for
 * cluster objects and root\cimv2 for the node's OS version, which the constructor reads once.
 * Queries build WQL strings, escape names for the quote they sit in, and wrap the results as
 * ClusterGroup or ClusterResource. Each change first looks the resource up by name, throwing
 * ClusterManagerException if it is absent, then invokes the WMI method on that instance.
 * GetPropertyValue and GetPropertyEnum are the shared converters the wrappers use to turn WMI
 * properties into typed fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;

namespace TeltaTia.ClusterManager
{
   /// <summary>
   /// Reads and changes a failover cluster through the root\MSCluster WMI namespace of one node.
   /// Every call throws ManagementException when the node has no cluster or cannot be reached.
   /// </summary>
   public class ClusterManager
   {
      /// <summary>
      /// Passed as the timeout argument of BringOnline and TakeOffline, in seconds.
      /// </summary>
      const uint TimeOutSeconds = 60;
      readonly string _machineName;
      readonly string _namespacePath;
      readonly ManagementScope _scope;

      public WindowsOperationSystem OperationSystem { get; private set; }

      public ClusterManager(string machineName)
      {
         _machineName = machineName;
         _namespacePath = string.Format(@"\\{0}\root\MSCluster", machineName);
         _scope = new ManagementScope(_namespacePath);
         // Runs a remote query, so constructing the manager contacts the node and can throw.
         OperationSystem = ReadOperationSystem();
      }

      #region Queries
      public string[] GetNodeNames()
      {
         return Query("SELECT Name FROM MSCluster_Node").Select(o => GetPropertyValue<string>(o, "Name")).ToArray();
      }

      public List<ClusterGroup> GetGroups()
      {
         return Query("SELECT * FROM MSCluster_ResourceGroup").Select(o => new ClusterGroup(o)).ToList();
      }

      /// <summary>
      /// The node the group is active on, or null.
      /// </summary>
      public string GetGroupOwnerNode(ClusterGroup group)
      {
         // Walks from the group instance to whatever node is linked through the active-group
         // association class.
         return Query(Associators("MSCluster_ResourceGroup", group.Name, "MSCluster_NodeToActiveGroup"))
            .Select(o => GetPropertyValue<string>(o, "Name")).FirstOrDefault();
      }

      public List<ClusterResource> GetGroupResources(ClusterGroup group)
      {
         return Query(Associators("MSCluster_ResourceGroup", group.Name, "MSCluster_ResourceGroupToResource"))
            .Select(o => new ClusterResource(o)).ToList();
      }

      /// <summary>
      /// Null when no resource has that name.
      /// </summary>
      public ClusterResource GetResource(string name)
      {
         // The name is escaped for single quotes, so Disk 'A' is sent as Disk \'A\' inside the
         // quoted WQL literal.
         return Query(string.Format("SELECT * FROM MSCluster_Resource WHERE Name = '{0}'", Escape(name, '\'')))
            .Select(o => new ClusterResource(o)).FirstOrDefault();
      }
      #endregion

      #region Changes
      public ClusterResource CreateResource(string group, string name, string type, bool separateMonitor)
      {
         // CreateResource is a static method of the WMI class, so it is invoked on the class
         // rather than on an instance.
         using (var resourceClass = new ManagementClass(_namespacePath + ":MSCluster_Resource"))
         {
            var inParams = resourceClass.GetMethodParameters("CreateResource");
            inParams["Group"] = group;
            inParams["ResourceName"] = name;
            inParams["ResourceType"] = type;
            inParams["SeparateMonitor"] = separateMonitor;
            resourceClass.InvokeMethod("CreateResource", inParams, null);
         }
         // Looks the new resource up again by name to return a wrapper; this throws
         // ClusterManagerException if it cannot be found.
         return GetExistingResource(name);
      }

      /// <summary>
      /// Takes the resource offline first: the cluster deletes only an offline or failed resource.
      /// </summary>
      public void DeleteResource(string name)
      {
         using (var resource = GetExistingResource(name))
         {
            resource.Instance.InvokeMethod("TakeOffline", new object[] { TimeOutSeconds });
            resource.Instance.InvokeMethod("DeleteResource", null, null);
         }
      }

      public void BringResourceOnline(string name)
      {
         using (var resource = GetExistingResource(name))
         {
            resource.Instance.InvokeMethod("BringOnline", new object[] { TimeOutSeconds });
         }
      }

      public void TakeResourceOffline(string name)
      {
         using (var resource = GetExistingResource(name))
         {
            resource.Instance.InvokeMethod("TakeOffline", new object[] { TimeOutSeconds });
         }
      }

      /// <summary>
      /// Makes the resource depend on each named resource, so the cluster brings those online
      /// first.
      /// </summary>
      public void SetDependentResourcesByResource(ClusterResource resource, string[] names)
      {
         // Dependencies are added one at a time; if an AddDependency call throws, the earlier ones
         // stay in place.
         foreach (var name in names)
         {
            resource.Instance.InvokeMethod("AddDependency", new object[] { name });
         }
      }
      #endregion

      #region Property helpers
      /// <summary>
      /// The property converted to T; default(T) when it is missing or null. DMTF date strings
      /// become DateTime.
      /// </summary>
      public static T GetPropertyValue<T>(ManagementBaseObject obj, string name)
      {
         object value;
         try
         {
            // Indexing a property the class lacks throws ManagementException, which is treated the
            // same as a null value.
            value = obj[name];
         }
         catch (ManagementException)
         {
            return default(T);
         }
         if (value == null)
            return default(T);
         // An exact type match returns at once, so a uint requested as uint is not converted.
         if (value is T)
            return (T)value;
         // Nullable targets convert to their underlying type: for int?, a uint 5 becomes int 5
         // through ChangeType.
         var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
         // WMI returns datetimes as DMTF-format strings, which ChangeType cannot parse.
         if (type == typeof(DateTime) && value is string)
            return (T)(object)ManagementDateTimeConverter.ToDateTime((string)value);
         return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
      }

      /// <summary>
      /// Maps a numeric or string property to TEnum; defaultValue when it is missing, not a TRaw or
      /// an unknown string.
      /// </summary>
      public static TEnum GetPropertyEnum<TRaw, TEnum>(ManagementBaseObject obj, string name, TEnum defaultValue) where TEnum : struct
      {
         // Read as object so that nothing is converted yet; the TRaw check then rejects values of
         // another type, such as a string State when TRaw is uint.
         var raw = GetPropertyValue<object>(obj, name);
         if (!(raw is TRaw))
            return defaultValue;
         if (raw is string)
         {
            TEnum parsed;
            // Spaces are removed and case is ignored, so "pred fail" parses as PredFail; any other
            // unknown word gives defaultValue.
            return Enum.TryParse(((string)raw).Replace(" ", ""), true, out parsed) ? parsed : defaultValue;
         }
         // Numbers are not range-checked: State 129 maps to OnlinePending, and a number with no
         // member still becomes that numeric value of TEnum.
         return (TEnum)Enum.ToObject(typeof(TEnum), Convert.ToInt64(raw));
      }
      #endregion

      #region Private methods
      List<ManagementObject> Query(string wql)
      {
         using (var searcher = new ManagementObjectSearcher(_scope, new ObjectQuery(wql)))
         using (var results = searcher.Get())
         {
            // The results are turned into a list before the searcher and the collection are
            // disposed.
            return results.Cast<ManagementObject>().ToList();
         }
      }

      ClusterResource GetExistingResource(string name)
      {
         var resource = GetResource(name);
         if (resource == null)
            throw new ClusterManagerException(string.Format(ClusterResources.Error_ResourceNotFound, name));
         return resource;
      }

      static string Associators(string className, string name, string assocClass)
      {
         // Braces are doubled for string.Format; group SQL with MSCluster_NodeToActiveGroup gives
         // ASSOCIATORS OF {MSCluster_ResourceGroup.Name="SQL"} WHERE AssocClass =
         // MSCluster_NodeToActiveGroup.
         return string.Format("ASSOCIATORS OF {{{0}.Name=\"{1}\"}} WHERE AssocClass = {2}", className, Escape(name, '"'), assocClass);
      }

      static string Escape(string value, char quote)
      {
         // Backslashes are doubled first, so the backslash added before each quote is not doubled
         // again: with quote ', a\b becomes a\\b and x'y becomes x\'y.
         return value.Replace(@"\", @"\\").Replace(quote.ToString(), @"\" + quote);
      }

      WindowsOperationSystem ReadOperationSystem()
      {
         var query = new ObjectQuery("SELECT Version FROM Win32_OperatingSystem");
         // Queries root\cimv2 on the same machine rather than the cluster namespace.
         using (var searcher = new ManagementObjectSearcher(new ManagementScope(string.Format(@"\\{0}\root\cimv2", _machineName)), query))
         using (var results = searcher.Get())
         {
            foreach (ManagementBaseObject os in results)
            {
               var version = new Version(GetPropertyValue<string>(os, "Version"));
               // Any major version of 10 or above counts as Windows2016.
               if (version.Major >= 10) return WindowsOperationSystem.Windows2016;
               // Relies on the enum order: minors 0 to 3 are added to Windows2008, so 6.1 gives
               // Windows2008R2 and 6.3 gives Windows2012R2.
               if (version.Major == 6 && version.Minor <= 3) return WindowsOperationSystem.Windows2008 + version.Minor;
            }
         }
         // Reached for 5.x, for 6.x with a minor above 3, or when the query returns no rows.
         return WindowsOperationSystem.Unknown;
      }
      #endregion
   }
}
