using System.ComponentModel;

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// A value that is the same in every culture.
    /// </summary>
    public class ConstantLocalized<T> : ILocalized<T>
    {
        public ConstantLocalized(T value)
        {
            Value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        public T Value { get; }

        public T InvariantValue => Value;
    }
}
