/*
 * Registers the auto-fit probe guide view in MainRegion under one shared name. The
 * Is704RevisionEnabled toggle chooses the view and view model pair, and each created view model is
 * given the context help command.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ExternalMeasurement.AutoFit.ProbeGuide;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class AutoFitProbeGuideModule : Module
{
    /// <summary>
    /// Both branches register under this single name, so the view is found the same way whichever
    /// pair is active.
    /// </summary>
    private const string ProbeGuideViewName = "AutoFitProbeGuideView";

    [ImportingConstructor]
    public AutoFitProbeGuideModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        if (IsFeatureEnabled(FeatureName.Is704RevisionEnabled))
        {
            // The lambda sets HelpCommand on the view model it is given. The as cast leaves
            // HelpCommand null if the command found under MenuAndToolBar.ContextHelp is not an
            // IUICommand.
            RegisterViewFactory<AutoFitProbeGuideView, AutoFitProbeGuideGenieViewModel>(
                        ProbeGuideViewName,
                        "MainRegion",
                        vm => { vm.HelpCommand = GetCommand("MenuAndToolBar.ContextHelp") as IUICommand; });
        }
        else
        {
            // Unlike the finish and setup modules, the old branch here also switches the view
            // model type, to AutoFitProbeGuideViewModel.
            RegisterViewFactory<AutoFitProbeGuideOldView, AutoFitProbeGuideViewModel>(
                        ProbeGuideViewName,
                        "MainRegion",
                        vm => { vm.HelpCommand = GetCommand("MenuAndToolBar.ContextHelp") as IUICommand; });
        }

    }
}
