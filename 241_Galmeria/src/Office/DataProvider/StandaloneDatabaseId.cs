/*
 * Wraps a Guid as an IClientDatabaseId; Id has no setter, so it is fixed at construction.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public class StandaloneDatabaseId : IClientDatabaseId
    {
        public Guid Id { get; }

        public StandaloneDatabaseId(Guid id)
        {
            Id = id;
        }
    }
}
