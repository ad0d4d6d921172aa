namespace Galmeria.Phoenix.CommonUI;

/// <summary>
/// Specifies when to reset undo/redo history.
/// </summary>
public enum UndoRedoResetHistory
{
    /// <summary>
    /// Undo and redo history is cleared whenever the active tool changes.
    /// </summary>
    OnToolChange,
    /// <summary>
    /// History persists across tool changes and is cleared only on close.
    /// </summary>
    OnClose,
    /// <summary>
    /// The name 179's UndoRedoCommands reads: it clears the history when a new view becomes active in the main region.
    /// </summary>
    Disabled = OnToolChange,
    /// <summary>
    /// The name 179's UndoRedoPreferenceProvider gives the factory default of the AutoReset preference: automatic reset off,
    /// the history is kept across tool changes.
    /// </summary>
    Off = OnClose
}
