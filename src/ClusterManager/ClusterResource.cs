using System;
using System.Management;

namespace TeltaTia.ClusterManager
{
   /// <summary>
   /// Wraps one MSCluster_Resource WMI instance; properties are copied on load and written back
   /// only by SaveToManagementObject.
   /// </summary>
   public class ClusterResource: IDisposable
   {
      readonly ManagementObject _instance;

      public ManagementObject Instance
      {
         get { return _instance; }
      }

      public string Name { get; internal set; }
      public string Type { get; internal set; }
      public StateResources State { get; internal set; }
      public RestartAct RestartAction { get; set; }
      public ClusterPrivateProperties PrivateProperties { get; set; }

      public ClusterResource(ManagementObject queryObj)
      {
         var mngObject = queryObj.ToString();
         if (mngObject.IndexOf(@"\root\MSCluster:MSCluster_Resource.") == -1)
         {
            throw new ClusterManagerException(string.Format(ClusterResources.Error_TypeClassInvalid, mngObject, @"\root\MSCluster:MSCluster_Resource"));
         }
         _instance = queryObj;
         Name = ClusterManager.GetPropertyValue<string>(queryObj, "Name");
         Type = ClusterManager.GetPropertyValue<string>(queryObj, "Type");
         State = ClusterManager.GetPropertyEnum<uint, StateResources>(queryObj, "State", StateResources.StateUnknown);
         RestartAction = ClusterManager.GetPropertyEnum<uint, RestartAct>(queryObj, "RestartAction", RestartAct.RestartNotify);
         PrivateProperties = new ClusterPrivateProperties(queryObj);
      }

      /// <summary>
      /// Writes RestartAction and the private properties back and commits them with Put; unlike
      /// groups, resources need their private properties on every system (ServiceName of a
      /// Generic Service).
      /// </summary>
      public void SaveToManagementObject(WindowsOperationSystem opSystem)
      {
         Instance["RestartAction"] = (uint)RestartAction;
         Instance["PrivateProperties"] = ClusterPrivateProperties.ConvertToManagementBaseObject(PrivateProperties);
         Instance.Put();
      }

      public void Dispose()
      {
         if (Instance != null)
         {
            Instance.Dispose();
         }
      }
   }
}
