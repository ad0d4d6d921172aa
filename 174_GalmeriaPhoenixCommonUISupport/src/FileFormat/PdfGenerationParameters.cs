/*
 * Page size and orientation requested for PDF generation; Size.Empty means no size was chosen, so
 * the generator picks one.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    public sealed class PdfGenerationParameters
    {
        public Size DefaultPageSize { get; set; } = Size.Empty;

        public PageOrientation DefaultPageOrientation { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is PdfGenerationParameters pdfParameters))
            {
                return false;
            }
            return DefaultPageOrientation == pdfParameters.DefaultPageOrientation &&
                DefaultPageSize == pdfParameters.DefaultPageSize;
        }

        public override int GetHashCode()
        {
            // The hash combines the same two fields that Equals compares, so equal instances hash
            // alike.
            return DefaultPageOrientation.GetHashCode() ^
                DefaultPageSize.GetHashCode();
        }
    }
}
