/*
 * Shows battery status for one side, extending the common battery indicator view model with a Size
 * property and tracking of connected sides. Initialization refreshes connection and battery
 * status. While subscribed, each ConnectedSidesChangedEvent updates the connected flag for this
 * view model's side and then its battery data.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Batteries;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.BatteryIndicator;

[Export(typeof(BatteryIndicatorViewModel))]
public class BatteryIndicatorViewModel : CommonBatteryIndicatorViewModel
{
    public IndicatorSize Size
    {
        // Stored in the base class's backing store under the property name.
        get => GetBackingValue<IndicatorSize>(nameof(Size));
        set => SetBackingValue(value, nameof(Size));
    }

    protected override bool IsBatteryIndicatorView => true;

    [ImportingConstructor]
    public BatteryIndicatorViewModel(
        IViewModelSupport viewModelSupport,
        Lazy<IBatteryManager> batteryManager,
        Lazy<IKnowConnectedSides> connectedSidesInfo,
        Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
        Lazy<ITemporarySessionManager> temporarySessionManager)
        : base(viewModelSupport, batteryManager, connectedSidesInfo, instrumentSelectionManager, temporarySessionManager)
    {
    }

    public override void Initialize()
    {
        base.Initialize();

        // Runs after base.Initialize, with connection state set before the battery status update.
        UpdateIsInstrumentConnected(Data);

        UpdateBatteryStatus();
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        // Paired with the unsubscribe in UnsubscribeFromEvents; the handler must be the same in
        // both calls.
        SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectionStatusChanged);
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectionStatusChanged);
    }

    protected override void OnConnectionStatusChanged<T>(PhoenixEvent<T> e)
    {
        var eventArgs = e as ConnectedSidesChangedEvent;

        // Example: a view model set up for Left takes only the left side's connection state from
        // the event.
        Data.InstrumentConnected = eventArgs.IsSideConnected(Data.Side);

        UpdateBatteryData(Data);
    }
}
