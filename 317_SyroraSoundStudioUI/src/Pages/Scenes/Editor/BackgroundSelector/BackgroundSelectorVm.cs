/*
 * Wraps one scene background for display in a selector. It exposes the background's title and a
 * thumbnail image, which it resolves through the picture logic from the background sound's
 * picture. The Factory delegate creates instances from the background alone.
 */
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Registration;
using ReactiveUI;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.BackgroundSelector
{
    [Component(Lifecycle.Transient, Ownership.Internal)]
    public class BackgroundSelectorVm: ReactiveObject
    {
        /// <summary>
        /// Takes only the background, which matches the constructor's first parameter.
        /// </summary>
        public delegate BackgroundSelectorVm Factory(ObservableBackground background);

        private readonly IScenePicturesLogic pictureLogic;
        private readonly ObservableBackground background;

        public BackgroundSelectorVm(ObservableBackground background, IScenePicturesLogic pictureLogic)
        {
            this.background = background;
            this.pictureLogic = pictureLogic;
        }

        public ILocalized<ImageSource> ImageSource
        {
            get
            {
                // Returns null when there is no sound, no picture or no thumbnail URI; the
                // null-conditional chain stops at the first missing link.
                if(background.Sound?.Picture?.ThumbnailResourceUri == null)
                {
                    return null;
                }
                // Resolved again on every read, with no caching.
                return pictureLogic.GetImageSourceFromPictureUri(background.Sound.Picture.ThumbnailResourceUri);
            }
        }

        public ILocalized<string> Title
        {
            get { return background.Title; }
        }

        public ObservableBackground Background => background;
    }

}
