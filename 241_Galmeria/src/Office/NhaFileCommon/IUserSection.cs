using System.Xml.XPath;

namespace Galmeria.Office.NhaFileCommon
{
    /// <summary>
    /// Interface of UserSection
    /// </summary>
    public interface IUserSection
    {
        /// <summary>
        /// XML object of the UserSection
        /// </summary>
        IXPathNavigable RawXml { get; }
    }
}
