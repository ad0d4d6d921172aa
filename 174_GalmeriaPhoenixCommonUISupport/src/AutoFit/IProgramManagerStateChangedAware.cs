/*
 * A single parameterless callback for changes in the program manager state.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IProgramManagerStateChangedAware
    {
        void ProgramManagerStateChanged();
    }
}
