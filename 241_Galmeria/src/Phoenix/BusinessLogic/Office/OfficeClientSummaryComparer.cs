/*
 * Orders client summaries by a list of criteria and filters them with a regular expression over
 * the concatenated first and last name. Compare tries the criteria in order and stops at the first
 * one that gives a non-zero result, so later criteria only break ties. Nulls sort first at each
 * level: the summaries, their latest sessions, the selected instruments and the device. The filter
 * regex is compiled only when Matches first needs it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.Office;

public class OfficeClientSummaryComparer : IComparer<OfficeClientSummary>
{
    private readonly OfficeClientDataSortCriteria[] sortMethod;
    private readonly string pattern;
    private Regex reg;

    private Regex Reg
    {
        get
        {
            // Built on the first non-empty filter check; the filter text is used as a regex
            // pattern, so an invalid pattern throws there.
            reg ??= new Regex(pattern, RegexOptions.Compiled);

            return reg;
        }
    }

    public OfficeClientSummaryComparer(OfficeClientDataSortCriteria[] sortMethod, string filter)
    {
        this.sortMethod = sortMethod;
        // Null or empty criteria fall back to sorting by first name.
        if (sortMethod.IsNullOrEmpty())
        {
            this.sortMethod = new[]{ OfficeClientDataSortCriteria.FirstName, };
        }

        pattern = filter;
    }

    public bool Matches(OfficeClientSummary clientSummary)
    {
        // A null or empty filter matches every client without creating the regex.
        if (string.IsNullOrEmpty(pattern))
        {
            return true;
        }

        var names = GetNames(clientSummary);
        return Reg.IsMatch(names);
    }

    public int Compare(OfficeClientSummary client1, OfficeClientSummary client2)
    {
        switch(client1, client2)
        {
            case (null, null):
                return 0;
            case (null, _):
                return -1;
            case (_, null):
                return 1;
        }

        var result = 0;
        // E.g. with [LastName, FirstName], "Smith, Ann" and "smith, Bob" tie on last name because
        // case is ignored, then Ann before Bob gives a negative result.
        foreach (var method in sortMethod)
        {
            result = Compare(client1, client2, method);
            if (result != 0) break;
        }

        return result;
    }

    private static int Compare(OfficeClientSummary client1, OfficeClientSummary client2, OfficeClientDataSortCriteria method)
    {
        switch (method)
        {
            case OfficeClientDataSortCriteria.Unsorted:
                // Returns 0 so the loop moves on to the next criterion.
                return 0;
            case OfficeClientDataSortCriteria.BirthDate:
                return DateTime.Compare(client1.BirthDate, client2.BirthDate);
            case OfficeClientDataSortCriteria.FirstName:
                return CompareStrings(client1.FirstName, client2.FirstName);
            case OfficeClientDataSortCriteria.LastName:
                return CompareStrings(client1.LastName, client2.LastName);
            case OfficeClientDataSortCriteria.Left:
                return CompareInstrumentNames(client1, client2, StrictSide.Left);
            case OfficeClientDataSortCriteria.Right:
                return CompareInstrumentNames(client1, client2, StrictSide.Right);
            default:
                throw new ArgumentOutOfRangeException(nameof(method));
        }
    }

    private static int CompareInstrumentNames(OfficeClientSummary client1, OfficeClientSummary client2, StrictSide side)
    {
        var session1 = client1.LatestSessionSummary;
        var session2 = client2.LatestSessionSummary;
        switch (session1, session2)
        {
            case (null, null):
                return 0;
            case (null, _):
                return -1;
            case (_, null):
                return 1;
        }

        // Both sessions are known to be non-null here.
        var selectedInstruments1 = session1.SelectedInstruments;
        var selectedInstruments2 = session2.SelectedInstruments;
        switch (selectedInstruments1, selectedInstruments2)
        {
            case (null, null):
                return 0;
            case (null, _):
                return -1;
            case (_, null):
                return 1;
        }

        return CompareDeviceNames(selectedInstruments1.Value(side), selectedInstruments2.Value(side));
    }

    private static int CompareDeviceNames(OfficeDeviceSummary device1, OfficeDeviceSummary device2)
    {
        switch (device1, device2)
        {
            case (null, null):
                return 0;
            case (null, _):
                return -1;
            case (_, null):
                return 1;
        }

        return CompareStrings(device1.Name, device2.Name);
    }

    private static int CompareStrings(string s1, string s2)
    {
        // Case-insensitive invariant comparison; a null string sorts before any non-null string.
        return string.Compare(s1, s2, ignoreCase: true, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static string GetNames(OfficeClientSummary clientSummary)
    {
        // The names are joined without a separator, e.g. "Ann" and "Smith" give "AnnSmith", so
        // "nS" matches while "Ann Smith" does not.
        return clientSummary.FirstName + clientSummary.LastName;
    }
}
