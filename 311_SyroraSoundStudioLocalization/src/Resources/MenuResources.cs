//------------------------------------------------------------------------------
// Resource class for MenuResources.resx: one property per key the program reads.
//------------------------------------------------------------------------------

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// Holds three texts whose keys share the IntegrationNeitherSceneNorSoundFoundError prefix and
    /// end in ConfirmButton, Message and Title, each a lazily cached ILocalized&lt;string&gt;.
    /// </summary>
    public sealed class MenuResources : ResourcesBase
    {
        private static MenuResources current;

        private MenuResources()
            : base("Syrora.SoundStudio.Localization.Resources.MenuResources", typeof(MenuResources).Assembly)
        {
        }

        /// <summary>
        /// The first read of Current builds the only instance; the constructor is private.
        /// </summary>
        public static MenuResources Current => current ?? (current = new MenuResources());

        /// <summary>
        /// Each field stays null until its property is first read, then holds the ILocalized that
        /// GetLocalizedString returns for the key, so all later reads share one object.
        /// </summary>
        private ILocalized<string> integrationNeitherSceneNorSoundFoundErrorConfirmButton;

        public ILocalized<string> IntegrationNeitherSceneNorSoundFoundErrorConfirmButton => this.integrationNeitherSceneNorSoundFoundErrorConfirmButton ?? (this.integrationNeitherSceneNorSoundFoundErrorConfirmButton = this.GetLocalizedString("IntegrationNeitherSceneNorSoundFoundErrorConfirmButton"));

        private ILocalized<string> integrationNeitherSceneNorSoundFoundErrorMessage;

        public ILocalized<string> IntegrationNeitherSceneNorSoundFoundErrorMessage => this.integrationNeitherSceneNorSoundFoundErrorMessage ?? (this.integrationNeitherSceneNorSoundFoundErrorMessage = this.GetLocalizedString("IntegrationNeitherSceneNorSoundFoundErrorMessage"));

        private ILocalized<string> integrationNeitherSceneNorSoundFoundErrorTitle;

        /// <summary>
        /// Keys and properties are in ordinal order: ConfirmButton, Message, Title.
        /// </summary>
        public ILocalized<string> IntegrationNeitherSceneNorSoundFoundErrorTitle => this.integrationNeitherSceneNorSoundFoundErrorTitle ?? (this.integrationNeitherSceneNorSoundFoundErrorTitle = this.GetLocalizedString("IntegrationNeitherSceneNorSoundFoundErrorTitle"));
    }
}
