/*
 * Event carrying the names of changed print templates as a string array.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class PrintTemplateListChangedEvent : PhoenixEvent<PrintTemplateListChangedEvent>
    {
        public string[] ChangedTemplates { get; set; }
    }
}
