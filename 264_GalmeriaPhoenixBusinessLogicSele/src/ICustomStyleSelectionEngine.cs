/*
 * Declares one check of whether an instrument configuration counts as a custom style.
 */
namespace Galmeria.Phoenix.BusinessLogic.SelectionEngine
{
    public interface ICustomStyleSelectionEngine
    {
        bool IsCustomStyle(HipcConfiguration hipcConfiguration);
    }
}
