// Stand-in for Prism (Prism.Regions, in Prism.Wpf): only the members the project calls.
namespace Prism.Regions
{
    /// <summary>A region of the shell (the views shown in one place).</summary>
    public interface IRegion
    {
    }

    /// <summary>A view or view model that says whether the region keeps it after it is deactivated.</summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
