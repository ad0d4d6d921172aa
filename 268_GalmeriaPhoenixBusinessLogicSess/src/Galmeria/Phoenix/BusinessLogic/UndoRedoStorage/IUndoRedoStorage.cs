#pragma warning disable 1591
namespace Galmeria.Phoenix.BusinessLogic.UndoRedoStorage
{
	/// <summary>
	/// Undo/Redo Storage Interface
	/// </summary>
	public interface IUndoRedoStorage
	{
		/// <summary>
		/// Clears both the redo and undo action lists
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		void ClearActions( string fittingSessionId );

		/// <summary>
		/// Clears the undo action list
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		void ClearUndoActions( string fittingSessionId );

		/// <summary>
		/// Clears the redo action list
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		void ClearRedoActions( string fittingSessionId );

		/// <summary>
		/// Added Undo info and clears the redo list
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <param name="data">
		/// The session data that was created as the result
		/// of the last actions for the session
		/// </param>
		/// <param name="actionName">The unlocalized name of the action</param>
		void AddUndoAction
		(
			string fittingSessionId,
			SessionData data,
			string actionName
		);

		/// <summary>
		/// Undos a number of actions
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <param name="numberOfActions">The number of actions to undo</param>
		/// <param name="data">The current session data</param>
		/// <returns>The session data before the number of actions</returns>
		SessionData UndoActions
		(
			string fittingSessionId,
			int numberOfActions,
			SessionData data
		);

		/// <summary>
		/// Redoes a number of actions
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <param name="numberOfActions">The number of actions to redo</param>
		/// <param name="data">The current session data</param>
		/// <returns>The session data after the number of actions</returns>
		SessionData RedoActions
		(
			string fittingSessionId,
			int numberOfActions,
			SessionData data
		);

		/// <summary>
		/// Gets a list of the undo action names
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <returns>An array of strings</returns>
		string[] GetUndoActionNames( string fittingSessionId );

		/// <summary>
		/// Gets a list of the redo action names
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <returns>An array of strings</returns>
		string[] GetRedoActionNames( string fittingSessionId );

		/// <summary>
		/// Gets the number of undo actions
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <returns>The number of undo actions</returns>
		int GetUndoActionsCount( string fittingSessionId );

		/// <summary>
		/// Gets the number of redo actions
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <returns>The number of redo actions</returns>
		int GetRedoActionsCount( string fittingSessionId );

		/// <summary>
		/// Gets the max number of undo actions that can be stored
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <returns>The max number of undo actions that can be stored</returns>
		int GetUndoActionsCapacity( string fittingSessionId );

		/// <summary>
		/// Sets the max number of undo actions that can be stored
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <param name="capacity">The new capacity</param>
		void SetUndoActionsCapacity( string fittingSessionId, int capacity );

		/// <summary>
		/// Gets the max number of redo actions that can be stored
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <returns>The max number of redo actions that can be stored</returns>
		int GetRedoActionsCapacity( string fittingSessionId );


		/// <summary>
		/// Sets the max number of redo actions that can be stored
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		/// <param name="capacity">The new capacity</param>
		void SetRedoActionsCapacity( string fittingSessionId, int capacity );


		/// <summary>
		/// Removes the most recent undo action
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		void RemoveTopUndoAction( string fittingSessionId );

		/// <summary>
		/// Removes the most recent redo action
		/// </summary>
		/// <param name="fittingSessionId">The fitting session ID</param>
		void RemoveTopRedoAction( string fittingSessionId );
	};
}
#pragma warning restore 1591
