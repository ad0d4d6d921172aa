namespace NautilusSpecific
{
    /// <summary>
    /// Numbers of the Enlil's Nautilus device protocol: the running task that InfoVersion
    /// reports (the same numbers as EEnlilDeviceMode) and the settings that identify the device.
    /// </summary>
    public static class DeviceProtocol
    {
        public const byte TASK_BOOT = 0x00;
        public const byte TASK_WSPAD = 0x01;
        public const byte TASK_SERVICE = 0x02;

        public const byte SETTINGS_TARGET_FILE_DEFAULT = 0x00;
        public const byte SETTINGS_COLLECTION_DEVICE = 0x00;
        public const ushort SETTING_KEY_DEVICE_SERIAL = 0x0000;
        public const ushort SETTING_KEY_DEVICE_OEM_ID = 0x0001;
        public const ushort SETTING_KEY_COMPANY_ID = 0x0002;
    }
}
