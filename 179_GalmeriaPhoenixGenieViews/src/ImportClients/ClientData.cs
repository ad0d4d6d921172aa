/*
 * Holds one client row of the import dialog, with identity fields fixed at construction and
 * mutable chosen, choosable and error state. Setting IsChosen raises ChosenStateChanged only on a
 * real change, so listeners can count selections. The migration errors serve as the row's children
 * in the tree, and a parent selection change is pushed down to them. Contains filters rows by
 * search terms against the name and number fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.GenieViews.ClientList;

namespace Galmeria.Phoenix.GenieViews.ImportClients
{
    /// <summary>
    /// One client row of the import dialog: the client read from the import file, whether the user has chosen it
    /// for import, whether it duplicates a client already in the office and the migration errors reported for it.
    /// </summary>
    public class ClientData : HierarchicalItem
    {
        /// <summary>
        /// The empty default handler lets the setter raise the event with no subscribers and no
        /// null check.
        /// </summary>
        public event EventHandler ChosenStateChanged = (sender, e) => { };

        public ClientData(OfficeClientId clientId, string clientNumber, string lastName, string firstName, DateTime birthDate, bool isDuplicate)
        {
            ClientId = clientId;
            ClientNumber = clientNumber;
            LastName = lastName;
            FirstName = firstName;
            BirthDate = birthDate;
            IsDuplicate = isDuplicate;
            // Every row starts out choosable.
            CanBeChosen = true;
        }

        public OfficeClientId ClientId { get; }

        public string ClientNumber { get; }

        public string LastName { get; }

        public string FirstName { get; }

        public DateTime BirthDate { get; }

        public bool IsDuplicate { get; }

        public bool IsChosen
        {
            get => GetBackingValue<bool>();
            set
            {
                // Assigning the current value returns early, so setting true twice raises
                // ChosenStateChanged once.
                if (IsChosen == value)
                {
                    return;
                }

                SetBackingValue(value);
                ChosenStateChanged(this, EventArgs.Empty);
            }
        }

        public bool CanBeChosen
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool HasErrors
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public ObservableCollection<ClientMigrationError> Errors
        {
            get => GetBackingValue<ObservableCollection<ClientMigrationError>>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Children is null until Errors is assigned.
        /// </summary>
        public override IEnumerable<IHierarchicalItem> Children => Errors;

        public override bool Contains(string[] predicate)
        {
            // No search terms means every client matches.
            if (predicate == null || predicate.Length == 0)
            {
                return true;
            }

            // Each term must prefix at least one field, ignoring case. For example, terms "an" and
            // "sm" match Anna Smith, but "nna" matches neither name. Null fields count as empty
            // strings.
            return predicate.All(s => (FirstName ?? string.Empty).StartsWith(s, StringComparison.CurrentCultureIgnoreCase)
                || (LastName ?? string.Empty).StartsWith(s, StringComparison.CurrentCultureIgnoreCase)
                || (ClientNumber ?? string.Empty).StartsWith(s, StringComparison.CurrentCultureIgnoreCase));
        }

        protected override void SetIsParentSelectedForLoadedChildren(bool isSelected)
        {
            // Errors may not be assigned yet, so the loop is skipped then.
            if (Errors != null)
            {
                foreach (var error in Errors)
                {
                    error.IsParentSelected = isSelected;
                }
            }
        }
    }
}
