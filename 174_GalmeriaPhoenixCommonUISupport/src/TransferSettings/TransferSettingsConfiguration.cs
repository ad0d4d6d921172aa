using System;
using System.Xml.Serialization;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    /// <summary>
    /// POCO class for configuring transfer settings module. Used for deserialization out of configuration xml.
    /// </summary>
    [Serializable]
    public class TransferSettingsConfiguration
    {
        /// <summary>
        /// For deserialization only
        /// </summary>
        [Obsolete("Only for deserialization")]
        internal TransferSettingsConfiguration()
        {
        }

        /// <summary>
        /// Create configuration for transfer settings based on desired view name
        /// </summary>
        public TransferSettingsConfiguration(string transferSettingsFromDetectConnectViewName)
        {
            TransferSettingsFromDetectConnectViewName = transferSettingsFromDetectConnectViewName;
        }

        /// <summary>
        /// Name of view to use in transfer setting module
        /// </summary>
        [XmlElement("TransferSettingsFromDetectConnectViewName")]
        public string TransferSettingsFromDetectConnectViewName { get; set; }

        /// <summary>
        /// Requiremnets for not throwing <see cref="InvalidOperationException"/> in <see cref="TransferSettingsPresenter"/> constructor:
        ///  - All parameters must be not null
        /// </summary>
        public bool IsValid
        {
            // Only the view name is checked. Whitespace counts as missing, the same as null or
            // empty.
            get
            {
                if (string.IsNullOrWhiteSpace(TransferSettingsFromDetectConnectViewName))
                {
                    return false;
                }
                return true;
            }
        }
    }
}
