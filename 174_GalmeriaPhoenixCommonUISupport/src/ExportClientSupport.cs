/*
 * Supplies export-related UI text: a file filter built for one fixed file-filter kind, and a
 * dialog title for each export mode. Both are looked up through a string resolver that is created
 * lazily.
 */
using System;

// using Syrora.MpApp.Application.CommonUI.Service.Implementation;

using Galmeria.Phoenix.Composition;
namespace Galmeria.Phoenix.CommonUI.Support
{
  [Export(typeof(IExportClientSupport), IsSingleton = true)]
  public class ExportClientSupport : IExportClientSupport
  {
    private readonly Lazy<IPhoenixStringResolver> phoenixStringResolver;

    [ImportingConstructor]
    public ExportClientSupport(Lazy<IPhoenixStringResolver> phoenixStringResolver)
    {
      this.phoenixStringResolver = phoenixStringResolver;
    }

    public string ExportFileFilter
    {
      get
      {
        return FileFilterUtilities.BuildFileNameFilter(phoenixStringResolver.Value, FileFilter.Noah4);
      }
    }

    public string ExportClientsTitle(ExportClientsMode mode)
    {
      // The key comes from the enum's ToString, so a mode named X is looked up as
      // String.ExportClients.X.Title. Every mode therefore needs its own resource entry.
      return phoenixStringResolver.Value.GetString("String.ExportClients." + mode + ".Title");
    }
  }
}
