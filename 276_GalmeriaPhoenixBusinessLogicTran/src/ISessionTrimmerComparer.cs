using System.Collections.Generic;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// Ids Trimmer can be identified by in the trimmer engine are; AopId, ChannelName, ModuleName and RelativePath. (see the trimmer engines RemoveTrimmer method).
    /// The TrimmerIds method definition offers a good overview of those rules firing. Additionally it determines trimmers to to be identical on the values under the "trimmer" XML tag.
    /// TransferRelevantMatrix trimmers are determined by the xpath they are in, being "//ModuleApps//TransferRelevantMatrix.*//AopMatrix//Trimmer".
    /// </summary>
    public interface ISessionTrimmerComparer
    {
        /// <summary>
        /// Only programs present in the transfer map are compared, so unmapped source programs
        /// contribute no locators.
        /// </summary>
        IReadOnlyCollection<TrimmerLocator> ExtractMatchingReadonlyTrimmerLocators(SessionData sourceSession, SessionData targetSession, ProgramTransferMap programTransferMap);

        /// <summary>
        /// Restricted to trimmers under the transfer-relevant matrix path described above, a subset
        /// of the general comparison.
        /// </summary>
        IReadOnlyCollection<TrimmerLocator> ExtractMatchingReadonlyTransferRelevantMatrixTrimmerLocators(SessionData sourceSession, SessionData targetSession, ProgramTransferMap programTransferMap);
    }
}
