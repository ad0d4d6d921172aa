using System;
using Syrora.SoundStudio.Data.Observables;

namespace Syrora.SoundStudio.UI.Helpers
{
    /// <summary>What a drag and drop of a sound did.</summary>
    public enum DragResult
    {
        None,
        Copy,
        Move,
        MoveInvalid,
        Remove,
    }

    /// <summary>
    /// The data carried by a drag of a sound: a library sound, or a sound already placed in a scene.
    /// </summary>
    public sealed class DraggedSoundAdapter
    {
        public DraggedSoundAdapter(ObservableSound sound)
        {
            DraggedSound = sound;
        }

        public DraggedSoundAdapter(ObservableSoundInScene soundInScene)
        {
            DraggedSoundInScene = soundInScene;
            DraggedSound = soundInScene?.Sound;
        }

        /// <summary>Raised when the drop is over; the value tells whether it was cancelled.</summary>
        public event EventHandler<EventArgs<bool>> OnDrop;

        public ObservableSound DraggedSound { get; }

        public ObservableSoundInScene DraggedSoundInScene { get; set; }

        public DragResult DragResult { get; set; }

        public bool NotifyOnDrop(bool cancelled)
        {
            OnDrop?.Invoke(this, new EventArgs<bool>(cancelled));
            return cancelled;
        }
    }
}
