/*
 * Generates PDF bytes for a locale and a report parameter, and checks whether a locale is
 * available.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public interface IPdfGenerator
    {
        byte[] GeneratePdf(string reportLocale, object reportParameter, PdfGenerationParameters parameters);
        bool IsAvailable(string reportLocale);
    }
}
