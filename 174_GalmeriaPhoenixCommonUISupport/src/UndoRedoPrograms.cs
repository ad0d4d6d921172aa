namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Provides possible program choices for undo/redo handling.
    /// </summary>
    public enum UndoRedoPrograms
    {
        /// <summary>
        /// <see cref="None"/> supposes that the environment is not supposed to treat this action as program dependent(!) e.g. tinnitus masker
        /// </summary>
        None = 0,
        /// <summary>
        /// <see cref="P1"/> to <see cref="P4"/> represent the actual programs
        /// </summary>
        P1 = 1,
        /// <summary>
        /// Program numbers match the enum values 1 to 4, so casting a one-based program index gives
        /// the member.
        /// </summary>
        P2 = 2,
        P3 = 3,
        P4 = 4,
        /// <summary>
        /// <see cref="All"/> indicates that the action takes place program independent in all programs simultaneously.
        /// </summary>
        All = 5
    }
}
