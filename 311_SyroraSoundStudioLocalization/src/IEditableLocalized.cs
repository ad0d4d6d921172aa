/*
 * Localized value that can be edited, notifies changes and tracks dirtiness.
 */
using System.ComponentModel;

using Syrora.SoundStudio.Data;

namespace Syrora.SoundStudio.Localization
{
    public interface IEditableLocalized<T> : ILocalized<T>, INotifyPropertyChanged, IDirtyTracking
    {
        new T Value { get; set; }
    }
}
