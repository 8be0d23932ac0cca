/*
 * Exception type raised by the cluster manager code, for example when ClusterGroup receives a WMI
 * object of the wrong class.
 */
using System;
using System.Runtime.Serialization;

namespace TeltaTia.ClusterManager
{
   [Serializable]
   public class ClusterManagerException : Exception
   {
      #region Constructor
      public ClusterManagerException()
      {
      }

      public ClusterManagerException(string message) : base(message)
      {
      }

      public ClusterManagerException(string message, Exception innerException) : base(message, innerException)
      {
      }

      /// <summary>
      /// Needed so the exception can be deserialized.
      /// </summary>
      protected ClusterManagerException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }
      #endregion
   }
}
