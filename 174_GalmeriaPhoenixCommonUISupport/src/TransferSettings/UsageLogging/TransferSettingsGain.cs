/*
 * Holds StIG and PIG gain matrices per side for the source and target sessions, filled by the
 * usage-logging info provider.
 */
using System;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
    [DataDictionary(
        Type = DataDictionaryCategory.Data,
        DataSensitivity = Sensitivity.Public,
        Service = "Godzilla")]
    public class TransferSettingsGain
    {
        /// <summary>
        /// Each side holds a jagged matrix as read from the matrix trimmer for that side.
        /// </summary>
        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<double[][]> SourceStIG { get; internal set; }

        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<double[][]> SourcePIG { get; internal set; }

        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<double[][]> TargetStIG { get; internal set; }

        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<double[][]> TargetPIG { get; internal set; }
    }
}
