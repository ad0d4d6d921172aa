/*
 * Wraps an ObservableSound or ObservableSoundInScene in a new DraggedSoundAdapter for a binding,
 * and unwraps an adapter according to the requested target type. Any other value gives null in
 * either direction.
 */
#region using directives

using System;
using System.Globalization;
using System.Windows.Data;
using Syrora.SoundStudio.Data;
using Syrora.SoundStudio.Data.Observables;
using Syrora.SoundStudio.UI.Helpers;

#endregion

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    /// <summary>
    /// Converts ObservableSound and ObservableSoundInScene to DraggedSoundAdapter and back
    /// </summary>
    [ValueConversion(typeof(ObservableSound), typeof(DraggedSoundAdapter))]
    [ValueConversion(typeof(ObservableSoundInScene), typeof(DraggedSoundAdapter))]
    public class DraggedSoundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableSound sound = value as ObservableSound;
            if (sound != null)
            {
                // A new adapter is built on every call, so two conversions of the same sound give
                // two different objects.
                return new DraggedSoundAdapter(sound);
            }

            var soundInScene = value as ObservableSoundInScene;
            return soundInScene != null ? new DraggedSoundAdapter(soundInScene) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var adapter = value as DraggedSoundAdapter;
            if (adapter != null)
            {
                // targetType decides which of the adapter's two properties comes back. Other
                // target types fall through to null, as non-adapter values do.
                if (targetType == typeof(ObservableSoundInScene))
                {
                    return adapter.DraggedSoundInScene;
                }
                if (targetType == typeof(ObservableSound))
                {
                    return adapter.DraggedSound;
                }
            }

            return null;
        }
    }
}
