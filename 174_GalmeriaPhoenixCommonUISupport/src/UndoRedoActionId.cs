namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Constants with the descriptions for the undo/redo stack
    /// </summary>
    public static class UndoRedoActionId
    {
        /// <summary>
        /// Values are resource keys for the undo/redo descriptions, not display text. Renaming one
        /// breaks the lookup.
        /// </summary>
        public const string GainIncrease = "String.UndoRedo.Gain.Increase";
        public const string GainDecrease = "String.UndoRedo.Gain.Decrease";
    }
}
