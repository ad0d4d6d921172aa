/*
 * Builds a printout file path from a report id and a locale, with optional style, fitting level
 * and family name.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public interface IPrintoutFilePathProvider
    {
        string GetPrintoutFilePath(string reportId, string locale, string style = null, string fittingLevel = null, string familyName = null);
    }
}
