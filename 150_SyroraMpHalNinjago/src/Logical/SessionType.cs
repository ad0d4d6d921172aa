namespace Syrora.MpHal.Ninjago.Logical
{
    internal enum SessionType
    {
        /// <summary>
        /// Read-only mode, but is limited. Attempting to write operations such as transactions yields in an error.
        /// </summary>
        Exclusive = 1,
        /// <summary>
        /// Write operations such as transactions need this type. Exclusive is read-only.
        /// </summary>
        ExclusiveWrite = 2
    }
}
