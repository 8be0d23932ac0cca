using System;

namespace TeltaTia.ClusterManager
{
   /// <summary>
   /// Status strings of CIM_ManagedSystemElement, spaces removed ("Pred Fail" is PredFail).
   /// </summary>
   public enum StatusResource
   {
      Unknown,
      OK,
      Error,
      Degraded,
      PredFail,
      Starting,
      Stopping,
      Service,
      Stressed,
      NonRecover,
      NoContact,
      LostComm
   }

   /// <summary>
   /// MSCluster_ResourceGroup.Characteristics bits.
   /// </summary>
   [Flags]
   public enum CharacteristicsGroup : uint
   {
      Unknown = 0,
      Quorum = 1,
      DeleteRequiresAllNodes = 2,
      LocalQuorum = 4,
      LocalQuorumDebug = 8,
      RequiresStateChangeReason = 16,
      BroadcastDelete = 32,
      SingleClusterInstance = 64,
      SingleGroupInstance = 128
   }

   /// <summary>
   /// MSCluster_ResourceGroup.State.
   /// </summary>
   public enum StateGroupResources
   {
      StateUnknown = -1,
      Online = 0,
      Offline = 1,
      Failed = 2,
      PartialOnline = 3,
      Pending = 4
   }

   /// <summary>
   /// MSCluster_Resource.State.
   /// </summary>
   public enum StateResources
   {
      StateUnknown = -1,
      Inherited = 0,
      Initializing = 1,
      Online = 2,
      Offline = 3,
      Failed = 4,
      Pending = 128,
      OnlinePending = 129,
      OfflinePending = 130
   }

   /// <summary>
   /// MSCluster_Resource.RestartAction.
   /// </summary>
   public enum RestartAct
   {
      DontRestart = 0,
      RestartNoNotify = 1,
      RestartNotify = 2
   }

   /// <summary>
   /// The cluster node's Windows version, from Win32_OperatingSystem.Version (6.0 is 2008, 10.0
   /// is 2016 and later).
   /// </summary>
   public enum WindowsOperationSystem
   {
      Unknown,
      Windows2008,
      Windows2008R2,
      Windows2012,
      Windows2012R2,
      Windows2016
   }
}
