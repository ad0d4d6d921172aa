using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.UndoRedoStorage
{
    /// <summary>
    /// This class holds the action name and the session data for undo and redo operations.
    /// </summary>
    internal class UndoRedoAction
    {
        /// <summary>
        /// The name of the operation.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The session data.
        /// </summary>
        public SessionData Data { get; set; }
    }
}
