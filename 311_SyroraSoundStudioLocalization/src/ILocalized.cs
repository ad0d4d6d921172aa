/*
 * Read-only localized value paired with its invariant form, raising property changes.
 */
using System.ComponentModel;

namespace Syrora.SoundStudio.Localization
{
    public interface ILocalized<out T> : INotifyPropertyChanged
    {
        T Value { get; }

        T InvariantValue { get; }
    }
}
