/*
 * String constants for Auracast URIs: the prefix a URI must start with, and the two-letter keys
 * that come before the colon in each semicolon-separated field.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri
{
    public static class Identifiers
    {
        /// <summary>
        /// UriConverter matches this whole prefix, including its trailing semicolon, with
        /// StartsWith.
        /// </summary>
        public const string AuracastUriQualifier = "BLUETOOTH:UUID:184F;";
        public const string BroadcastName = "BN";
        public const string BroadcastId = "BI";
        public const string BroadcastCode = "BC";
        public const string AddressType = "AT";
        public const string Address = "AD";
        public const string SubgroupMetadata = "SM";
        public const string NumberOfSubgroups = "NS";
        public const string SoundQuality = "SQ";
        public const string HighQuality = "HQ";
        public const string AdvertisingSid = "AS";
        public const string PaInterval = "PI";
        public const string BisSync = "BS";
        public const string SelectedSubgroup = "SG";
    }
}
