/*
 * Loads a named XML configuration document for a component and deserializes it into a
 * caller-chosen type. The ".xml" suffix is stripped before the query, and lookup failures of the
 * expected kinds become a logged error and a default value. An optional delegate can reject the
 * raw element before deserialization.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.CommonUI.Support
{
	[Export(typeof(IConfigurationManagerSupport), IsSingleton = true)]
	internal class ConfigurationManagerSupport : IConfigurationManagerSupport, ILoggable
	{
		private readonly Lazy<IQueryComponentConfiguration> queryComponentConfiguration;

		private readonly Lazy<ILogging<ConfigurationManagerSupport>> logging;

		/// <summary>
		/// Null when no logger was injected, because the constructor parameter is optional.
		/// </summary>
		public ILogging Logging => logging?.Value;

		[ImportingConstructor]
		public ConfigurationManagerSupport(Lazy<IQueryComponentConfiguration> queryComponentConfiguration, [Instance(IsOptional = true)] Lazy<ILogging<ConfigurationManagerSupport>> logging = null)
		{
			this.logging = logging;
			this.queryComponentConfiguration = queryComponentConfiguration;
		}

		public T LoadConfigurationDocument<T>(string configurationDocumentName, string componentName = "CommonUI")
		{
			return LoadConfigurationDocument<T>((Func<XElement, string, bool>)null, configurationDocumentName, componentName);
		}

		public T LoadConfigurationDocument<T>(Func<XElement, string, bool> validateDelegate, string configurationDocumentName, string componentName = "CommonUI")
		{
			// Removes every ".xml" occurrence, so "Limits.xml" is requested as "Limits".
			string resourceName = CleanResourceName(configurationDocumentName);
			XElement xElement = null;
			try
			{
				xElement = queryComponentConfiguration.Value.GetConfigurationDocument(componentName, resourceName);
			}
			catch (Exception ex)
			{
				// Only InvalidOperationException and ArgumentException are treated as "document
				// not found"; any other exception propagates to the caller.
				if (!(ex is InvalidOperationException) && !(ex is ArgumentException))
				{
					throw;
				}
			}
			if (xElement == null)
			{
				typeof(ConfigurationManagerSupport).Logger().Error("Unable to load the configuration file '{0}' (actual name requested: {1})", configurationDocumentName, resourceName);
				// The caller gets default(T), which is null for reference types, so it must handle
				// that result.
				return default(T);
			}
			bool isValid = true;
			if (validateDelegate != null)
			{
				// The delegate receives the name as the caller passed it, not the cleaned resource
				// name.
				isValid = validateDelegate(xElement, configurationDocumentName);
			}
			if (!isValid)
			{
				return default(T);
			}
			// The root element must match what XmlSerializer expects for T; otherwise Deserialize
			// throws InvalidOperationException, which is not caught here.
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
			using (XmlReader xmlReader = xElement.CreateReader())
			{
				return (T)xmlSerializer.Deserialize(xmlReader);
			}
		}

		private string CleanResourceName(string desiredName)
		{
			return desiredName.Replace(".xml", "");
		}
	}
}
