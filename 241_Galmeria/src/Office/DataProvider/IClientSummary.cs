/*
 * Minimal client view: id, number, name, birth date, the latest session summary and a flag telling
 * whether fitting sessions exist.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IClientSummary : IEquatable<IClientSummary>
    {
        IClientId ClientId { get; }

        string ClientNumber { get; }
        string FirstName { get; }
        string LastName { get; }
        DateTime BirthDate { get; }

        IDataProviderSessionSummary LatestSessionSummary { get; }
        bool HasFittingSessions { get; }
    }
}
