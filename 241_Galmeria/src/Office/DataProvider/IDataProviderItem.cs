/*
 * Persistent item holding a string payload with its item id, description, format version and
 * creation date; CreationDate is getter-only here though IPersistentData declares it settable.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IDataProviderItem : IPersistentData
    {
        string Data { get; }
        DataItemId DataId { get; }
        string Description { get; }
        int DataFormatVersion { get; }
        DateTime CreationDate { get; }

        IDataProviderItem Clone();
    }
}
