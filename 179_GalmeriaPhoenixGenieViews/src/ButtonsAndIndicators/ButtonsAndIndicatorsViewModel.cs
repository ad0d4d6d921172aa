using System;
using System.Collections.Generic;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators;

/// <summary>
/// Not a singleton, so each time the screen opens it gets a fresh instance and desiredViews starts
/// from the full four-panel list.
/// </summary>
[Export(typeof(ButtonsAndIndicatorsViewModel), IsSingleton = false)]
public class ButtonsAndIndicatorsViewModel : ViewCollectionViewModelBase
{
    /// <summary>
    /// Default panel order when motion buttons are off; LoadPanels replaces it with a three-panel
    /// list when the feature is on.
    /// </summary>
    private string[] desiredViews = new[] { "PushButtonsOldView", "OldAudibleIndicatorsView", "VisualIndicatorsView", "TinnitusVolumeControlView" };
    /// <summary>
    /// Initializes a new instance of the ButtonsAndIndicatorsViewModel class.
    /// </summary>
    /// <param name="viewFactoryCatalog">
    /// Injected by the dependency injection framework.
    /// </param>
    /// <param name="conditionCatalog">
    /// Injected by the dependency injection framework.
    /// </param>
    /// <param name="viewModelSupport">
    /// Injected by the dependency injection framework.
    /// </param>
    [ImportingConstructor]
    public ButtonsAndIndicatorsViewModel(
        Lazy<IViewFactoryCatalog> viewFactoryCatalog,
        Lazy<IConditionCatalog> conditionCatalog,
        IViewModelSupport viewModelSupport)
        : base(viewFactoryCatalog, viewModelSupport)
    {
        TitleKey = "String.ButtonsAndIndicators.Title";
        TitleFormatKey = "String.ButtonsAndIndicators.Title.Format(TabTitle)";
    }
    protected override IList<PhoenixViewBase> LoadPanels()
    {
        // With motion buttons on, the push buttons' tab view replaces PushButtonsOldView and the separate
        // audible indicators panel is dropped.
        if (this.IsFeatureEnabled(FeatureName.MotionButtons))
        {
            desiredViews = new[] { "PushButtonsTabView", "VisualIndicatorsView", "TinnitusVolumeControlView" };
        }
        return LoadPanelsByName(desiredViews);
    }
    /// <summary>
    /// A help id set on the base takes precedence; this key is only the fallback.
    /// </summary>
    public override string HelpId => base.HelpId ?? "Help.26_EndFitting_ButtonsIndicators";
}
