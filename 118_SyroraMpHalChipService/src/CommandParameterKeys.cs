/*
 * Holds the string keys that name inputs and outputs of HI commands, such as update tokens,
 * chunks, manifests and serial numbers. Some processors look up the same strings as literals
 * rather than through these constants. Changing a value here therefore does not change those
 * lookups, and the two spellings must match the device's command interface.
 */
namespace Syrora.MpHal.ChipService
{
    internal static class CommandParameterKeys
    {
        public const string BootRecordKey = "boot_record_key";

        public const string PrivateToken = "private_client_token";

        public const string UpdateToken = "update_token";

        public const string PackageCategory = "package_category";

        public const string SerialNumber = "serial_number";

        public const string Chunk = "chunk";

        public const string Manifest = "manifest";

        public const string ChunkSize = "chunk_size";

        public const string SoftwareApplicationId = "software_application_id";

        public const string ApplicationType = "application_type";

        public const string UpdateAppType = "update_app_type";

        public const string BootAppType = "boot_app_type";

        public const string LastUpdateTime = "last_update_time";

        public const string KeepSopiSession = "keep_sopi_session";

        public const string Timeout = "timeout";

        public const string BootFileIndex = "boot_file_index";

        public const string SerialFormat = "serial_format";

        public const string KeyId = "key_id";

        public const string DeviceDataUpdateInfo = "ddu_info";

        public const string DeviceDataUpdateStatus = "update_status";


    }
}
