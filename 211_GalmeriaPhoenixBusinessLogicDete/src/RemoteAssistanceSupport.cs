/*
 * Decides whether a hearing instrument's brand is allowed in a fitting session's remote assistance
 * session.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System.Linq;

    using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(IRemoteAssistanceSupport), IsSingleton = true)]
    internal class RemoteAssistanceSupport : IRemoteAssistanceSupport
    {
        private readonly IRemoteAssistanceStorage remoteAssistanceStorage;

        [ImportingConstructor]
        public RemoteAssistanceSupport(
            IRemoteAssistanceStorage remoteAssistanceStorage)
        {
            this.remoteAssistanceStorage = remoteAssistanceStorage;
        }

        public bool IsHiBrandAllowed(string fittingSessionId, PhoenixCompleteInstrument phoenixInstrumentHal)
        {
            // The stored brands are strings parsed with uint.Parse, so a non-numeric entry throws
            // FormatException. For example, brands "3" and "7" allow an instrument whose
            // InternalInstrumentBrand is 7.
            return this.remoteAssistanceStorage.FindAnyRemoteAssistanceSessionForRead(fittingSessionId).HearingInstrumentBrands.Select(uint.Parse).ToList().Contains(phoenixInstrumentHal.InternalInstrumentBrand);
        }
    }
}
