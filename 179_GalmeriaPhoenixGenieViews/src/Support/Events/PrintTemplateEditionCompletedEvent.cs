using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.Support.Events
{
    /// <summary>
    /// The print template editor was closed (no part held it; 179's PrintTemplateEditorViewModel publishes it on exit,
    /// PrintFunctionsConfigurationViewModel selects the template added from its list by it).
    /// </summary>
    public class PrintTemplateEditionCompletedEvent : PhoenixEvent<PrintTemplateEditionCompletedEvent>
    {
        /// <summary>
        /// The template's changes were saved (false: discarded).
        /// </summary>
        public bool ChangesSaved { get; set; }

        /// <summary>
        /// The id of the edited template.
        /// </summary>
        public string TemplateId { get; set; }
    }
}
