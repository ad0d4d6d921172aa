/*
 * Base for stored items: connection handle, numeric id, a new-item flag, a key, creation date and
 * an untyped AdditionalData slot, equatable to other persistent items.
 */
using System;

namespace Galmeria.Office.DataProvider
{
    public interface IPersistentData : IEquatable<IPersistentData>
    {
        ConnectionHandle ConnectionHandle { get; set; }
        int Id { get; set; }
        bool IsNew { get; }

        IPersistentDataKey Key { get; }
        DateTime CreationDate { get; set; }
        object AdditionalData { get; set; }
    }
}
