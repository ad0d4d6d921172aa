using System;

using Prism;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.TransferSettingWizard;

/// <summary>
/// A base class to derive all view models for the Transfer Wizard from.
/// </summary>
public abstract class TransferSettingsStepViewModelBase : PhoenixViewModelBase, IActiveAware, IWasActiveAware, IStepNavigationAware
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TransferSettingsStepViewModelBase"/> class.
    /// </summary>
    /// <param name="viewModelSupport">
    /// The <see cref="IViewModelSupport"/> object that is supplied for the module and that contains
    /// the utility methods for this view model.
    /// </param>
    protected TransferSettingsStepViewModelBase(IViewModelSupport viewModelSupport)
        : base(viewModelSupport)
    {
    }

    /// <summary>
    /// Gets or sets shared dataHolder, which allows share data between views.
    /// When model is navigated, then it is set explicitly.
    /// <seealso cref="TransferSettingsWizardViewModel"/>
    /// </summary>
    public TransferSettingsWizardSharedState SharedWizardState { get; set; }

    /// <inheritdoc />
    public bool WasActivated { get; set; }

    /// <inheritdoc />
    public bool IsActive { get; set; }

    /// <inheritdoc />
    public virtual void OnStepEnter(string previousStepName) { }

    /// <inheritdoc />
    public virtual void OnStepExit(string targetStepName) { }

    /// <inheritdoc />
    public event EventHandler IsActiveChanged = (_, _) => { };
}
