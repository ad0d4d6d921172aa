/*
 * A WCF service contract for an undo/redo history kept per fitting session, since every operation
 * takes the session id first. Callers record a named action with CreateUndoAction and step back or
 * forward by a count of actions with Undo and Redo. They can also drop entries from either list,
 * read the action names, and get or set each list's capacity.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.UndoRedoManager
{
    /// <summary>
    /// The undo/redo history of a fitting session: snapshots of the fitting state taken before each
    /// change, restored by Undo and Redo.
    /// </summary>
    [ServiceContract]
    public interface IUndoRedoManager
    {
        [OperationContract]
        void Clear(string fittingSessionId);

        [OperationContract]
        void CreateUndoAction(string fittingSessionId, string actionName);

        [OperationContract]
        void RemoveUndoActions(string fittingSessionId, int numberOfActions);

        [OperationContract]
        void RemoveRedoActions(string fittingSessionId, int numberOfActions);

        /// <summary>
        /// numberOfActions is a count of steps taken at once, so Undo and Redo can move several
        /// actions in one call.
        /// </summary>
        [OperationContract]
        void Undo(string fittingSessionId, int numberOfActions);

        [OperationContract]
        void Redo(string fittingSessionId, int numberOfActions);

        [OperationContract]
        string[] GetUndoActions(string fittingSessionId);

        [OperationContract]
        string[] GetRedoActions(string fittingSessionId);

        /// <summary>
        /// The undo and redo lists each have their own capacity, read and set per session.
        /// </summary>
        [OperationContract]
        int GetUndoActionsCapacity(string fittingSessionId);

        [OperationContract]
        void SetUndoActionsCapacity(string fittingSessionId, int capacity);

        [OperationContract]
        int GetRedoActionsCapacity(string fittingSessionId);

        [OperationContract]
        void SetRedoActionsCapacity(string fittingSessionId, int capacity);
    }
}
