/*
 * Adapts the volume control overview for the user instruction report by supplying the shared push
 * button variant prefix and the volume control description prefix. Both are set by initializers,
 * so they are fixed per instance and available even during the base constructor. Behavior and all
 * other logic are inherited.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.LocalControls;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons;
using static Galmeria.Phoenix.GenieViews.UserInstructionReport.OverviewDescriptionKeyConstants;

namespace Galmeria.Phoenix.GenieViews.UserInstructionReport;

/// <summary>
/// Exported under its own concrete type rather than VolumeControlOverview.
/// </summary>
[Export(typeof(VolumeControlReportOverview))]
public class VolumeControlReportOverview : VolumeControlOverview
{
    /// <inheritdoc/>
    protected override string PushButtonVariantKeyPrefix { get; } = PushButtonVariantKeyPrefifx;

    /// <inheritdoc/>
    protected override string DescriptionKeyPrefix { get; } = VolumeControlDescriptionKeyPrefix;

    /// <summary>
    /// Passes the lazy string resolver, selection support and local controls support straight
    /// through to the base.
    /// </summary>
    [ImportingConstructor]
    public VolumeControlReportOverview(
        Lazy<IPhoenixStringResolver> stringResolver,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<ILocalControlsSupport> localControlsSupport)
        : base(
              stringResolver,
              selectionSupport,
              localControlsSupport)
    {
    }

    /// <summary>
    /// Factory delegate supplied by composition to produce new instances.
    /// </summary>
    [ImportingFactory]
    public delegate VolumeControlReportOverview Factory();
}
