/*
 * Maps a ColoringBooks root element whose repeated ColoringBook children deserialize straight into
 * one list, with no wrapper element.
 */
namespace Galmeria.Phoenix.GenieViews.ColoringBookPrint
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("ColoringBooks")]
    public class ColoringBookConfiguration
    {
        public ColoringBookConfiguration()
        {
            // The list exists from construction on, so it is empty rather than null when no
            // ColoringBook elements are present.
            this.ColoringBooks = new List<ColoringBook>();
        }

        [XmlElement("ColoringBook")]
        public List<ColoringBook> ColoringBooks { get; private set; }
    }
}
