using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
  /// <inheritdoc cref="IRegionResolver" />
  [Export(
    typeof(Application.ApplicationCore.IRegionResolver),
    IsSingleton = true)]
  public class RegionResolver : RegionResolverBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="RegionResolver" /> class
    /// </summary>
    public RegionResolver()
    {
    }
  }
}
