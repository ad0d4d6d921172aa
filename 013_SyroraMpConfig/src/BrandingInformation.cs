namespace Syrora.MpConfig
{
    /// <summary>
    /// Branding information meant especially for internal use.
    /// </summary>
    public class BrandingInformation
    {
        /// <summary>
        /// Gets or sets the internal instrument model name.
        /// </summary>
        public string InternalInstrumentModel { get; set; }

        /// <summary>
        /// Gets or sets the internal instrument model name Uid.
        /// </summary>
        public string InternalInstrumentModelUid { get; set; }

        /// <summary>
        /// Gets or sets the internal instrument model brand name.
        /// </summary>
        public string InternalInstrumentBrand { get; set; }

        /// <summary>
        /// Gets or sets the internal instrument model brand name Uid.
        /// </summary>
        public string InternalInstrumentBrandUid { get; set; }

        /// <summary>
        /// Gets or sets the internal instrument model imaging profile 1.0 family name.
        /// If a model does not support imaging profile 1.0, this will be an empty string.
        /// </summary>
        public string InternalInstrumentFamily { get; set; }
    }
}
