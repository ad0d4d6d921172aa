namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Marks a business-logic service whose session-typed contract is remapped by the orchestrator.
/// </summary>
public interface IRemappableService
{
}
