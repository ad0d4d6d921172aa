using System.ComponentModel;

namespace Syrora.SoundStudio.Data
{
    /// <summary>
    /// An object that knows whether it was changed since it was loaded or saved.
    /// </summary>
    public interface IDirtyTracking : INotifyPropertyChanged
    {
        bool IsDirty { get; }

        void ResetIsDirty();
    }
}
