using System;
using System.Collections.Generic;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// The  program selector configuration class.
    /// </summary>
    [Serializable]
    public class ProgramSelectorConfiguration
    {
        /// <summary>
        /// Gets or sets the indicator if this has program selector.
        /// </summary>
        [XmlElement("HasProgramSelector")]
        public ProgramSelectorConfigurationEntry HasProgramSelector { get; set; }

        /// <summary>
        /// Gets or sets the indicator if program is allowed to be changed.
        /// </summary>
        [XmlElement("ProgramChangeAllowed")]
        public ProgramSelectorConfigurationEntry ProgramChangeAllowed { get; set; }

        /// <summary>
        /// Gets or sets the indicator if program can be linked.
        /// </summary>
        [XmlElement("ProgramLinkingAllowed")]
        public ProgramSelectorConfigurationEntry ProgramLinkingAllowed { get; set; }

        /// <summary>
        /// Gets or sets the indicator if linked program persist.
        /// </summary>
        [XmlElement("LinkedAppearAsUnlinked")]
        public ProgramSelectorConfigurationEntry LinkedAppearAsUnlinked { get; set; }
    }

    /// <summary>
    /// The configuration entry class.
    /// </summary>
    [Serializable]
    public class ProgramSelectorConfigurationEntry
    {
        /// <summary>
        /// Gets or sets the List of views.
        /// </summary>
        [XmlElement("View")]
        public List<ProgramSelectorConfigurationView> Views { get; set; }
    }
}
