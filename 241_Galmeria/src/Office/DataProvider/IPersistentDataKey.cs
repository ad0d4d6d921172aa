using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Identifies a stored record; two keys are equal when they name the same record.
    /// </summary>
    public interface IPersistentDataKey : IEquatable<IPersistentDataKey>
    {
    }
}
