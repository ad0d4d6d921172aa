/*
 * Carries the two display strings for a transfer-settings source session: a localized kind label
 * and a source name, both set only at construction.
 */
namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    public class TransferSettingsSourceSessionDescription
    {
        internal TransferSettingsSourceSessionDescription(string sourceKindName,
                                                          string sourceName)
        {
            SourceKindName = sourceKindName;
            SourceName = sourceName;
        }

        public string SourceKindName { get; }
        public string SourceName { get; }
    }
}
