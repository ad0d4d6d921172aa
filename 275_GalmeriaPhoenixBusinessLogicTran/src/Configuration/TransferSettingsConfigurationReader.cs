/*
 * Loads the transfer settings engine's XML configuration documents through the component
 * configuration service and joins their trimmer actions into one list. Each document name goes
 * through Read. Read fetches the document, deserializes it with one shared serializer and wraps
 * any failure in a ConfigurationRetrievalException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.CustomExceptions;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine.Configuration
{
    /// <summary>
    /// Reads the trimmer actions of the transfer settings configuration documents.
    /// </summary>
    public interface ITransferSettingsConfigurationReader
    {
        /// <summary>
        /// Documents are read in the order of the names given. A document without actions adds
        /// nothing.
        /// </summary>
        IEnumerable<TrimmerTransferrableAction> GetAllTrimmerActions(string[] configurationFileNames);
    }

    /// <summary>
    /// The documents are component-configuration documents of the transfer settings engine, one per
    /// configuration file name; their actions are returned in document order.
    /// </summary>
    [Export(typeof(ITransferSettingsConfigurationReader), IsSingleton = true)]
    public class TransferSettingsConfigurationReader : ITransferSettingsConfigurationReader
    {
        private const string ComponentName = "TransferSettingsEngine";
        /// <summary>
        /// One serializer instance serves every document read.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(TransferSettingsConfiguration));
        /// <summary>
        /// Lazy, so the configuration service is resolved at the first read rather than at
        /// construction.
        /// </summary>
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;

        [ImportingConstructor]
        public TransferSettingsConfigurationReader(Lazy<IQueryComponentConfiguration> componentConfiguration)
        {
            this.componentConfiguration = componentConfiguration;
        }

        public IEnumerable<TrimmerTransferrableAction> GetAllTrimmerActions(string[] configurationFileNames)
        {
            // ToList reads every document now, so a failing document throws from this call and not
            // later during enumeration. A null TrimmerActions counts as empty.
            return configurationFileNames.SelectMany(name => Read(name).TrimmerActions ?? new TrimmerTransferrableAction[0]).ToList();
        }

        private TransferSettingsConfiguration Read(string documentName)
        {
            try
            {
                // The using declaration disposes the reader when the method exits, after
                // deserialization.
                using var reader = componentConfiguration.Value.GetConfigurationDocument(ComponentName, documentName).CreateReader();
                return (TransferSettingsConfiguration)Serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
                // Any failure is wrapped with the component and document name, and the original
                // exception is passed on. This covers fetching, parsing, or a root that is not
                // TransferSettingsConfiguration.
                throw new ConfigurationRetrievalException(ComponentName, documentName, exception);
            }
        }
    }
}
