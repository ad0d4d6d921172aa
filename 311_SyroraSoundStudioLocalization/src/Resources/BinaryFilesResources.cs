//------------------------------------------------------------------------------
// Resource class for BinaryFilesResources.resx: one property per key the program reads.
//------------------------------------------------------------------------------

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// Exposes each byte-array resource as a lazily created ILocalized&lt;byte[]&gt; obtained
    /// through the ResourcesBase helpers.
    /// </summary>
    public sealed class BinaryFilesResources : ResourcesBase
    {
        /// <summary>
        /// The one shared instance, created the first time Current is read; the private constructor
        /// leaves Current as the only way to get one.
        /// </summary>
        private static BinaryFilesResources current;

        private BinaryFilesResources()
            : base("Syrora.SoundStudio.Localization.Resources.BinaryFilesResources", typeof(BinaryFilesResources).Assembly)
        {
        }

        public static BinaryFilesResources Current => current ?? (current = new BinaryFilesResources());

        /// <summary>
        /// Each backing field stays null until its property is first read. The property then asks
        /// GetLocalizedBytes for its key and keeps the result, so every later read returns the same
        /// instance.
        /// </summary>
        private ILocalized<byte[]> slide1;

        /// <summary>
        /// The string passed in, not the property name, is the key that is looked up.
        /// </summary>
        public ILocalized<byte[]> Slide1 => this.slide1 ?? (this.slide1 = this.GetLocalizedBytes("Slide1"));

        private ILocalized<byte[]> slide10;

        /// <summary>
        /// Members follow ordinal key order, so Slide10 to Slide15 come before Slide2.
        /// </summary>
        public ILocalized<byte[]> Slide10 => this.slide10 ?? (this.slide10 = this.GetLocalizedBytes("Slide10"));

        private ILocalized<byte[]> slide11;

        public ILocalized<byte[]> Slide11 => this.slide11 ?? (this.slide11 = this.GetLocalizedBytes("Slide11"));

        private ILocalized<byte[]> slide12;

        public ILocalized<byte[]> Slide12 => this.slide12 ?? (this.slide12 = this.GetLocalizedBytes("Slide12"));

        private ILocalized<byte[]> slide13;

        public ILocalized<byte[]> Slide13 => this.slide13 ?? (this.slide13 = this.GetLocalizedBytes("Slide13"));

        private ILocalized<byte[]> slide14;

        public ILocalized<byte[]> Slide14 => this.slide14 ?? (this.slide14 = this.GetLocalizedBytes("Slide14"));

        private ILocalized<byte[]> slide15;

        public ILocalized<byte[]> Slide15 => this.slide15 ?? (this.slide15 = this.GetLocalizedBytes("Slide15"));

        private ILocalized<byte[]> slide2;

        public ILocalized<byte[]> Slide2 => this.slide2 ?? (this.slide2 = this.GetLocalizedBytes("Slide2"));

        private ILocalized<byte[]> slide3;

        public ILocalized<byte[]> Slide3 => this.slide3 ?? (this.slide3 = this.GetLocalizedBytes("Slide3"));

        private ILocalized<byte[]> slide4;

        public ILocalized<byte[]> Slide4 => this.slide4 ?? (this.slide4 = this.GetLocalizedBytes("Slide4"));

        private ILocalized<byte[]> slide5;

        public ILocalized<byte[]> Slide5 => this.slide5 ?? (this.slide5 = this.GetLocalizedBytes("Slide5"));

        private ILocalized<byte[]> slide6;

        public ILocalized<byte[]> Slide6 => this.slide6 ?? (this.slide6 = this.GetLocalizedBytes("Slide6"));

        private ILocalized<byte[]> slide7;

        public ILocalized<byte[]> Slide7 => this.slide7 ?? (this.slide7 = this.GetLocalizedBytes("Slide7"));

        private ILocalized<byte[]> slide8;

        public ILocalized<byte[]> Slide8 => this.slide8 ?? (this.slide8 = this.GetLocalizedBytes("Slide8"));

        private ILocalized<byte[]> slide9;

        /// <summary>
        /// Slide9 closes the set of fifteen keys, Slide1 to Slide15, each with its own field and
        /// property.
        /// </summary>
        public ILocalized<byte[]> Slide9 => this.slide9 ?? (this.slide9 = this.GetLocalizedBytes("Slide9"));
    }
}
