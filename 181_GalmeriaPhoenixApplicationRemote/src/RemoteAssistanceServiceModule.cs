namespace Galmeria.Phoenix.Application.RemoteAssistance;

using Galmeria.Phoenix.Composition;
using Video;
using ApplicationCore;
using Galmeria.Phoenix.CommonUI;

/// <summary>
/// Module responsible for registering the all necessary UI for the Remote Assistance
/// service.
/// </summary>
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class RemoteAssistanceServiceModule : Module
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteAssistanceServiceModule"/> class.
    /// </summary>
    [ImportingConstructor]
    public RemoteAssistanceServiceModule(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        // Registers the video control so it is created with its view model when requested under
        // the "VideoControl" name in the "ReusablePartRegion" region.
        this.RegisterViewFactory<VideoControl, RemoteAssistanceVideoControlViewModel>(
            "VideoControl",
            "ReusablePartRegion");
    }
}
