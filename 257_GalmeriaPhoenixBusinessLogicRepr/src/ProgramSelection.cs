/*
 * Selection state of a program: missing, selected or skipped.
 */
namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    public enum ProgramSelection
    {
        Missing,
        Selected,
        Skipped
    }
}
