/*
 * Declares scene operations on observable models: an attempt to add a placed sound to a scene,
 * with a bool for success, and the scenes that use the sound with a given id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.SoundStudio.Contracts;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Models;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Helpers;
using Syrora.SoundStudio.Logging;
using Syrora.SoundStudio.Logic;
using Syrora.SoundStudio.Model;
using Syrora.SoundStudio.Registration;
using Syrora.SoundStudio.UI.Dialogs;
using Syrora.SoundStudio.UI.Services;

namespace Syrora.SoundStudio.UI.Logic
{
    public interface ISceneLogic
    {
        bool TryAddSoundToScene(ObservableScene scene, ObservableSoundInScene sound);

        IEnumerable<ObservableScene> GetScenesUsedBySound(Guid soundId);

    }
}
