/*
 * Builds and maintains a list of accessory rows (DeviceData) for the accessories overview, based
 * on what the selected instruments support. Initialize adds rows for each supported feature and
 * orders them through the sorting service. It then requests the session's bonded BLE devices,
 * subscribes to trimmer, bonding-list and connected-sides events, and reads the current autophone
 * trimmers. Bonding-list events set the counters and left/right pairing flags of the Bluetooth
 * rows, and autophone trimmer values set them for the magnet detector row. Each row's command
 * opens a task pane view under NavigationRoot, and unpair commands delete bondings on connected
 * sides; CleanupAfterClosing removes the three subscriptions.
 */
namespace Galmeria.Phoenix.GenieViews.Accessories
{
    using Application.ApplicationCore;
    // the bonded devices (BleConnectivityDevice) and the rows (DeviceData) carry the detect/connect device type
    using DeviceType = Galmeria.Phoenix.BusinessLogic.DetectConnectManager.DeviceType;
    // using Application.ApplicationModules;
    using Application.BusinessTierFacade;
    using Application.RemoteAssistance.StateController;
    using ApplicationModules;
    using BusinessLogic;
    using BusinessLogic.DetectConnectManager;
    using BusinessLogic.InstrumentSelectionManager;
    using BusinessLogic.TrimmerManager;
    using CommonUI;
    using CommonUI.Support;
    // using CommonUI.ViewServices;
    using Composition;
    using DaiFmAccessories;
    using GenieCustomControls;
    // using Prefer.Languages;
    // using Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ApplicationService.LoggingService;

    /// <summary>
    /// View model for the accessories overview
    /// </summary>
    [Export(typeof(AccessoriesOverview), IsSingleton = false)]
    public class AccessoriesOverview : PhoenixLanguageAwareBase, ITaskPaneNavigable, IExpandable, ILoggable
    {
        /// <summary>
        /// View names handed to the task pane navigator together with NavigationRoot; each row's
        /// Command and upgrade command opens one of them.
        /// </summary>
        private const string PhoneAccessoriesViewName = "PhoneAccessoriesView";
        private const string TvAccessoriesViewName = "TVAccessoriesView";
        private const string AutophoneViewName = "AutoPhoneAccessoriesView";
        private const string RemoteControlViewName = "RemoteControlAccessoriesView";
        private const string AudioClipViewName = "AudioClipAccessoriesView";
        private const string DaiFmViewName = "DaiFmAccessoriesView";

        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        private readonly Lazy<ITaskPaneNavigator> taskPaneNavigator;
        private readonly Lazy<IConnectivityDeviceManager> deviceManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly DAIStartupProgramData.Factory daiStartupProgramDataFactory;
        /// <summary>
        /// Optional import; when it is not supplied the field stays null and Logging returns null.
        /// </summary>
        private readonly Lazy<ILogging<AccessoriesOverview>>? logging;

        /// <summary>
        /// Cached audio clip compatibility of the instruments, set in Initialize and again on every
        /// connected-sides change. The audio clip row's upgrade command reads it each time its
        /// predicates are evaluated.
        /// </summary>
        private bool hiSupportAudioClip;

        public ILogging? Logging => logging?.Value;

        /// <summary>
        /// navigationRoot is passed in through the Factory delegate, while the other dependencies
        /// come from composition. Being Lazy, each service is created on its first .Value access
        /// rather than here.
        /// </summary>
        [ImportingConstructor]
        public AccessoriesOverview(string navigationRoot, Lazy<IEventAggregator> eventAggregator, Lazy<IProvideFittingSession> provideFittingSession, Lazy<ITaskPaneNavigator> taskPaneNavigator, Lazy<IConnectivityDeviceManager> deviceManager, Lazy<ITrimmerManager> trimmerManager, Lazy<IKnowConnectedSides> connectedSidesInfo, Lazy<ISelectionSupport> selectionSupport, Lazy<ISortingService> sortingService, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, DAIStartupProgramData.Factory daiStartupProgramDataFactory, [Instance(IsOptional = true)] Lazy<ILogging<AccessoriesOverview>>? logging = null)
            : base(eventAggregator)
        {
            this.logging = logging;
            this.provideFittingSession = provideFittingSession;
            this.taskPaneNavigator = taskPaneNavigator;
            this.deviceManager = deviceManager;
            this.trimmerManager = trimmerManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.selectionSupport = selectionSupport;
            this.sortingService = sortingService;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.daiStartupProgramDataFactory = daiStartupProgramDataFactory;
            NavigationRoot = navigationRoot;
        }

