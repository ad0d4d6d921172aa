namespace Galmeria.Phoenix.CommonUI.Support.FileFormat
{
    /// <summary>
    /// Call IsAvailable before GeneratePdf.
    /// </summary>
    public interface IPdfGenerationTask
    {
        //
        // Summary:
        //     Makes the sure the underlying data and logic providing all parameters like reports,
        //     parameters is ready and can be called.
        //     In case of an underlying error, an exception is thrown, otherwise return true.
        bool IsAvailable();


        /// <summary>
        /// Generates the PDF.
        /// </summary>
        /// <param name="parameters">Form for PDF generation to use. If provided, these will preserved settings from the json file, otherwise these settings will be used.</param>
        /// <returns>A task that returns the generated PDF if the task was successful. Returns null otherwise.</returns>
        PdfGenerationResult GeneratePdf(PdfGenerationParameters parameters = null);
    }
}
