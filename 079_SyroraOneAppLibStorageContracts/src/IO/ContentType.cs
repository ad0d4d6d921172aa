/*
 * Holds MIME content-type string constants; the only one defined is PDF.
 */
namespace Syrora.OneApp.Lib.Storage.Contracts.IO
{
    public static class ContentType
    {
        public const string Pdf = "application/pdf";
    }
}
