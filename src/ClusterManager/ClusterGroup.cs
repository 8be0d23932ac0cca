/*
 * Wraps a WMI cluster resource group object, copying its properties into typed members and writing
 * edited values back to the same object. The constructor accepts the object only if its text
 * contains the MSCluster_ResourceGroup class path, otherwise it throws. It then loads every
 * property through the ClusterManager helpers. SaveToManagementObject copies a subset of the
 * members into the wrapped object and commits them with Put. Two of those properties are written
 * only on the Windows 2008 family. Dispose releases the wrapped object.
 */
using System;
using System.Management;

namespace TeltaTia.ClusterManager
{
   public class ClusterGroup: IDisposable
   {
      #region Private members
      /// <summary>
      /// Set once in the constructor; Save writes into this object and Dispose releases it.
      /// </summary>
      readonly ManagementObject _instance;
      #endregion Private members

      #region Public properties
      public ManagementObject Instance
      {
         get { return _instance; }
      }

      public string Caption { get; internal set; }
      public string Description { get; set; }
      public DateTime? InstallDate { get; internal set; }
      public string Name { get; internal set; }
      public StatusResource Status { get; set; }
      public uint Flags { get; set; }
      public CharacteristicsGroup Characteristics { get; set; }
      public StateGroupResources State { get; set; }
      public uint AutoFailbackType { get; set; }
      public uint FailbackWindowEnd { get; set; }
      public uint FailbackWindowStart { get; set; }
      public uint FailoverPeriod { get; set; }
      public uint FailoverThreshold { get; set; }
      public string[] AntiAffinityClassNames { get; set; }
      public bool PersistentState { get; set; }
      public ClusterPrivateProperties PrivateProperties { get; set; }
      public string InternalState { get; internal set; }
      #endregion

      #region Constructors
      /// <summary>
      /// Seeds the three enum properties with their Unknown values; the public constructor chains
      /// here before any loading happens.
      /// </summary>
      private ClusterGroup()
      {
         State = StateGroupResources.StateUnknown;
         Status = StatusResource.Unknown;
         Characteristics = CharacteristicsGroup.Unknown;
      }

      public ClusterGroup(ManagementObject queryObj) : this()
      {
         // The class check is a substring match on the object's string form, so a mismatch throws
         // before _instance is assigned or anything is loaded.
         var mngObject = queryObj.ToString();
         if (mngObject.IndexOf(@"\root\MSCluster:MSCluster_ResourceGroup") == -1)
         {
            throw new ClusterManagerException(string.Format(ClusterResources.Error_TypeClassInvalid,mngObject, @"\root\MSCluster:MSCluster_ResourceGroup"));
         }
         _instance = queryObj;
         LoadFromManagementObject(queryObj);
      }
      #endregion Constructors

      #region Public methods
      /// <summary>
      /// Overwrites every property from queryObj; the three enum properties pass their Unknown
      /// value as the fallback to GetPropertyEnum. It does not replace Instance, so Save still
      /// targets the constructor's object.
      /// </summary>
      public void LoadFromManagementObject(ManagementObject queryObj)
      {
         AntiAffinityClassNames = ClusterManager.GetPropertyValue<string[]>(queryObj, "AntiAffinityClassNames");
         AutoFailbackType = ClusterManager.GetPropertyValue<uint>(queryObj, "AutoFailbackType");
         Caption = ClusterManager.GetPropertyValue<string>(queryObj, "Caption");
         Characteristics = ClusterManager.GetPropertyEnum<uint, CharacteristicsGroup>(queryObj, "Characteristics", CharacteristicsGroup.Unknown);
         Description = ClusterManager.GetPropertyValue<string>(queryObj, "Description");
         FailbackWindowEnd = ClusterManager.GetPropertyValue<uint>(queryObj, "FailbackWindowEnd");
         FailbackWindowStart = ClusterManager.GetPropertyValue<uint>(queryObj, "FailbackWindowStart");
         FailoverPeriod = ClusterManager.GetPropertyValue<uint>(queryObj, "FailoverPeriod");
         FailoverThreshold = ClusterManager.GetPropertyValue<uint>(queryObj, "FailoverThreshold");
         Flags = ClusterManager.GetPropertyValue<uint>(queryObj, "Flags");
         InstallDate = ClusterManager.GetPropertyValue<DateTime?>(queryObj, "InstallDate");
         InternalState = ClusterManager.GetPropertyValue<string>(queryObj, "InternalState");
         Name = ClusterManager.GetPropertyValue<string>(queryObj, "Name");
         // Built from the whole object rather than from a single named property.
         PrivateProperties = new ClusterPrivateProperties(queryObj);
         PersistentState = ClusterManager.GetPropertyValue<bool>(queryObj, "PersistentState");
         State = ClusterManager.GetPropertyEnum<uint, StateGroupResources>(queryObj, "State", StateGroupResources.StateUnknown);
         // Status is read from a string value, unlike Characteristics and State, which are read
         // from uint values.
         Status = ClusterManager.GetPropertyEnum<string, StatusResource>(queryObj, "Status", StatusResource.Unknown);
      }

      /// <summary>
      /// Caption, Name, InstallDate, InternalState and Status are loaded but never written back
      /// here. Only the assignments below reach the object.
      /// </summary>
      public void SaveToManagementObject(WindowsOperationSystem opSystem)
      {
         // AntiAffinityClassNames and PrivateProperties are written only for Windows2008 and
         // Windows2008R2; for any other value they are left as they are on the object.
         if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
         {
            Instance["AntiAffinityClassNames"] = AntiAffinityClassNames;
         }
         Instance["AutoFailbackType"] = AutoFailbackType;
         // Enums are cast back to uint, the same type they were read as in
         // LoadFromManagementObject.
         Instance["Characteristics"] = (uint)Characteristics;
         Instance["Description"] = Description;
         Instance["FailbackWindowEnd"] = FailbackWindowEnd;
         Instance["FailbackWindowStart"] = FailbackWindowStart;
         Instance["FailoverPeriod"] = FailoverPeriod;
         Instance["FailoverThreshold"] = FailoverThreshold;
         Instance["Flags"] = Flags;
         Instance["PersistentState"] = PersistentState;
         if (opSystem == WindowsOperationSystem.Windows2008 || opSystem == WindowsOperationSystem.Windows2008R2)
         {
            Instance["PrivateProperties"] = ClusterPrivateProperties.ConvertToManagementBaseObject(PrivateProperties);
         }
         Instance["State"] = (uint)State;
         // The assignments above only change the local object; Put commits them, and any failure
         // surfaces from this call.
         Instance.Put();
      }
      #endregion

      #region IDisposable Members

      /// <summary>
      /// After this the wrapped object is released, so SaveToManagementObject should not be called
      /// again.
      /// </summary>
      public void Dispose()
      {
         if( Instance != null)
         {
            Instance.Dispose();
         }
      }
      #endregion
   }
}
