/*
 * Configuration document whose CommandArgs attribute lists compatible versions and their
 * arguments.
 */
using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Serializable]
    public class SoundStudio
    {
        [XmlAttribute]
        public string CommandArgs { get; set; }
    }
}
