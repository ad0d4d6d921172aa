/*
 * Answers the connect flow's conflict questions for the connect-to-selected flow, where only a
 * narrow set of conflicts is expected and anything else throws InvalidOperationException. Binaural
 * conflicts are passed to the binaural decision collector only when the single conflict is the
 * trimmer. Per-side conflicts are turned into a SettingSelection independently for left and right,
 * and the fitting support's fine-tuning state decides between keeping and overwriting settings.
 * Beyond the injected dependencies and a fixed allow-list, it holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic;
using Syrora.AudiologyService; // BinauralSettingsType
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect;

[Export("ConnectToSelectedFlowCollector", typeof(IConnectFlowDecisionMaker), IsSingleton = true)]
public sealed partial class ConnectToSelectedConflictDecisionMaker : IConnectFlowDecisionMaker
{
    private readonly Lazy<IBinauralSettingsDecisionCollector> binauralDecisionCollector;
    /// <summary>
    /// Allow-list checked by IsAnyConflictForbidden. FactorySettingsProtection is also required, so
    /// a side may carry it alone or together with DifferentReleasePackageVersion.
    /// </summary>
    private readonly IReadOnlyCollection<ConnectConflictType> allowedConflicts = new[]
    {
        ConnectConflictType.FactorySettingsProtection,
        ConnectConflictType.DifferentReleasePackageVersion,
    };

    /// <summary>
    /// Read only when a side decision is made, so the fine-tuning state at that moment decides the
    /// outcome.
    /// </summary>
    private readonly Lazy<IFittingSupport> fsLazy;

    [ImportingConstructor]
    public ConnectToSelectedConflictDecisionMaker(Lazy<IBinauralSettingsDecisionCollector> binauralDecisionCollector, Lazy<IFittingSupport> fsLazy)
    {
        this.binauralDecisionCollector = binauralDecisionCollector;
        this.fsLazy = fsLazy;
    }

    public async Task<BinauralConflictDecision[]> GetBinauralConflictsDecisions(string fittingSessionId, BinauralSettingsType[] conflicts)
    {
        // A null, empty or multi-entry array, or a single non-trimmer conflict, falls through to
        // the exception.
        if (conflicts?.Length == 1 && conflicts[0] == BinauralSettingsType.Trimmer)
        {
            return await binauralDecisionCollector.Value.Collect(fittingSessionId, conflicts);
        }

        throw new InvalidOperationException("In this (connect to selected) flow binaural only trimmer conflict are allowed.");
    }

    public Task<ConflictDecision> GetConflictDecision(string fittingSessionId, ConnectionConflicts conflicts)
    {
        // Computed synchronously and returned as a completed task; missing side info gives a null
        // conflict set, which maps to None.
        var conflictDecision = new ConflictDecision
        {
            SideDecisions = new Sideable<SideDecision>
            {
                Left = new SideDecision
                {
                    Source = GetSideDecision(conflicts.ConnectInfo.Left?.Conflicts),
                },
                Right = new SideDecision
                {
                    Source = GetSideDecision(conflicts.ConnectInfo.Right?.Conflicts),
                },
            },
        };

        return Task.FromResult(conflictDecision);
    }

    private SettingSelection GetSideDecision(IReadOnlyCollection<ConnectConflictType> conflicts)
    {
        // These checks come first, so a side that is missing or not a Phoenix device yields None
        // even if it also carries conflicts that would otherwise throw.
        if (conflicts == null || conflicts.Count == 0 || conflicts.Contains(ConnectConflictType.SideMissing) || conflicts.Contains(ConnectConflictType.DeviceNotPhoenix))
        {
            return SettingSelection.None;
        }

        // Examples: {DifferentReleasePackageVersion} throws here; {FactorySettingsProtection,
        // DifferentReleasePackageVersion} passes both checks; {FactorySettingsProtection, X} with
        // any other X throws below.
        if (!conflicts.Contains(ConnectConflictType.FactorySettingsProtection))
        {
            throw new InvalidOperationException("In this (connect to selected) flow FactorySettings conflict is mandatory, but is missing. Conflicts found: /" + string.Join(",", conflicts) + "/");
        }

        if (IsAnyConflictForbidden(conflicts))
        {
            throw new InvalidOperationException("In this (connect to selected) flow only FactorySettings and DifferentReleasePackageVersion conflicts are allowed, but more have been found found: /" + string.Join(",", conflicts) + "/");
        }

        // With FactorySettingsProtection present, the session's settings are kept (the factory-new instrument gets them
        // back) unless fine tuning is active, in which case they are overwritten.
        if (!fsLazy.Value.IsInFineTuning)
        {
            return SettingSelection.None;
        }

        return SettingSelection.OverWrite;
    }

    /// <summary>
    /// A conflict outside the allowed ones is forbidden in this flow.
    /// </summary>
    private bool IsAnyConflictForbidden(IReadOnlyCollection<ConnectConflictType> conflicts)
    {
        return conflicts.Any(conflict => !allowedConflicts.Contains(conflict));
    }
}
