/*
 * Shows the instrument hazards warnings in a single call, only when they are needed.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IInstrumentHazardsWarningProcessor
{
    void ShowInstrumentHazardsWarningsIfNeeded();
}
