using System.Globalization;
using Galmeria.Phoenix.CommonUI.Support.FileFormat;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ExternalDocuments
{
    /// <summary>
    /// The application's printout file path provider (179's PrintoutFilePathProviderBase): the pair-accessories
    /// sheet is looked up in the info-sheet map like the other instrument sheets, by style, fitting level and family.
    /// </summary>
    [Export(typeof(IPrintoutFilePathProvider), IsSingleton = true)]
    public class GeniePrintoutFilePathProvider : PrintoutFilePathProviderBase
    {
        protected override string GetPairAccessoriesInfoSheetFileName(string fileId, CultureInfo cultureInfo, string style, string fittingLevel, string familyName)
        {
            return GetInfoSheetFileName(fileId, cultureInfo, style, fittingLevel, familyName);
        }
    }
}
