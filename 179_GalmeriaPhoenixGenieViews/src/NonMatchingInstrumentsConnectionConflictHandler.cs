using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Detection;
using Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// Class implementing INonMatchingInstrumentsConnectionConflictHandler interface.
/// </summary>
[Export(typeof(INonMatchingInstrumentsConnectionConflictHandler))]
public class NonMatchingInstrumentsConnectionConflictHandler : NonMatchingInstrumentsConnectionConflictHandlerBase
{
    private readonly System.Lazy<ICommandCatalog> commandCatalog;
    private readonly System.Lazy<IKnowDetectedInstruments> detectedInstruments;
    private readonly System.Lazy<IKnowReplacementInstruments> replacementInstruments;

    /// <summary>
    /// Initializes a new instance of the <see cref="NonMatchingInstrumentsConnectionConflictHandler"/> class.
    /// </summary>
    /// <param name="commandCatalog">Used to run a command to show the conflict notification..</param>
    /// <param name="detectedInstruments">Used to check which sides are selected.</param>
    /// <param name="replacementInstruments">Instruments to seek replacements</param>
    /// <param name="connectionConflictHandlersManager">Used also to get replacements.</param>
    /// <param name="instrumentSelectionManager">Used to choose instruments instead</param>
    /// <param name="connectedSides">Used to get which sides are connected in this session.</param>
    /// <param name="resolver">Resolver used for solving conflicts</param>
    /// <param name="eventAggregator">Used to report telemetry.</param>
    /// <param name="provideFittingSupport">Used to get the session id.</param>
    [ImportingConstructor]
    public NonMatchingInstrumentsConnectionConflictHandler(
        System.Lazy<ICommandCatalog> commandCatalog,
        System.Lazy<IKnowDetectedInstruments> detectedInstruments,
        System.Lazy<IKnowReplacementInstruments> replacementInstruments,
        System.Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager,
        System.Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
        System.Lazy<IKnowConnectedSides> connectedSides,
        System.Lazy<ICommonConnectionConflictResolver> resolver,
        System.Lazy<IEventAggregator> eventAggregator,
        System.Lazy<IProvideFittingSession> provideFittingSupport)
        : base(
            connectionConflictHandlersManager,
            instrumentSelectionManager,
            connectedSides,
            resolver,
            eventAggregator,
            provideFittingSupport)
    {
        this.commandCatalog = commandCatalog;
        this.detectedInstruments = detectedInstruments;
        this.replacementInstruments = replacementInstruments;
    }

    /// <inheritdoc />
    protected override void BlockConnection(List<StrictSide> sidesForBlockingConnection)
    {
        // Each side gets the serial-number conflict only if it is being blocked. Otherwise it gets
        // an empty array, so the dialog shows nothing for that side.
        var leftConflicts = sidesForBlockingConnection.Contains(StrictSide.Left)
                                    ? new[] { ConnectConflictType.NonMatchingInstrumentSerialNumbersWhileConnecting }
                                    : System.Array.Empty<ConnectConflictType>();

        var rightConflicts = sidesForBlockingConnection.Contains(StrictSide.Right)
                                     ? new[] { ConnectConflictType.NonMatchingInstrumentSerialNumbersWhileConnecting }
                                     : System.Array.Empty<ConnectConflictType>();

        // If the command is not registered, nothing is shown and the connection simply stays
        // blocked without a prompt.
        var command = this.commandCatalog.Value.GetCommand("DetectConnect.OneWindow.ShowSelectedInstrumentsConflict");
        command?.Execute(new ShowSelectedInstrumentsConflictCommandInput
        {
            Conflicts = new ReadOnlySideable<ConnectConflictType[]>(leftConflicts, rightConflicts),
            ContinueCallback = () => { },
        });
    }

    /// <inheritdoc />
    protected override DetectInformation GetTargetInstrument(StrictSide side)
    {
        // Detected instruments take precedence. A replacement is used only when no detected
        // instrument is selected for the side, and null comes back when neither has one.
        return this.detectedInstruments.Value.DetectedInstruments
                   .FirstOrDefault(x => x.SelectedSide == side)
                  ?.DetectInfo
               ?? this.replacementInstruments.Value.ReplacementInstruments
                      .FirstOrDefault(x => x.SelectedSide == side)
                     ?.DetectInfo;
    }
}
