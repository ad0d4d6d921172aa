namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    using System.Xml.Linq;

    /// <summary>
    /// The ResponseManagerConfiguration XML parameters.
    /// </summary>
    internal class ResponseManagerConfigurationXmlParameters
    {
        /// <summary>
        /// Gets or sets the root element.
        /// </summary>
        /// <value>
        /// The root element.
        /// </value>
        public XElement RootElement { get; set; }
    }
}
