/*
 * Turns a scene's stored background reference into an observable by looking the background up in
 * the repository. It also turns the observable back into a reference that keeps the background's
 * id and invariant title.
 */
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.Data.Adapters
{
    /// <summary>
    /// Converts the background of a scene to and from its observable form.
    /// </summary>
    internal sealed class BackgroundSoundInSceneAdapter
    {
        private readonly IDataRepository repository;

        public BackgroundSoundInSceneAdapter(IDataRepository repository)
        {
            this.repository = repository;
        }

        public ObservableBackgroundInScene ModelToObservable(BackgroundSoundInSceneModel model)
        {
            if (model == null)
            {
                return null;
            }

            // The reference is resolved by id. A background missing from the repository yields
            // null, so the scene ends up with no background rather than one that points nowhere.
            var background = repository.Backgrounds.Get(model.RefId);
            if (background == null)
            {
                return null;
            }

            return new ObservableBackgroundInScene(background, model.Volume) { IsMuted = model.IsMuted };
        }

        public BackgroundSoundInSceneModel ObservableToModel(ObservableBackgroundInScene observable)
        {
            if (observable == null)
            {
                return null;
            }

            // RefTitle is null when the background has no title; volume and mute state are copied
            // both ways.
            return new BackgroundSoundInSceneModel
            {
                RefId = observable.Background.Id,
                RefTitle = observable.Background.Title?.InvariantValue,
                Volume = observable.Volume,
                IsMuted = observable.IsMuted,
            };
        }
    }
}
