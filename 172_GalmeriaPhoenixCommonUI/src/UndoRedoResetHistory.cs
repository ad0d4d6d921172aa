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
    OnClose
}
