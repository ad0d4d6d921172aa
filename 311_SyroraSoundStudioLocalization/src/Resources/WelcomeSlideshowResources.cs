//------------------------------------------------------------------------------
// Resource class for WelcomeSlideshowResources.resx: one property per key the program reads.
//------------------------------------------------------------------------------

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// The slideshow strings come in per-slide pairs. Each numbered slide has a Title key and a
    /// Description key, from Slide01 to Slide15.
    /// </summary>
    public sealed class WelcomeSlideshowResources : ResourcesBase
    {
        /// <summary>
        /// This is the single shared instance, created on the first read of Current.
        /// </summary>
        private static WelcomeSlideshowResources current;

        /// <summary>
        /// The base name ends in WelcomeSlideshowResources, and the assembly is the one that
        /// defines this class.
        /// </summary>
        private WelcomeSlideshowResources()
            : base("Syrora.SoundStudio.Localization.Resources.WelcomeSlideshowResources", typeof(WelcomeSlideshowResources).Assembly)
        {
        }

        /// <summary>
        /// This returns the same instance after the first call, so the thirty cached slide strings
        /// are shared by all readers.
        /// </summary>
        public static WelcomeSlideshowResources Current => current ?? (current = new WelcomeSlideshowResources());

        /// <summary>
        /// Field names keep the underscores of their keys and only lower the first letter. For
        /// example, the key WelcomeSlideshow_Slide01_Description is cached in
        /// welcomeSlideshow_Slide01_Description.
        /// </summary>
        private ILocalized<string> welcomeSlideshow_Slide01_Description;

        /// <summary>
        /// Slide numbers in the keys are two digits wide, so slide one is Slide01, not Slide1. A
        /// resource entry must use the same zero-padded form.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide01_Description => this.welcomeSlideshow_Slide01_Description ?? (this.welcomeSlideshow_Slide01_Description = this.GetLocalizedString("WelcomeSlideshow_Slide01_Description"));

        private ILocalized<string> welcomeSlideshow_Slide01_Title;

        /// <summary>
        /// Each slide's Title and Description are fetched separately, so reading a title does not
        /// load its description.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide01_Title => this.welcomeSlideshow_Slide01_Title ?? (this.welcomeSlideshow_Slide01_Title = this.GetLocalizedString("WelcomeSlideshow_Slide01_Title"));

        private ILocalized<string> welcomeSlideshow_Slide02_Description;

        /// <summary>
        /// The slide number is baked into the literal key. There is no indexed lookup, so a slide
        /// is reached only through its own property.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide02_Description => this.welcomeSlideshow_Slide02_Description ?? (this.welcomeSlideshow_Slide02_Description = this.GetLocalizedString("WelcomeSlideshow_Slide02_Description"));

        private ILocalized<string> welcomeSlideshow_Slide02_Title;

        /// <summary>
        /// This is cached on first read, like every slide entry.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide02_Title => this.welcomeSlideshow_Slide02_Title ?? (this.welcomeSlideshow_Slide02_Title = this.GetLocalizedString("WelcomeSlideshow_Slide02_Title"));

        private ILocalized<string> welcomeSlideshow_Slide03_Description;

        /// <summary>
        /// Each Description property here has a matching Title property with the same slide number.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide03_Description => this.welcomeSlideshow_Slide03_Description ?? (this.welcomeSlideshow_Slide03_Description = this.GetLocalizedString("WelcomeSlideshow_Slide03_Description"));

        private ILocalized<string> welcomeSlideshow_Slide03_Title;

        /// <summary>
        /// This title is looked up independently of the Slide03 description.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide03_Title => this.welcomeSlideshow_Slide03_Title ?? (this.welcomeSlideshow_Slide03_Title = this.GetLocalizedString("WelcomeSlideshow_Slide03_Title"));

        private ILocalized<string> welcomeSlideshow_Slide04_Description;

        /// <summary>
        /// Slide04 follows the same pair of fixed keys.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide04_Description => this.welcomeSlideshow_Slide04_Description ?? (this.welcomeSlideshow_Slide04_Description = this.GetLocalizedString("WelcomeSlideshow_Slide04_Description"));

        private ILocalized<string> welcomeSlideshow_Slide04_Title;

        /// <summary>
        /// The first read stores the result in the field above.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide04_Title => this.welcomeSlideshow_Slide04_Title ?? (this.welcomeSlideshow_Slide04_Title = this.GetLocalizedString("WelcomeSlideshow_Slide04_Title"));

        private ILocalized<string> welcomeSlideshow_Slide05_Description;

        /// <summary>
        /// This slide text is fetched only when its property is read.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide05_Description => this.welcomeSlideshow_Slide05_Description ?? (this.welcomeSlideshow_Slide05_Description = this.GetLocalizedString("WelcomeSlideshow_Slide05_Description"));

        private ILocalized<string> welcomeSlideshow_Slide05_Title;

        /// <summary>
        /// This title stays cached for as long as the shared instance holds it.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide05_Title => this.welcomeSlideshow_Slide05_Title ?? (this.welcomeSlideshow_Slide05_Title = this.GetLocalizedString("WelcomeSlideshow_Slide05_Title"));

        private ILocalized<string> welcomeSlideshow_Slide06_Description;

        /// <summary>
        /// This is the Slide06 description, one of the fifteen description keys.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide06_Description => this.welcomeSlideshow_Slide06_Description ?? (this.welcomeSlideshow_Slide06_Description = this.GetLocalizedString("WelcomeSlideshow_Slide06_Description"));

        private ILocalized<string> welcomeSlideshow_Slide06_Title;

        /// <summary>
        /// This key is reached only through this property, since nothing here builds keys from a
        /// number.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide06_Title => this.welcomeSlideshow_Slide06_Title ?? (this.welcomeSlideshow_Slide06_Title = this.GetLocalizedString("WelcomeSlideshow_Slide06_Title"));

        private ILocalized<string> welcomeSlideshow_Slide07_Description;

        /// <summary>
        /// Slide07 sits in the middle of the fifteen pairs and has its own two fields.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide07_Description => this.welcomeSlideshow_Slide07_Description ?? (this.welcomeSlideshow_Slide07_Description = this.GetLocalizedString("WelcomeSlideshow_Slide07_Description"));

        private ILocalized<string> welcomeSlideshow_Slide07_Title;

        /// <summary>
        /// The literal key must match the resource file exactly, including the underscores.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide07_Title => this.welcomeSlideshow_Slide07_Title ?? (this.welcomeSlideshow_Slide07_Title = this.GetLocalizedString("WelcomeSlideshow_Slide07_Title"));

        private ILocalized<string> welcomeSlideshow_Slide08_Description;

        /// <summary>
        /// This is cached on first read and reused afterwards.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide08_Description => this.welcomeSlideshow_Slide08_Description ?? (this.welcomeSlideshow_Slide08_Description = this.GetLocalizedString("WelcomeSlideshow_Slide08_Description"));

        private ILocalized<string> welcomeSlideshow_Slide08_Title;

        /// <summary>
        /// This is the Slide08 title, kept separate from its description.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide08_Title => this.welcomeSlideshow_Slide08_Title ?? (this.welcomeSlideshow_Slide08_Title = this.GetLocalizedString("WelcomeSlideshow_Slide08_Title"));

        private ILocalized<string> welcomeSlideshow_Slide09_Description;

        /// <summary>
        /// Slide09 still uses a leading zero in its key.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide09_Description => this.welcomeSlideshow_Slide09_Description ?? (this.welcomeSlideshow_Slide09_Description = this.GetLocalizedString("WelcomeSlideshow_Slide09_Description"));

        private ILocalized<string> welcomeSlideshow_Slide09_Title;

        /// <summary>
        /// This title has its own cache field.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide09_Title => this.welcomeSlideshow_Slide09_Title ?? (this.welcomeSlideshow_Slide09_Title = this.GetLocalizedString("WelcomeSlideshow_Slide09_Title"));

        private ILocalized<string> welcomeSlideshow_Slide10_Description;

        /// <summary>
        /// From Slide10 on, the two digits need no padding.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide10_Description => this.welcomeSlideshow_Slide10_Description ?? (this.welcomeSlideshow_Slide10_Description = this.GetLocalizedString("WelcomeSlideshow_Slide10_Description"));

        private ILocalized<string> welcomeSlideshow_Slide10_Title;

        /// <summary>
        /// This is looked up once and then returned from the field.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide10_Title => this.welcomeSlideshow_Slide10_Title ?? (this.welcomeSlideshow_Slide10_Title = this.GetLocalizedString("WelcomeSlideshow_Slide10_Title"));

        private ILocalized<string> welcomeSlideshow_Slide11_Description;

        /// <summary>
        /// This is the Slide11 description, fetched on demand.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide11_Description => this.welcomeSlideshow_Slide11_Description ?? (this.welcomeSlideshow_Slide11_Description = this.GetLocalizedString("WelcomeSlideshow_Slide11_Description"));

        private ILocalized<string> welcomeSlideshow_Slide11_Title;

        /// <summary>
        /// This title is independent of every other slide key.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide11_Title => this.welcomeSlideshow_Slide11_Title ?? (this.welcomeSlideshow_Slide11_Title = this.GetLocalizedString("WelcomeSlideshow_Slide11_Title"));

        private ILocalized<string> welcomeSlideshow_Slide12_Description;

        /// <summary>
        /// This description is cached the same way as the rest.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide12_Description => this.welcomeSlideshow_Slide12_Description ?? (this.welcomeSlideshow_Slide12_Description = this.GetLocalizedString("WelcomeSlideshow_Slide12_Description"));

        private ILocalized<string> welcomeSlideshow_Slide12_Title;

        /// <summary>
        /// This is the Slide12 title, with its own backing field.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide12_Title => this.welcomeSlideshow_Slide12_Title ?? (this.welcomeSlideshow_Slide12_Title = this.GetLocalizedString("WelcomeSlideshow_Slide12_Title"));

        private ILocalized<string> welcomeSlideshow_Slide13_Description;

        /// <summary>
        /// This is the Slide13 description, looked up only when read.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide13_Description => this.welcomeSlideshow_Slide13_Description ?? (this.welcomeSlideshow_Slide13_Description = this.GetLocalizedString("WelcomeSlideshow_Slide13_Description"));

        private ILocalized<string> welcomeSlideshow_Slide13_Title;

        /// <summary>
        /// This title is cached after its first read.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide13_Title => this.welcomeSlideshow_Slide13_Title ?? (this.welcomeSlideshow_Slide13_Title = this.GetLocalizedString("WelcomeSlideshow_Slide13_Title"));

        private ILocalized<string> welcomeSlideshow_Slide14_Description;

        /// <summary>
        /// This is the Slide14 description, one of the final pairs.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide14_Description => this.welcomeSlideshow_Slide14_Description ?? (this.welcomeSlideshow_Slide14_Description = this.GetLocalizedString("WelcomeSlideshow_Slide14_Description"));

        private ILocalized<string> welcomeSlideshow_Slide14_Title;

        /// <summary>
        /// This title key is fetched separately from the description above.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide14_Title => this.welcomeSlideshow_Slide14_Title ?? (this.welcomeSlideshow_Slide14_Title = this.GetLocalizedString("WelcomeSlideshow_Slide14_Title"));

        private ILocalized<string> welcomeSlideshow_Slide15_Description;

        /// <summary>
        /// Slide15 is the highest number defined, so a further slide needs its own new field and
        /// property pair.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide15_Description => this.welcomeSlideshow_Slide15_Description ?? (this.welcomeSlideshow_Slide15_Description = this.GetLocalizedString("WelcomeSlideshow_Slide15_Description"));

        private ILocalized<string> welcomeSlideshow_Slide15_Title;

        /// <summary>
        /// This is the last title key, cached like every entry before it.
        /// </summary>
        public ILocalized<string> WelcomeSlideshow_Slide15_Title => this.welcomeSlideshow_Slide15_Title ?? (this.welcomeSlideshow_Slide15_Title = this.GetLocalizedString("WelcomeSlideshow_Slide15_Title"));
    }
}
