/*
 * Gathers the values logged for a settings transfer from the trimmer, instrument selection,
 * connection and session services, and packs them into TransferSettingsHIParameters and
 * TransferSettingsGain. Each public method builds one record per call from the two session ids it
 * is given. Trimmer values come from Prefitting paths. The adaptation mode is parsed from a
 * string, and gain matrices are grouped by the side named in each trimmer path. A new instance is
 * created for each import.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging
{
    /// <summary>
    /// Provides usage logging data dictionary for Transfer Settings service. Each method in here represent a Transfer Settings event that is logged.
    /// </summary>
    [Export(typeof(ITransferSettingsUsageLoggingInfoProvider), IsSingleton = false)]
    class TransferSettingsUsageLoggingInfoProvider : ITransferSettingsUsageLoggingInfoProvider
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession;
        private readonly Lazy<IProvideFittingSession> provideFittingSession;

        [ImportingConstructor]
        public TransferSettingsUsageLoggingInfoProvider(Lazy<ITrimmerManager> trimmerManager, Lazy<IInstrumentSelectionManager> instrumentSelectionManager, Lazy<IConnectManager> connectManager, Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession, Lazy<IProvideFittingSession> provideFittingSession)
        {
            this.trimmerManager = trimmerManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.connectManager = connectManager;
            this.transferSettingsSourceSession = transferSettingsSourceSession;
            this.provideFittingSession = provideFittingSession;
        }

        public TransferSettingsHIParameters GetHIParameters(string sourceSessionId, string targetSessionId)
        {
            AdaptationModeType adaptationMode = GetAdaptationMode(sourceSessionId);
            Sideable<InstrumentKey> sourceInstrumentKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sourceSessionId);
            Sideable<InstrumentKey> targetInstrumentKeys = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(targetSessionId);
            // Connection status is read for the current fitting session, not for targetSessionId.
            Sideable<ConnectInfo> targetDeviceConnectionStatus = connectManager.Value.GetConnectInfo(provideFittingSession.Value.SessionId);
            // The program count comes from the source session manager and does not use the
            // sourceSessionId argument.
            int numberOfPrograms = transferSettingsSourceSession.Value.NumberOfProgramsInSourceSession();
            return new TransferSettingsHIParameters(adaptationMode, sourceInstrumentKeys, targetInstrumentKeys, targetDeviceConnectionStatus, numberOfPrograms);
        }

        public TransferSettingsGain GetTransferSettingsGain(string sourceSessionId, string targetSessionId)
        {
            // Each of the four GetGain calls queries trimmers on its own, giving two reads per
            // session.
            return new TransferSettingsGain
            {
                SourcePIG = GetGain(sourceSessionId, "Gain"),
                SourceStIG = GetGain(sourceSessionId, "GainSTIG"),
                TargetPIG = GetGain(targetSessionId, "Gain"),
                TargetStIG = GetGain(targetSessionId, "GainSTIG"),
            };
        }

        /// <summary>
        /// Get adaptation mode trimmer value
        /// </summary>
        /// <param name="sessionId">Session id</param>
        /// <returns>Adaptation mode value or Unknown if not found</returns>
        private AdaptationModeType GetAdaptationMode(string sessionId)
        {
            string path = TrimmerPath.Create(SystemPart.Prefitting, null, "AdaptationManager", "Mode");
            string[] trimmerPaths = trimmerManager.Value.QueryTrimmerPaths(sessionId, path);
            // Only the first trimmer returned is used. When there is none, or its value is null,
            // the empty string fails to parse and the result is Unknown.
            string modeString = trimmerManager.Value.GetTrimmers(sessionId, trimmerPaths).FirstOrDefault()?.Value ?? string.Empty;
            // Enum.TryParse is case-sensitive here and also accepts numeric text, so a value such
            // as "2" parses even if no member has that number.
            if (Enum.TryParse(modeString, out AdaptationModeType mode))
            {
                return mode;
            }
            else
            {
                return AdaptationModeType.Unknown;
            }
        }

        /// <summary>
        /// Get gain name trimmer values for both left and right ear (groups matrix trimmers into Sideable)
        /// </summary>
        /// <param name="sessionId">Session id</param>
        /// <param name="gainName">Name of gain to be extracted (Eg: GainSTIG or Gain)</param>
        private Sideable<double[][]> GetGain(string sessionId, string gainName)
        {
            string path = TrimmerPath.Create(SystemPart.Prefitting, null, "Gain", gainName); 
            string[] trimmerPaths = trimmerManager.Value.QueryTrimmerPaths(sessionId, path);
            var trimmers = trimmerManager.Value.GetMatrixTrimmers(sessionId, trimmerPaths);
            // A side with no matching trimmer keeps the default Sideable value for that side.
            var gain = new Sideable<double[][]>();
            trimmers.ForEach(trimmer =>
            {
                StrictSide side;
                // The ReceiverType segment of each trimmer path selects the side. For example, a
                // segment reading "Right" fills the right matrix, and segments that do not parse
                // as StrictSide are skipped.
                if (Enum.TryParse<StrictSide>(TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ReceiverType), out side))
                {
                    gain.Assign(side, trimmer.Value);
                }
            });
            return gain;
        }
    }
}
