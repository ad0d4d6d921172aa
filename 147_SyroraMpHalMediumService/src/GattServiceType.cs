namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Contains different types of GATT services.
    /// </summary>
    public enum GattServiceType
    {
        /// <summary>
        ///     Wireless Direct Hearing service. Defines the services and characteristics that Bluetooth Low Energy medium
        ///     device utilizes to stream raw serial data to and from the instrument.
        /// </summary>
        GalmeriaFitting,

        /// <summary>
        ///     Upgrade &amp; Tunable lobby service. Defines the Services and Characteristics that Bluetooth Low Energy Medium Device
        ///     utilizes to set and get firmware and identification information for upgradable parts of a FM1 device.
        /// </summary>
        Utl,

        /// <summary>
        ///     Similar to the Upgrade &amp; Tunable lobby service. Defines the Services and Characteristics that Bluetooth Low Energy
        ///     Medium Device utilizes to set and get firmware and identification information for upgradable parts of a FM2 device
        ///     (FM2/HP7 Platform).
        /// </summary>
        UtlDetectInfo
    }
}
