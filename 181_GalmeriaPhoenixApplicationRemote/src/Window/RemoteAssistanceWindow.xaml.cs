/*
 * The code-behind for the Remote Assistance window, exported as a non-singleton so that each
 * resolution creates a new window.
 */
using System;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Prism.Regions;

namespace Galmeria.Phoenix.Application.RemoteAssistance.Window;

/// <summary>
/// Interaction logic for RemoteAssistanceWindow.xaml
/// </summary>
[Export("RemoteAssistanceWindow", typeof(IPhoenixWindow), IsSingleton = false)]
public partial class RemoteAssistanceWindow : PhoenixWindow
{
    [ImportingConstructor]
    public RemoteAssistanceWindow(Lazy<IPhoenixRegionManager> regionManager)
    {
        this.InitializeComponent();

        // A region manager is attached only when none is set already, so that regions in this
        // window use the shared manager.
        if (RegionManager.GetRegionManager(this) == null)
        {
            RegionManager.SetRegionManager(this, regionManager.Value.UnderlyingManager);
        }
    }
}
