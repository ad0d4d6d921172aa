/*
 * Supplies the manager configuration. An XML file named after the configuration, placed next to
 * the assembly, takes precedence and is read again on every call. Otherwise the value comes from
 * the component configuration service and is cached once it is non-null. If both sources yield
 * null, a FeedbackIndicatorException is thrown.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

[Export(typeof(FeedbackIndicatorManagerConfigurator), IsSingleton = true)]
internal class FeedbackIndicatorManagerConfigurator
{
    private readonly IQueryComponentConfiguration queryComponentConfiguration;
    private const string ComponentName = "FeedbackIndicatorManager";
    private const string ComponentConfigurationName = "FeedbackIndicatorManagerConfiguration";

    private FeedbackIndicatorManagerConfiguration? defaultConfiguration;

    [ImportingConstructor]
    public FeedbackIndicatorManagerConfigurator(IQueryComponentConfiguration queryComponentConfiguration)
    {
        this.queryComponentConfiguration = queryComponentConfiguration;
    }

    /// <summary>
    /// Called at the start of every measurement cycle, so edits to the local file take effect on
    /// the next cycle without a restart.
    /// </summary>
    public FeedbackIndicatorManagerConfiguration GetConfiguration()
    {
        //check locally for a file
        var configuration = LoadConfigurationFromLocalXmlFile();

        if (configuration == null)
        {
            configuration = defaultConfiguration;
            if (configuration == null)
            {
                var doc = queryComponentConfiguration.GetConfigurationDocument(ComponentName, ComponentConfigurationName);
                configuration = DeserializeConfiguration(doc);
                // A null result is stored as null, so the service is queried again on the next
                // call.
                defaultConfiguration = configuration;
            }
        }

        if (configuration == null)
        {
            throw new FeedbackIndicatorException();
        }

        return configuration;
    }

    private FeedbackIndicatorManagerConfiguration? LoadConfigurationFromLocalXmlFile()
    {
        var doc = LoadConfigurationXml();
        if (doc == null)
        {
            return null;
        }

        return DeserializeConfiguration(doc);
    }

    private static FeedbackIndicatorManagerConfiguration? DeserializeConfiguration(XElement doc)
    {
        // A new serializer is built on every call; the XML must match
        // FeedbackIndicatorManagerConfiguration's serialization layout.
        var serializer = new XmlSerializer(typeof(FeedbackIndicatorManagerConfiguration));
        var reader = doc.CreateReader();
        return (FeedbackIndicatorManagerConfiguration?)serializer.Deserialize(reader);
    }

    private XElement? LoadConfigurationXml()
    {
        var dllPath = Path.GetDirectoryName(typeof(FeedbackIndicatorManagerConfigurator).Assembly.Location);
        if (dllPath != null)
        {
            var location = Path.Combine(dllPath, $"{ComponentConfigurationName}.xml");
            // A missing file yields null and falls back to the service; a file that exists but
            // cannot be loaded throws, and that exception propagates out of GetConfiguration.
            if (File.Exists(location))
            {
                try
                {
                    var doc = XElement.Load(location);
                    return doc;
                }
                catch (Exception e)
                {
                    throw new Exception("Failed to load FeedbackIndicator configuration", e);
                }
            }
        }

        return null;
    }
}
