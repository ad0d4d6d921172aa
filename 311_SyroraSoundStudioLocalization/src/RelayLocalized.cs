/*
 * Caches the result of a getter, calling it once on construction and again on each
 * OnCultureChanged, which then raises Value. InvariantValue is fixed at construction and never
 * read again.
 */
using System;
using System.ComponentModel;

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// A value read again from its source each time the culture changes.
    /// </summary>
    public class RelayLocalized<T> : ILocalized<T>
    {
        private readonly Func<T> getValue;
        private T value;

        public RelayLocalized(Func<T> getValue, T invariantValue)
        {
            this.getValue = getValue;
            InvariantValue = invariantValue;
            value = getValue();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value => value;

        public T InvariantValue { get; }

        public void OnCultureChanged()
        {
            // The value is read before the event is raised, so handlers see the new value.
            value = getValue();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }
    }
}
