/*
 * Holds the string constants used as command parameter names. Each value is a lower-case key, with
 * underscores between words, and no two constants share a value.
 */
namespace Syrora.MpHal.Ninjago.Logical.Command
{
    /// <summary>
    /// The class is static and internal, so it cannot be instantiated and is visible only inside
    /// this assembly. Because the fields are const, each value is compiled into every place that
    /// uses it, so changing a value changes the key those places read or write.
    /// </summary>
    internal static class CommandParameterKeys
    {
        public const string AccessCode = "access_code";
        public const string BootRecordKey = "boot_record_key";
        public const string SkipPlayBeeps = "skip_play_beeps";
        public const string DoHardReset = "do_hard_reset";
        public const string TransactionType = "transaction_type";
        /// <summary>
        /// The value "id" is much shorter than the constant's name. Search for the string itself,
        /// not the name, when tracing where this key appears.
        /// </summary>
        public const string TransactionId = "id";
        public const string RequireControlledState = "require_controlled_state";
        public const string SessionType = "session_type";
        public const string PrivateToken = "private_client_token";
        /// <summary>
        /// PrivateToken ("private_client_token") and PrivateTokenKey ("private_token_key") are two
        /// different keys and cannot be used in place of each other.
        /// </summary>
        public const string UpdateToken = "update_token";
        public const string SerialNumber = "serial_number";
        public const string Chunk = "chunk";
        public const string Manifest = "manifest";
        public const string SoftwareApplicationId = "software_application_id";
        public const string ApplicationType = "application_type";
        /// <summary>
        /// ApplicationType, UpdateAppType and BootAppType map to three separate strings, so a
        /// lookup under one will not find a value stored under another.
        /// </summary>
        public const string UpdateAppType = "update_app_type";
        public const string BootAppType = "boot_app_type";
        public const string Data = "data";
        public const string LastUpdateTime = "last_update_time";
        public const string KeepSopiSession = "keep_sopi_session";
        public const string DisableStreaming = "disable_streaming";
        public const string DisconnectOthers = "disconnect_others";
        public const string Timeout = "timeout";
        public const string Feature = "feature";
        public const string BootFileIndex = "boot_file_index";
        public const string SerialFormat = "serial_format";
        public const string ActionKey = "action_key";
        public const string ContentData = "content_data";
        public const string EffectKey = "effect_key";
        /// <summary>
        /// The value is "diet_entry_key", which does not repeat the constant's name.
        /// </summary>
        public const string HiidKey = "diet_entry_key";
        public const string Length = "length";
        public const string Offset = "offset";
        public const string RecordKey = "record_key";
        public const string ScopeKey = "scope_key";
        public const string StateKey = "state_key";
        public const string TargetRecordKey = "target_record_key";
        public const string PrivateTokenKey = "private_token_key";
        public const string RequireSession = "require_session";
        public const string RamControlAddress = "ram_control_address";
        public const string NvramFileIndex = "nvram_file_index";
        public const string FileIndex = "file_index";
        public const string EventInfo = "event_info";
    }
}