        /// <summary>
        /// Gets the device items to show in the UI
        /// </summary>
        public UICollection<DeviceData> Devices { get; } = new UICollection<DeviceData>();

        #region Initialization and closing

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        public void Initialize()
        {
            // Rows are added per feature. Wireless RF adds four BLE rows (phone, TV box, remote
            // control, audio clip), a magnet detector adds the autophone row, and a DAI connector
            // adds the DAI row. Instruments with RF and a magnet detector but no DAI connector
            // therefore get five rows.
            List<DeviceData> availableDevicesInfo = new List<DeviceData>();
            ObservableSideable<InstrumentKey> instruments = selectionSupport.Value.Instruments;

            hiSupportAudioClip = DoHIsSupportsAudioClip();

            if (InstrumentFeatures.HasAnyWirelessRF(instruments.ToSideable))
            {
                availableDevicesInfo.AddRange(CreateDefaultBleDevices());
            }
            if (InstrumentFeatures.HasAnyMagnetDetector(instruments.ToSideable))
            {
                availableDevicesInfo.Add(CreateMagnetDetectorDevice());
            }
            if (InstrumentFeatures.HasAnyDAIConnector(instruments.ToSideable))
            {
                availableDevicesInfo.Add(CreateDAIConnectorDevice());
            }

            // The rows are ordered by Id under the key "AccessoriesOverview.Devices", and the
            // result is materialized before it is copied into Devices.
            availableDevicesInfo = sortingService.Value.Sort("AccessoriesOverview.Devices", availableDevicesInfo, x => x.Id).ToList();

            Devices.AddRange(availableDevicesInfo);

            IsExpanded = true;

            // Only sends the request; the bonded list is applied to the rows in
            // OnBondingListChanged when a BondingListChangedEvent for this session is handled.
            deviceManager.Value.RequestListOfBleBondedDevices(provideFittingSession.Value.SessionId);

            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            SubscribeToEvent<BondingListChangedEvent>(OnBondingListChanged);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            // Reads the autophone trimmers once so the autophone row shows its pairing before any
            // TrimmerChangedEvent arrives.
            UpdateAutophonePairing();
        }

        /// <summary>
        /// Refreshes autophone pairing and asks again for the bonded list. It neither adds rows nor
        /// subscribes, so it relies on Initialize having run first.
        /// </summary>
        public void Update()
        {
            UpdateAutophonePairing();
            deviceManager.Value.RequestListOfBleBondedDevices(provideFittingSession.Value.SessionId);
        }

        /// <summary>
        /// Cleans up resources since the view is closing down
        /// </summary>
        public void CleanupAfterClosing()
        {
            // Mirrors the three subscriptions made in Initialize, so the handlers stop touching
            // Devices after the view closes.
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<BondingListChangedEvent>(OnBondingListChanged);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        /// <summary>
        /// Gets or sets the Id of the view or view model owning the navigation tasks this view model supports.
        /// </summary>
        public string NavigationRoot { get; set; }

        public bool IsExpandable
        {
            get { return GetBackingValue<bool>(nameof(IsExpandable)); }
            set { SetBackingValue(value, nameof(IsExpandable)); }
        }

        public bool IsExpanded
        {
            get { return GetBackingValue<bool>(nameof(IsExpanded)); }
            set { SetBackingValue(value, nameof(IsExpanded)); }
        }

        #endregion Initialization and closing

        #region True / False

        /// <summary>
        /// Audio clip support depends on the connected instruments, so it is recomputed on every
        /// change. The bonded list is requested again only when a side gained a connection.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            hiSupportAudioClip = DoHIsSupportsAudioClip();

            if (e.GainedConnection())
            {
                deviceManager.Value.RequestListOfBleBondedDevices(provideFittingSession.Value.SessionId);
            }
        }

