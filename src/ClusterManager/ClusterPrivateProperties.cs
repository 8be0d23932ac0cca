using System.Management;

namespace TeltaTia.ClusterManager
{
   /// <summary>
   /// The PrivateProperties embedded object of a cluster group or resource. Changes stay in this
   /// copy until the owner is saved.
   /// </summary>
   public class ClusterPrivateProperties
   {
      readonly ManagementBaseObject _properties;

      public ClusterPrivateProperties(ManagementObject queryObj)
      {
         _properties = ClusterManager.GetPropertyValue<ManagementBaseObject>(queryObj, "PrivateProperties");
      }

      public T GetPropertyValue<T>(string name)
      {
         return _properties == null ? default(T) : ClusterManager.GetPropertyValue<T>(_properties, name);
      }

      public void SetPropertyValue(string name, object value)
      {
         _properties[name] = value;
      }

      public static ManagementBaseObject ConvertToManagementBaseObject(ClusterPrivateProperties properties)
      {
         return properties == null ? null : properties._properties;
      }
   }
}
