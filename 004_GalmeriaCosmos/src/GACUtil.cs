using System;
using System.Reflection;

namespace Galmeria.Cosmos
{
  /// <summary>
  /// Checks the global assembly cache through a reflection-only load, which does not run any code
  /// from the assembly.
  /// </summary>
  public class GacUtil
  {
    public static Boolean IsAssemblyInGAC(string assemblyFullName)
    {
      try
      {
        // will throw an exception if fail to load assembly...
        Assembly asmLoaded = Assembly.ReflectionOnlyLoad(assemblyFullName);
        // A failed load of any kind, including a malformed name, counts as not in the GAC.
        return asmLoaded.GlobalAssemblyCache;
      }
      catch
      {
        // reaching here means we failed to load assembly...
        return false;
      }
    }
    public static Boolean IsAssemblyInGAC(Assembly assembly)
    {
      return assembly.GlobalAssemblyCache;
    }
  }
}
