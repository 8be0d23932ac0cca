namespace TeltaTia.ClusterManager
{
   internal static class ClusterResources
   {
      /// <summary>
      /// {0} is the object path, {1} the expected class.
      /// </summary>
      internal const string Error_TypeClassInvalid = "The object {0} is not an instance of {1}.";
      internal const string Error_ResourceNotFound = "The cluster resource '{0}' does not exist.";
   }
}
