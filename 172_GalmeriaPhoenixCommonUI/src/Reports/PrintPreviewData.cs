using System;
using System.Windows.Documents;

namespace Galmeria.Phoenix.CommonUI.Reports
{
    /// <summary>
    /// Container for print preview options.
    /// </summary>
    public class PrintPreviewData
    {
        public IDocumentPaginatorSource Document { get; set; }

        /// <summary>
        /// Called once the preview is closed, to release the views and reset the preview state.
        /// </summary>
        public Action CleanupAfterClosing { get; set; }

    }
}
