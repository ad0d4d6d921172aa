/*
 * Self-typed PhoenixEvent carrying a fitting session id plus separate string arrays of undo and
 * redo action names.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.SessionManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
  public class UndoRedoActionsChangedEvent : PhoenixEvent<UndoRedoActionsChangedEvent>
  {
    public string FittingSessionId { get; set; }

    public string[] UndoActionNames { get; set; }
    public string[] RedoActionNames { get; set; }
  }
}
