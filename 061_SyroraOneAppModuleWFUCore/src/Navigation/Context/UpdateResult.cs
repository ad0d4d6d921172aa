/*
 * Update outcomes: success, failure before apply, or which side failed while applying.
 */
#nullable enable

namespace Syrora.OneApp.Module.WFU.Core.Navigation.Context
{
    public enum UpdateResult
    {
        Success,
        FailedBeforeApply,
        AllFailedDuringApply,
        LeftFailedDuringApply,
        RightFailedDuringApply
    }
}
