/*
 * Extends the public fitting-data backup repository with a backup call and a retrieve call. Both
 * take the same instrument, session id and Guid update token.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Wfu.Infrastructure.DataBackup;

internal interface IFittingDataBackupRepositoryInternal : IFittingDataBackupRepository
{
    Task BackupFittingDataAsync(IHearingInstrument hearingInstrument, string sessionId, Guid updateToken);

    Task RetrieveFittingDataBackupAsync(IHearingInstrument hearingInstrument, string sessionId, Guid updateToken);
}
