using ReactiveUI;

namespace Syrora.OneApp.Module.Authentication.Core.Flows.DataLocation.ViewModels;

/// <summary>
/// Shown while the data moves to the new country; the flow replaces it with the outcome.
/// </summary>
public sealed class ChangeDataLocationInProgressViewModel : ReactiveObject
{
}
