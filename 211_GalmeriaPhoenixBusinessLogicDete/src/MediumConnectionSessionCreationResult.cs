/*
 * Immutable result holding the medium connection session ID, its connection string and whether a
 * medium is assigned. FindOrCreateMediumConnectionSessionAsync builds it from the committed
 * session values before it disposes the transaction.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal class MediumConnectionSessionCreationResult
    {
        public MediumConnectionSessionCreationResult(
            string mediumConnectionSessionId,
            string mediumConnectionString,
            bool isMediumAssigned)
        {
            this.MediumConnectionSessionId = mediumConnectionSessionId;
            this.MediumConnectionString = mediumConnectionString;
            this.IsMediumAssigned = isMediumAssigned;
        }

        public string MediumConnectionSessionId { get; }

        public string MediumConnectionString { get; }

        public bool IsMediumAssigned { get; }
    }
}
