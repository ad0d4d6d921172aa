namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface
{
    /// <summary>
    /// Datatype to differentiate between the different Ids.
    /// This is useful to avoid implicit conversion errors where an ID or other parameter
    /// is given in an incorrect order and would still fit the methods defined interface.
    /// </summary>
    public sealed class CoreDumpId
    {
        /// <summary>
        /// The id may be null, and nothing here checks its range, so a null inner value is kept as
        /// given.
        /// </summary>
        public CoreDumpId(long? id)
        {
            Id = id;
        }

        public long? Id { get; }

    }
}
