/*
 * Contract that turns localized picture URIs into localized image sources and lists pictures,
 * taking an optional scene argument that defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Localization;

namespace Syrora.SoundStudio.Logic
{
    public interface IScenePicturesLogic
    {
        ILocalized<ImageSource> GetImageSourceFromPictureUri(ILocalized<Uri> pictureUri);
        IEnumerable<ObservablePicture> GetAllPictures(ObservableScene scene = null);
    }
}
