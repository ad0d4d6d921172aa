/*
 * The three earpiece kinds. Nullable per-side values of this enum select fine-tuning data.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal enum EarpieceOption
    {
        Open,
        Vented,
        Closed,
    }
}