        private void SelectPanelByName(string viewName)
        {
            taskPaneNavigator.Value.Navigate(NavigationRoot, viewName);
        }

        /// <summary>
        /// Only events for the current fitting session are handled. Of the changed paths, only
        /// those in menu list "AutoPhoneProgram" and trimmer group "AuxDetection" are kept, and
        /// their current values are then fetched from the trimmer manager.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId)
            {
                var trimmersThatChanged = e.TrimmerPath.Where(c => TrimmerPath.GetPart(c, TrimmerPathKey.MenuList) == "AutoPhoneProgram" &&
                                                                        TrimmerPath.GetPart(c, TrimmerPathKey.TrimmerGroup) == "AuxDetection")
                                                         .ToArray();

                if (trimmersThatChanged.Length > 0)
                {
                    Trimmer[] trimmers = trimmerManager.Value.GetTrimmers(e.FittingSessionId, trimmersThatChanged);

                    UpdateAutophonePairing(trimmers);
                }
            }
        }

        private void UpdateAutophonePairing()
        {
            var sessionId = provideFittingSession.Value.SessionId;

            // Builds a hearing instrument path with a null side part, and lets the trimmer manager
            // return the matching paths for this session before their trimmers are read.
            string standardTrimmerPath = TrimmerPath.Create(SystemPart.HearingInstrument, null, "AuxDetection", "AutoPhoneProgram");
            string[] trimmerPath = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, standardTrimmerPath);

