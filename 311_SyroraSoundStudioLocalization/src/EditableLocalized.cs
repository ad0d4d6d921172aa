/*
 * Lays a user edit over a base localized value. With no edit, Value and InvariantValue come from
 * the base and its changes are forwarded; once edited, the stored value wins for both. IsDirty
 * turns true on each accepted edit, and only ResetIsDirty turns it back.
 */
using System.ComponentModel;

namespace Syrora.SoundStudio.Localization
{
    /// <summary>
    /// A localized value that the user can overwrite; once written, the written value holds in every culture.
    /// </summary>
    public class EditableLocalized<T> : IEditableLocalized<T> where T : class
    {
        private readonly ILocalized<T> baseLocalized;
        private T editedValue;
        private bool isDirty;

        public EditableLocalized(ILocalized<T> baseLocalized)
        {
            this.baseLocalized = baseLocalized;
            baseLocalized.PropertyChanged += OnBaseChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get { return editedValue ?? baseLocalized.Value; }
            set
            {
                // Compares with the effective value, so writing the base's current text creates no
                // edit. Writing null stores no edit, so Value falls back to the base, yet IsDirty
                // still becomes true.
                if (Equals(Value, value))
                {
                    return;
                }

                editedValue = value;
                Raise(nameof(Value));
                IsDirty = true;
            }
        }

        public T InvariantValue => editedValue ?? baseLocalized.InvariantValue;

        public bool IsDirty
        {
            get { return isDirty; }
            private set
            {
                if (isDirty == value)
                {
                    return;
                }

                isDirty = value;
                Raise(nameof(IsDirty));
            }
        }

        public void ResetIsDirty()
        {
            IsDirty = false;
        }

        private void OnBaseChanged(object sender, PropertyChangedEventArgs e)
        {
            // Base changes are not raised once an edit exists, since Value no longer depends on
            // them.
            if (editedValue == null)
            {
                Raise(nameof(Value));
            }
        }

        private void Raise(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
