/*
 * Keeps one observable error list per property name, and raises a single ErrorsChanged event
 * tagged with that name whenever any list changes. A group must be registered with AddErrorGroup
 * before AddError, ClearErrors or the indexer touch it; otherwise each of them throws
 * KeyNotFoundException. Every new list is subscribed to the same private handler, which maps the
 * changed list back to its key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI
{
    public class ConstraintErrorsContainer
    {
        private readonly Dictionary<string, UICollection<string>> errorGroups = new Dictionary<string, UICollection<string>>();

        /// <summary>
        /// Starts with an empty delegate, so the event has a target even with no subscribers.
        /// </summary>
        public event EventHandler<ConstraintErrorsChangedEventArgs> ErrorsChanged = delegate { };

        public void AddError(string propertyName, string errorContent)
        {
            if (errorGroups.ContainsKey(propertyName))
            {
                errorGroups[propertyName].Add(errorContent);
            }
            else
            {
                throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture,
                    "Error group for {0} property not found. Add error group prior to use it.",
                    propertyName));
            }
        }

        public void ClearErrors(string propertyName)
        {
            if (errorGroups.ContainsKey(propertyName))
            {
                errorGroups[propertyName].Clear();
            }
            else
            {
                throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture,
                    "Error group for {0} property not found. Add error group prior to use it.",
                    propertyName));
            }
        }

        public UICollection<string> this[string propertyName]
        {
            get
            {
                if (errorGroups.ContainsKey(propertyName))
                {
                    return errorGroups[propertyName];
                }

                throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture,
                    "Error group for {0} property not found. Add error group prior to use it.",
                    propertyName));
            }
        }

        /// <summary>
        /// True when at least one group holds an entry; no groups, or only empty ones, give false.
        /// </summary>
        public bool HasAnyError => errorGroups.Values.Any(g => g.Any());

        public bool ContainsErrorGroup(string propertyName) => errorGroups.ContainsKey(propertyName);

        /// <summary>
        /// Adds the (empty) error group of a property; errors can be added to it afterwards.
        /// </summary>
        public void AddErrorGroup(string propertyName)
        {
            var errors = new UICollection<string>();
            errors.CollectionChanged += ConstraintErrorsContainerErrorsChanged;
            // Dictionary.Add throws ArgumentException on a duplicate name, so each group can be
            // added only once.
            errorGroups.Add(propertyName, errors);
        }

        private void ConstraintErrorsContainerErrorsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Finds the key by scanning for the entry whose list is the sender, so the cost grows
            // with the number of groups; First throws if the sender is not a stored list.
            var propertyName = errorGroups.First(entry => entry.Value.Equals(sender)).Key;
            ErrorsChanged?.Invoke(this, new ConstraintErrorsChangedEventArgs(propertyName));
        }
    }
}
