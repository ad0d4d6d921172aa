/*
 * Immutable options passed to IConnectivitySessionDataTransaction.CommitAsync and to the
 * save-pipeline ProcessAsync methods; the constructor sets every property, and none can be changed
 * afterwards.
 */
#nullable enable
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public sealed class CommitSessionDataTransactionSettings
{
    /// <summary>
    /// TreatFactorySettingsAsModification is optional and is false when callers leave it out.
    /// </summary>
    public CommitSessionDataTransactionSettings(MediumConnectionSession mediumConnectionSession, Sideable<bool> tryReuseFittingId, bool treatFactorySettingsAsModification = false)
    {
        MediumConnectionSession = mediumConnectionSession;
        TryReuseFittingId = tryReuseFittingId;
        TreatFactorySettingsAsModification = treatFactorySettingsAsModification;
    }

    public MediumConnectionSession MediumConnectionSession { get; }

    public Sideable<bool> TryReuseFittingId { get; }

    public bool TreatFactorySettingsAsModification { get; }
}
