/*
 * Converts text into a form meant to be shown in bold.
 */
namespace Syrora.OneApp.Lib.UI.Notifications;

public interface ITextConverter
{
    string ConvertForBoldText(string text);
}
