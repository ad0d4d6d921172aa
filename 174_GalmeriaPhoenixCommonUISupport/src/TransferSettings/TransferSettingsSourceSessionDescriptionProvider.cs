/*
 * Builds the two localized strings shown for a transfer-settings source session. GetDescription
 * picks both by the session's IsModified flag. An unmodified source is described from the client's
 * active office session, with the client's names and that session's creation date. A modified
 * source is described from its own instrument selection snapshot and update time. That text is
 * binaural or one-sided depending on whether the snapshot has both sides, and per-side instrument
 * labels can be added through a second format string. All text comes from resource keys resolved
 * by the string resolver and filled in with string.Format.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.TransferSettings
{
    /// <summary>
    /// Registered as a singleton export, so the composition container shares one instance; it holds
    /// no state beyond its injected services.
    /// </summary>
    [Export(typeof(ITransferSettingsSourceSessionDescriptionProvider), IsSingleton = true)]
    internal class TransferSettingsSourceSessionDescriptionProvider : ITransferSettingsSourceSessionDescriptionProvider
    {
        private readonly IInstrumentSelectionManager instrumentSelectionManager;
        private readonly IOfficeSessionManager officeSessionManager;
        private readonly IOfficeClientManager officeClientManager;
        private readonly IInstrumentNameProvider instrumentNameProvider;
        private readonly IPhoenixStringResolver phoenixStringResolver;
        private readonly IDisplayDateTimeProvider displayDateTimeProvider;

        [ImportingConstructor]
        public TransferSettingsSourceSessionDescriptionProvider(IInstrumentSelectionManager instrumentSelectionManager,
                                                                IOfficeSessionManager officeSessionManager,
                                                                IOfficeClientManager officeClientManager,
                                                                IInstrumentNameProvider instrumentNameProvider,
                                                                IPhoenixStringResolver phoenixStringResolver,
                                                                IDisplayDateTimeProvider displayDateTimeProvider)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.officeSessionManager = officeSessionManager;
            this.officeClientManager = officeClientManager;
            this.instrumentNameProvider = instrumentNameProvider;
            this.phoenixStringResolver = phoenixStringResolver;
            this.displayDateTimeProvider = displayDateTimeProvider;
        }

        /// <summary>
        /// The name is computed first and the kind label second, and both branch on the same
        /// IsModified value, so the label and the name always describe the same case;
        /// includeInstrumentNames only matters for a modified session.
        /// </summary>
        public TransferSettingsSourceSessionDescription GetDescription(TransferSettingsSourceSessionInfo sourceSessionInfo,
                                                                       OfficeClientId clientId,
                                                                       bool includeInstrumentNames)
        {
            var sourceName = GetSourceName(sourceSessionInfo, clientId, includeInstrumentNames);

            return new TransferSettingsSourceSessionDescription(GetSourceKindName(sourceSessionInfo.IsModified), sourceName);
        }

        private string GetSourceKindName(bool isSourceSessionModified)
        {
            // A modified session gets the Source prefix key, and an unmodified one gets the
            // SourceSession prefix key.
            var sourceKindKey = isSourceSessionModified
                                    ? "String.TransferSettingsStartDialog.SessionInfoPrefix.Source"
                                    : "String.TransferSettingsStartDialog.SessionInfoPrefix.SourceSession";

            return phoenixStringResolver.GetString(sourceKindKey);
        }

        private string GetSourceName(TransferSettingsSourceSessionInfo sourceSessionInfo,
                                     OfficeClientId clientId,
                                     bool includeInstrumentNames)
        {
            // For an unmodified source, the SessionId and UpdateTime of the info object are not
            // used, and the text comes from the client's current data instead.
            if (!sourceSessionInfo.IsModified) 
                return MakeSourceNameFromCurrentSession(clientId);

            return MakeSourceNameFromOtherSession(sourceSessionInfo.SessionId, sourceSessionInfo.UpdateTime, includeInstrumentNames);
        }

        private string MakeSourceNameFromCurrentSession(OfficeClientId clientId)
        {
            // Three lookups chain here: the client summary gives the names, the client session
            // summary gives the active session id, and that session's summary gives the creation
            // date shown.
            var clientSummary = officeClientManager.LoadClientSummary(clientId);
            var sessionSummary = officeSessionManager.LoadClientSessionSummary(clientId);
            var policySummary = officeSessionManager.LoadSessionSummary(sessionSummary.ActiveSessionId);

            var formattedUpdateDate = displayDateTimeProvider.ToShortDateString(policySummary.CreationDate, true);

            // The format string receives three arguments in this order: first name, last name,
            // formatted creation date.
            return string.Format(phoenixStringResolver.GetString(
                                     "String.TransferSettingsStartDialog.SessionInfo.Format(FirstName.SecondName.CreationDate)"),
                                 clientSummary.FirstName,
                                 clientSummary.LastName,
                                 formattedUpdateDate);
        }

        private string MakeSourceNameFromOtherSession(string sourceSessionId, System.DateTime updateTime, bool includeInstrumentNames)
        {
            // The snapshot drives two choices: HasBoth picks the binaural or one-sided wording
            // here, and the same keys are later turned into per-side labels.
            var instrumentKeys = instrumentSelectionManager.GetInstrumentSelectionSnapshot(sourceSessionId);
            var key = instrumentKeys.HasBoth()
                          ? "String.TransferSettingsStartDialog.SessionInfo.Binaural.Format(UpdateTime)"
                          : "String.TransferSettingsStartDialog.SessionInfo.Side.Format(UpdateTime)";
            var formattedUpdateDate = displayDateTimeProvider.ToShortDateString(updateTime, true);
            // baseSourceName holds only the wording and the date; for example, a two-sided
            // snapshot yields the Binaural format filled with the short date of updateTime.
            var baseSourceName = string.Format(phoenixStringResolver.GetString(key), formattedUpdateDate);

            if (!includeInstrumentNames)
                return baseSourceName;

            var instrumentsNameInfo = GetInstrumentsInfoLabels(instrumentKeys);

            // With both labels present, the base text is argument 0, the right label argument 1
            // and the left label argument 2.
            if(instrumentsNameInfo.HasBoth())
                return string.Format(
                    phoenixStringResolver.GetString("String.TransferSettingsStartDialog.SessionInfo.InstrumentInfoLabels.Binaural.Format(UpdateTime.Right.Left)"),
                                     baseSourceName,
                                     instrumentsNameInfo.Right,
                                     instrumentsNameInfo.Left);

            // Otherwise the first label the Sideable enumerates is used as the single side's text.
            return string.Format(phoenixStringResolver.GetString(
                                     "String.TransferSettingsStartDialog.SessionInfo.InstrumentInfoLabels.Side.Format(UpdateTime.Side)"),
                                 baseSourceName,
                                 instrumentsNameInfo.AsEnumerable().First());
        }

        /// <summary>
        /// Builds one localized label for each side returned by StrictSides and leaves the other
        /// sides of the result unassigned.
        /// </summary>
        private Sideable<string> GetInstrumentsInfoLabels(Sideable<InstrumentKey> instrumentKeys)
        {
            var labels = new Sideable<string>();
            
            foreach (var side in instrumentKeys.StrictSides())
            {
                var instrumentName = instrumentNameProvider.GetLocalizedInstrumentName(instrumentKeys.Value(side), withDemoFlex: true); // the interface's flag (179 TransferSettingsStep1ViewModel passes true for it too)
                // The side's string form is spliced into the resource key, so each side has its
                // own format string wrapping the instrument name.
                var format = phoenixStringResolver.GetString($"String.TransferSettingsStartDialog.SessionInfo.InstrumentInfoLabel.{side}.Format(IntrumentInfoLabel)");
                labels.Assign(side, string.Format(format, instrumentName));
            }

            return labels;
        }
    }
}
