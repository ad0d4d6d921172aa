/*
 * XML-serializable coloring book entry whose Id comes from an attribute of the element.
 */
namespace Galmeria.Phoenix.GenieViews.ColoringBookPrint
{
    using System;
    using System.Xml.Serialization;
// using PhoenixResources;

    [Serializable]
    [XmlRoot("ColoringBook")]
    public class ColoringBook
    {
        [XmlAttribute]
        public string Id { get; set; }
    }
}
