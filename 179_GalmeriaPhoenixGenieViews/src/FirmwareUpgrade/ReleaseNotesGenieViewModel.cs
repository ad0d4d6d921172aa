using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.FirmwareUpgrade;

/// <summary>
/// Not a singleton, so each release-notes dialog gets its own instance and its own close command.
/// </summary>
[Export(typeof(ReleaseNotesGenieViewModel), IsSingleton = false)]
public class ReleaseNotesGenieViewModel : ReleaseNotesViewModel
{
    /// <summary>
    /// Constructor with injections.
    /// </summary>
    /// <param name="viewModelSupport">Reference to view model utility class.</param>
    [ImportingConstructor]
    public ReleaseNotesGenieViewModel(IViewModelSupport viewModelSupport)
        : base(viewModelSupport)
    {
    }
    
    protected override UICommand CreateCloseCommand()
    {
        // Closing sets DialogResult to true; the label key and preferred flag both follow the
        // ZENTATRA0001 toggle.
        return new UICommand(() => DialogResult = true)
        {
            Id = "Close",
            LabelKey = IsFeatureEnabled(FeatureName.ZENTATRA0001) ? "String.ZENTATRA.FirmwareUpgrade.Command.Dialog.Close.Label" : "String.FirmwareUpgrade.Command.Dialog.Close.Label",
            IsPreferred = IsFeatureEnabled(FeatureName.ZENTATRA0001),
        };
    }
    
}
