namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// This event is raised when CommandManager.RequerySuggested event is raised by WPF. Its purpose is to force revaluation of CanExecute
/// delegates for WindowStateChangingCommands which were suspended.
/// </summary>
/// <remarks>
/// Due to how WPF works we have two situations to handle:
/// 1. CanExecute delegates are hooked up on CommandManager.RequerySuggested. Here we always revaluating these delegates, but
/// some of the revaluations may be suspended due to ongoing view state transitions and we need this event to retry them
/// once transition is finished.
/// 2. WindowStateChangingCommands bound to UIElement or Application instances. Here, when the special Security... delegates
/// are suspended, the _view_ sets a flag so that the view manager will subsequently raise this event when the view transition is
/// over.
/// </remarks>
public class WindowStateChangeCommandsRequerySuggestedEvent : PhoenixEvent<WindowStateChangeCommandsRequerySuggestedEvent>
{
}
