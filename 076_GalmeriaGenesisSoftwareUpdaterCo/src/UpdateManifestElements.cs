/*
 * Small XML-mapped types used inside the update manifest: blocking applications with per-language
 * names, messages and descriptions. Each has a parameterless constructor for XmlSerializer. Name,
 * Language and Type map to attributes, and the readable text maps to the element's text content.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

#endregion

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	[Serializable]
	public class BlockingApplication
	{
		public BlockingApplication()
		{
		}

		public BlockingApplication(string name, List<Language> languages)
		{
			Name = name;
			Languages = languages;
		}

		[XmlAttribute("Name")]
		public string Name { get; set; }
#pragma warning disable MA0016 // Prefer using collection abstraction instead of implementation
        /// <summary>
        /// Without a wrapper element, each Language is written as its own repeated Language element
        /// directly under BlockingApplication.
        /// </summary>
        [XmlElement("Language")]
		public List<Language> Languages { get; set; }
#pragma warning restore MA0016 // Prefer using collection abstraction instead of implementation
    }

    [Serializable]
	public class Message
    {
        public Message()
        {

        }

        public Message(string language, string type, string value)
        {
            Language = language;
            MessageType = type;
            Value = value;
        }

		[XmlAttribute("Language")]
		public string Language { get; set; }

		/// <summary>
		/// Stored in the Type attribute. UpdateManifest.FindMessage matches it exactly, with case.
		/// </summary>
		[XmlAttribute("Type")]
		public string MessageType { get; set; }

		/// <summary>
		/// The element's text content. FindMessage returns this value.
		/// </summary>
		[XmlText]
		public string Value { get; set; }
    }

    [Serializable]
	public class Description
    {
        public Description()
        {
        }

        public Description(string language, string text)
        {
            Language = language;
            Text = text;
        }

        [XmlAttribute("Language")]
        public string Language { get; set; }

        /// <summary>
        /// The description text is the element content, and the language is its attribute.
        /// </summary>
        [XmlText]
        public string Text { get; set; }
    }

    [Serializable]
	public class Language
    {
        public Language()
        {
        }

        public Language(string name, string text)
        {
            Name = name;
            Text = text;
        }

		[XmlAttribute("Name")]
		public string Name { get; set; }

		[XmlText]
        public string Text { get; set; }
    }
}
