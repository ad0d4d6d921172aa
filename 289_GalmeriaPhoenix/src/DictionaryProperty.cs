namespace Galmeria.Phoenix
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Galmeria.Phoenix.DataDictionary;
    /// <summary>
    /// Contains property objects.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    [DataDictionaryValidateIgnore("Infrastructure property")]
    public class DictionaryProperty : PropertyBase, IDeepCopy
    {
        public DictionaryProperty()
        {
        }

        public DictionaryProperty(string name, List<EusEntry> value)
            : base(name)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets <see cref="Value"/>.
        /// </summary>
        [DataMember(Order = 10)]
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public List<EusEntry> Value { get; set; }

        /// <summary>
        /// Gets a value contained in this dictionary.
        /// </summary>
        [DataDictionaryValidateIgnore("Infrastructure property")]
        public PropertyBase this[string key]
        {
            // Single throws if the key is missing or appears more than once, and a null Value list
            // throws as well.
            get => this.Value.Single(eusEntry => eusEntry.Key == key).Value;
            set
            {
                // SingleOrDefault throws on a duplicated key here instead of adding another entry,
                // and an existing entry with a null value is still found.
                if (this.Value.SingleOrDefault(eusEntry => eusEntry.Key == key) != null)
                {
                    // An existing entry is updated in place, so its position in the list is kept.
                    this.Value.Single(x => x.Key == key).Value = value;
                }
                else
                {
                    // A new key goes to the end of the list. A null Value list makes this throw.
                    this.Value.Add(new EusEntry(key, value));
                }
            }
        }

        /// <summary>
        /// Gets a value in the dictionary.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="key">The key of the entry to return.</param>
        /// <param name="value">The value of the entry.</param>
        /// <returns>True if the entry exist and is of correct type.</returns>
        public bool TryGetValue<T>(string key, out T value)
            where T : PropertyBase
        {
            // A missing key and an entry of another type both return false, but a duplicated key
            // throws.
            if (this.Value
                   .SingleOrDefault(eusEntry => eusEntry.Key == key)
                   ?.Value is T propertyValue)
            {
                value = propertyValue;
                return true;
            }

            value = null;
            return false;
        }

        /// <inheritdoc />
        public override PropertyBase Copy()
        {
            List<EusEntry> newValue = null;
            if (this.Value != null)
            {
                newValue = new List<EusEntry>();
                foreach (var entry in this.Value)
                {
                    // Each value is deep-copied, and a null entry value throws here.
                    newValue.Add(new EusEntry(entry.Key, entry.Value.Copy()));
                }
            }

            return new DictionaryProperty(this.Name, newValue);
        }

        /// <inheritdoc/>
        object IDeepCopy.Copy()
        {
            // The explicit interface member lets DictionaryProperty be used where IDeepCopy is
            // required, as in CopyableExtensions.
            return this.Copy();
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The list itself has no formatting of its own, so this prints the list's type name,
            // not its entries.
            return FormattableString.Invariant($"{this.Name}={this.Value}");
        }
    }
}
