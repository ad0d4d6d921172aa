/*
 * Holds the data that transfer settings wizard steps share. Its singleton export gives every
 * importer the same instance. Scalar values use change-notifying backing storage, while the two
 * string lists are fixed collections that only the Update methods refill.
 */
using System.Collections.Generic;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.TransferSettingsSessionPreview;

namespace Galmeria.Phoenix.GenieViews.TransferSettingWizard;

[Export(typeof(TransferSettingsWizardSharedState), IsSingleton = true)]
public class TransferSettingsWizardSharedState : NotifyPropertyChanged
{
    public TransferSettingsTargetPreviewData TargetSessionStateAfterTransfer
    {
        get => GetBackingValue<TransferSettingsTargetPreviewData>(nameof(TargetSessionStateAfterTransfer));
        set => SetBackingValue(value, nameof(TargetSessionStateAfterTransfer));
    }

    /// <summary>
    /// These collection instances are never replaced, so bindings to them stay valid; only their
    /// contents change.
    /// </summary>
    public UICollection<string> TransferredFunctionalitiesStrings { get; } = [];
    
    public UICollection<string> NotTransferredFunctionalitiesStrings { get; } = [];

    public void UpdateTransferredFunctionalities(IEnumerable<string> newValues)
    {
        // Reset swaps the whole contents for newValues rather than appending to them.
        TransferredFunctionalitiesStrings.Reset(newValues);
    }
    
    public void UpdateNotTransferredFunctionalities(IEnumerable<string> newValues)
    {
        NotTransferredFunctionalitiesStrings.Reset(newValues);
    }

    public string NonTransferredPrograms
    {
        get => GetBackingValue<string>(nameof(NonTransferredPrograms));
        set => SetBackingValue(value, nameof(NonTransferredPrograms));
    }
}
