// Stand-in for Prism (Prism.Regions, in Prism.Wpf): the region manager's attached property and region update, on the Windows build only.
#if WINDOWS
using System.Windows;

namespace Prism.Regions
{
    public partial class RegionManager
    {
        /// <summary>The region manager a host element (the shell) and the regions inside it use.</summary>
        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager), null);

        /// <summary>Raised by <see cref="UpdateRegions"/>: the regions whose creation was delayed are created now.</summary>
        public static event EventHandler UpdatingRegions;

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        public static void UpdateRegions()
        {
            UpdatingRegions?.Invoke(null, EventArgs.Empty);
        }
    }
}
#endif
