namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Supported venting type
    /// </summary>
    public enum SupportedVentings
    {
        /// <summary>
        /// Unknown venting
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// If supported only base is supported
        /// </summary>
        Base = 1,

        /// <summary>
        /// Extended means anything between min and max when supported and also base in addition
        /// </summary>
        Extended = 2,
        None = 3,
        // 174's venting autoselection: the basic ventings the old library supports, the extended ones (290's converter) the new library
        SupportedByOldLib = Base, SupportedByNewLib = Extended,
        // 179's Verifit view model: a device that supports no venting
        VentingNotSupported = None
    }
}
