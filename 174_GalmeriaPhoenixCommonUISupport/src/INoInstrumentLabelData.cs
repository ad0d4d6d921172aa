/*
 * Supplies a per-side availability flag and a label text, with initialization and event
 * subscription calls.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface INoInstrumentLabelData
{
    Sideable<bool> IsAvailable { get; }

    string Label { get; }

    void SubscribeToEvents();
    void UnsubscribeFromEvents();

    void Initialize();
}
