/*
 * Builds comparers for sorting a client list from a sort key made of a property path plus a
 * direction. Get appends "+" for ascending or "-" for descending to the property name, looks up
 * the matching comparison delegate in a static table, and wraps it in a ClientComparer. Each
 * descending entry reuses its ascending comparison with the argument order reversed. A blank or
 * unknown key logs a warning and falls back to the first entry the table enumerates.
 */
using Galmeria.Phoenix.CommonUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.GenieViews.ClientList;

namespace Galmeria.Phoenix.GenieViews.ClientList
{
    public static class ClientListSortingStrategyFactory
    {
        /// <summary>
        /// Keys are property paths ending in "+" (ascending) or "-" (descending); Get builds keys
        /// by appending that suffix, so a caller's property name must match the path exactly.
        /// </summary>
        private const string ClientNumberAsc = "ClientSummary.ClientNumber+";
        private const string ClientNumberDesc = "ClientSummary.ClientNumber-";
        private const string FirstNameAsc = "ClientSummary.FirstName+";
        private const string FirstNameDesc = "ClientSummary.FirstName-";
        private const string LastNameAsc = "ClientSummary.LastName+";
        private const string LastNameDesc = "ClientSummary.LastName-";
        private const string BirtdateAsc = "ClientSummary.Birthdate+";
        private const string BirthdateDesc = "ClientSummary.Birthdate-";
        private const string CreationDateAsc = "ClientSummary.LastSession.Summary.CreationDate+";
        private const string CreationDateDesc = "ClientSummary.LastSession.Summary.CreationDate-";
        private const string RightInstrumentAsc = "ClientSummary.LastSession.Summary.SelectedInstruments.Right.Name+";
        private const string RightInstrumentDesc = "ClientSummary.LastSession.Summary.SelectedInstruments.Right.Name-";
        private const string LeftInstrumentAsc = "ClientSummary.LastSession.Summary.SelectedInstruments.Left.Name+";
        private const string LeftInstrumentDesc = "ClientSummary.LastSession.Summary.SelectedInstruments.Left.Name-";

        /// <summary>
        /// Descending entries name their lambda parameters (b, a), so the body compares the second
        /// argument against the first. For example, ClientNumberDesc called with "A" and "B" binds
        /// a to "B", Compare returns a positive value, and "B" sorts first.
        /// </summary>
        private static readonly Dictionary<string, Func<IClientData, IClientData, int>> Dictionary = new()
        {
            
            {ClientNumberAsc, (a, b) => string.Compare(a.ClientNumber, b.ClientNumber, true, CultureInfo.CurrentCulture) },
            {ClientNumberDesc, (b, a) => string.Compare(a.ClientNumber, b.ClientNumber, true, CultureInfo.CurrentCulture) },
            
            {FirstNameAsc, (a, b) => SortByFirstNameThenLastName(a, b) },
            {FirstNameDesc, (b, a) => SortByFirstNameThenLastName(a, b) },

            {LastNameAsc, (a, b) => SortByLastNameThenFirstName(a, b) },
            {LastNameDesc, (b, a) => SortByLastNameThenFirstName(a, b) },
            
            {BirtdateAsc, (a, b) => DateTime.Compare(a.Birthdate, b.Birthdate) },
            {BirthdateDesc, (b, a) => DateTime.Compare(a.Birthdate, b.Birthdate) },
            
            {CreationDateAsc, (a, b) => DateTime.Compare(a.LatestSessionCreationDate, b.LatestSessionCreationDate) },
            {CreationDateDesc, (b, a) => DateTime.Compare(a.LatestSessionCreationDate, b.LatestSessionCreationDate) },
            
            {RightInstrumentAsc, (a, b) => CompareModelNames(a.LatestSessionRightInstrument, b.LatestSessionRightInstrument) },
            {RightInstrumentDesc, (b, a) => CompareModelNames(a.LatestSessionRightInstrument, b.LatestSessionRightInstrument) },
            
            {LeftInstrumentAsc, (a, b) => CompareModelNames(a.LatestSessionLeftInstrument, b.LatestSessionLeftInstrument) },
            {LeftInstrumentDesc, (b, a) => CompareModelNames(a.LatestSessionLeftInstrument, b.LatestSessionLeftInstrument) },
        };

        /// <summary>
        /// Comparison ignores case and uses the current culture; last name is compared only when
        /// first names tie. For example, "anna Smith" against "Anna Brown" ties on first name, so
        /// Brown sorts first.
        /// </summary>
        private static int SortByFirstNameThenLastName(IClientData a, IClientData b)
        {
            var foresult = string.Compare(a.FirstName, b.FirstName, true, CultureInfo.CurrentCulture);
            if (foresult == 0)
            {
                foresult = string.Compare(a.LastName, b.LastName, true, CultureInfo.CurrentCulture);
            }
            return foresult;
        }

        private static int SortByLastNameThenFirstName(IClientData a, IClientData b)
        {
            var foresult = string.Compare(a.LastName, b.LastName, true, CultureInfo.CurrentCulture);
            if (foresult == 0)
            {
                foresult = string.Compare(a.FirstName, b.FirstName, true, CultureInfo.CurrentCulture);
            }
            return foresult;
        }

        /// <summary>
        /// Missing instrument names sort before named ones in ascending order, and therefore after
        /// them in descending order; two missing names are equal.
        /// </summary>
        private static int CompareModelNames(string aInstrument, string bInstrument)
        {
            // Whitespace-only names are turned into null so they count as missing rather than
            // sorting as text.
            string a = string.IsNullOrWhiteSpace(aInstrument) ? null : aInstrument;
            string b = string.IsNullOrWhiteSpace(bInstrument) ? null : bInstrument;

            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return 0;
            }

            if (string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b))
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return 1;
            }

            // Only reached when both names are present; case is ignored.
            return string.Compare(a, b, true, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Expects the property path without a direction suffix, and always returns a comparer,
        /// even for an unknown key.
        /// </summary>
        public static ClientComparer Get(string propertyName, bool ascending)
        {
            if (!string.IsNullOrWhiteSpace(propertyName))
            {
                // For example, "ClientSummary.FirstName" with ascending false becomes
                // "ClientSummary.FirstName-".
                propertyName += ascending ? "+" : "-";
                if (Dictionary.ContainsKey(propertyName))
                {
                    return new ClientComparer(Dictionary[propertyName]);
                }
            }

            LoggingExtensions.Logger(typeof(ClientListSortingStrategyFactory)).Warn("No corresponding sorting strategy found for '" + propertyName + "'");
            // The fallback sorts by whichever comparison the table enumerates first. The warning
            // above shows the suffixed key, or the blank name unchanged when no suffix was added.
            return new ClientComparer(Dictionary.First().Value);
        }
    }
}