            Trimmer[] trimmers = trimmerManager.Value.GetTrimmers(sessionId, trimmerPath);
            UpdateAutophonePairing(trimmers);
        }

        private void UpdateAutophonePairing(Trimmer[] trimmers)
        {
            // With no trimmers, the autophone row keeps its current flags and counter.
            if (trimmers == null || trimmers.Length == 0)
            {
                return;
            }

            // Single requires exactly one row with Id "AutoPhoneProgram", which is the row made by
            // CreateMagnetDetectorDevice.
            var autoPhone = Devices.Single(c => c.Id == "AutoPhoneProgram");

            foreach (var trimmer in trimmers)
            {
                // The side part of each path is compared with the StrictSide names. Any value
                // other than "Off" counts as paired, and a side that has no trimmer in the array
                // keeps its previous flag. For example, left "Off" and right "On" give
                // IsLeftPaired false and IsRightPaired true.
                var item = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Side);
                if (item == StrictSide.Left.ToString())
                {
                    autoPhone.IsLeftPaired = trimmer.Value != "Off";
                }
                else if (item == StrictSide.Right.ToString())
                {
                    autoPhone.IsRightPaired = trimmer.Value != "Off";
                }
            }
            // The counter is 1 when either side is paired and 0 otherwise, so both sides paired
            // still gives 1.
            autoPhone.DeviceCounter = (autoPhone.IsRightPaired || autoPhone.IsLeftPaired) ? 1 : 0;
        }


        /// <summary>
        /// Events from another session, or with a null list, leave every row unchanged.
        /// </summary>
        private void OnBondingListChanged(BondingListChangedEvent e)
        {
            if (e.FittingSessionId == provideFittingSession.Value.SessionId
                && e.BondingList != null)
            {
                var devices = Devices.Where(c => c.IsBluetoothDevice);
                foreach (var deviceData in devices)
                {
                    bool foundLeft = false;
                    bool foundRight = false;
                    // A bonding belongs to a row when its DeviceType name equals the row Id or is
                    // listed in AdditionalDeviceTypes. For example, the phone row collects Phone,
                    // DockedPhone and PhoneMicroLoop bondings. Only rows with IsBluetoothDevice
                    // set are handled here, so the autophone and DAI rows are skipped.
                    deviceData.BondingDevices = e.BondingList.Where(deviceType =>
                                                                                deviceType.DeviceType.ToString() == deviceData.Id ||
                                                                                deviceData.AdditionalDeviceTypes.Contains(deviceType.DeviceType))
                                                               .ToArray();

                    // The counter is the number of matching bondings, so two bonded TV boxes give
                    // 2.
                    deviceData.DeviceCounter = deviceData.BondingDevices.Count;

                    foreach (var bondedDevice in deviceData.BondingDevices)
                    {
                        // The flags start from false for each row on every event, so a side counts
                        // as paired only if some bonding in the current list names it. Bondings
                        // with null Sides add nothing.
                        foundLeft |= bondedDevice.Sides != null && bondedDevice.Sides.Contains(StrictSide.Left);
                        foundRight |= bondedDevice.Sides != null && bondedDevice.Sides.Contains(StrictSide.Right);
                    }

                    deviceData.IsLeftPaired = foundLeft;
                    deviceData.IsRightPaired = foundRight;

                    deviceData.UnpairCommand.Refresh(); //Adjust the IsEnabled state of the corresponding Unpair command.
                }
            }
        }

        /// <summary>
        /// Finds the row whose Id is the device type name. If no such row exists, or it has no
        /// bondings, the null-propagated comparison is false. Otherwise the result depends on
        /// whether any side is connected.
        /// </summary>
        private bool CanUnpair(DeviceType deviceType)
        {
            var deviceData = Devices.SingleOrDefault(c => c.Id == deviceType.ToString());
            return deviceData?.BondingDevices?.Count > 0 && connectedSidesInfo.IsAnySideConnected();
        }

        /// <summary>
        /// Repeats the CanUnpair check before deleting. The row's bondings and counter are not
        /// changed here; they change only when a later bonding list is handled.
        /// </summary>
        private void UnpairDevices(DeviceType deviceType)
        {
            var deviceData = Devices.SingleOrDefault(c => c.Id == deviceType.ToString());

            if (deviceData?.BondingDevices?.Count > 0 && connectedSidesInfo.IsAnySideConnected())
            {
                // Only bondings on a currently connected side are deleted, so bondings on a
                // disconnected ear stay in the list until that side connects. Entries with null
                // Sides are skipped, and the warning below only fires after the delete call.
                foreach (var bleDevice in deviceData.BondingDevices.Where(d => d.Sides?.Intersect(connectedSidesInfo.Value.ConnectedSides).Any() == true))
                {
                    deviceManager.Value.DeleteBleDeviceBonding(provideFittingSession.Value.SessionId, bleDevice);

                    if (bleDevice.Sides == null || bleDevice.Sides.Length == 0)
                    {
                        this.Log().Warn("Received a device with no sides paired!.");
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to IndicatorsTrimmerHelper with the current session id; the result is cached
        /// in hiSupportAudioClip.
        /// </summary>
        private bool DoHIsSupportsAudioClip()
        {
            return IndicatorsTrimmerHelper.IsAudioclipCompatible(trimmerManager, selectionSupport, provideFittingSession.Value.SessionId);
        }

        #endregion True / False

        #region DeviceTypes

        /// <summary>
        /// Creates the four Bluetooth rows, each with a navigation command and an unpair command
        /// for its own device type.
        /// </summary>
        private List<DeviceData> CreateDefaultBleDevices()
        {
            List<DeviceData> dataItems = new List<DeviceData>();

            // Phone spans 3 device types
            var phoneData = new DeviceData
            {
                Id = DeviceType.Phone.ToString(),
                AdditionalDeviceTypes = [DeviceType.DockedPhone, DeviceType.PhoneMicroLoop],
                Command = new UICommand(() => SelectPanelByName(PhoneAccessoriesViewName))
                {
                    LabelKey = "String.Accessories.Phone.Header",
                    GraphicKey = "Phone"
                },
                IsBluetoothDevice = true,
                UnpairCommand = new UICommand(() => UnpairDevices(DeviceType.Phone), () => remoteAssistanceStatus.Value.IsOff && CanUnpair(DeviceType.Phone))
                {
                    LabelKey = "String.QuickTool.Command.Unpair.Label",
                },
                DeviceUpgradeCommand = null,
            };

            dataItems.Add(phoneData);

            // The TV box row is marked as multi-device and carries a secondary command that sets
            // only a graphic and has no action.
            dataItems.Add(new()
            {
                Id = DeviceType.TVBox.ToString(),
                Command = new UICommand(() => SelectPanelByName(TvAccessoriesViewName))
                {
                    LabelKey = "String.Accessories.TVBox.Header",
                    GraphicKey = "TVBox"
                },
                SecondaryCommand = new UICommand
                {
                    GraphicKey = "EduMic"
                },
                IsBluetoothDevice = true,
                IsMultiDevice = true,
                UnpairCommand = new UICommand(() => UnpairDevices(DeviceType.TVBox), () => CanUnpair(DeviceType.TVBox))
                {
                    LabelKey = "String.QuickTool.Command.Unpair.Label",
                },
                DeviceUpgradeCommand = null,
            });

            dataItems.Add(new()
            {
                Id = DeviceType.ControlDevice.ToString(),
                Command = new UICommand(() => SelectPanelByName(RemoteControlViewName))
                {
                    LabelKey = "String.Accessories.RemoteControl.Header",
                    GraphicKey = "Remote"
                },
                IsBluetoothDevice = true,
                UnpairCommand = new UICommand(() => UnpairDevices(DeviceType.ControlDevice), () => CanUnpair(DeviceType.ControlDevice))
                {
                    LabelKey = "String.QuickTool.Command.Unpair.Label",
                },
                DeviceUpgradeCommand = null,
            });

            dataItems.Add(new()
            {
                Id = DeviceType.AudioClipMic.ToString(),
                Command = new UICommand(() => SelectPanelByName(AudioClipViewName))
                {
                    LabelKey = "String.Accessories.AudioClip.Header",
                    GraphicKey = "AudioClip"
                },
                DeviceUpgradeCommand = new UICommand(() => SelectPanelByName(AudioClipViewName), () => !hiSupportAudioClip, () => !hiSupportAudioClip)
                {
                    DescriptionKey = "String.AudioClipAccessories.ToolNotAvailable.Label",
                },
                IsBluetoothDevice = true,
                UnpairCommand = new UICommand(() => UnpairDevices(DeviceType.AudioClipMic), () => CanUnpair(DeviceType.AudioClipMic))
                {
                    LabelKey = "String.QuickTool.Command.Unpair.Label",
                },
            });

            return dataItems;
        }

        /// <summary>
        /// The Id "AutoPhoneProgram" is the one UpdateAutophonePairing looks up with Single. The
        /// row is not Bluetooth, so bonding lists skip it, and it has no unpair command.
        /// </summary>
        private DeviceData CreateMagnetDetectorDevice()
        {
            return new DeviceData
            {
                Id = "AutoPhoneProgram",
                Command = new UICommand(() => SelectPanelByName(AutophoneViewName))
                {
                    LabelKey = "String.Accessories.AutoPhone.Header",
                    GraphicKey = "AutoPhone"
                },
                IsBluetoothDevice = false,
                UnpairCommand = null,
                DeviceUpgradeCommand = null,
            };
        }

        private DeviceData CreateDAIConnectorDevice()
        {
            // A DAI startup program object is created and initialized once, when this row is
            // built. The row's upgrade command then reads its IsEnabled each time the command's
            // predicates are evaluated.
            var daiTrimmer = daiStartupProgramDataFactory();
            daiTrimmer.Initialize();

            return new DeviceData
            {
                Id = "DAIProgramChange",
                Command = new UICommand(() => SelectPanelByName(DaiFmViewName))
                {
                    LabelKey = "String.Accessories.DaiFm.Header",
                    GraphicKey = "DaiFm"
                },
                DeviceUpgradeCommand = new UICommand(() => SelectPanelByName(DaiFmViewName), () => !daiTrimmer.IsEnabled, () => !daiTrimmer.IsEnabled)
                {
                    DescriptionKey = "String.DaiFmAccessories.ToolNotAvailable.Label",
                },
                IsBluetoothDevice = false,
                UnpairCommand = null,
            };
        }

        #endregion DeviceTypes

        /// <summary>
        /// A delegate for exporting this class via MEF, where the view name is passed into the
        /// constructor.
        /// </summary>
        [ImportingFactory]
        public delegate AccessoriesOverview Factory(string navigationRoot);
    }
}
