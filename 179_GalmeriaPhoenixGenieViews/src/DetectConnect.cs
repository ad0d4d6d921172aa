/*
 * Drives the detect/connect command: it shows an icon for the current communication device and,
 * when device-aware, a submenu of selectable devices that each select their device and then run
 * this command. Which device counts as current depends on the isAwareOfCommunicationDevices flag,
 * given per instance through the factory since the export is not a singleton. Initialize
 * subscribes to device, navigation and remote-assistance events and builds the initial state;
 * Cleanup removes the same subscriptions, so the two belong together. Each handler rebuilds
 * subcommands, icon key and expandability as needed, and a feature toggle decides whether icons go
 * to GraphicKey or MarkerKey.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.CommunicationDevices;
using Galmeria.Phoenix.CommonUI.Support.Preferences.CommunicationMedium;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using FeatureName = Galmeria.Phoenix.Configuration.FeatureToggles.FeatureName;
using IEventAggregator = Galmeria.Phoenix.Application.ApplicationCore.IEventAggregator;

namespace Galmeria.Phoenix.GenieViews
{
   [Export(typeof(DetectConnect), IsSingleton = false)]
   public class DetectConnect : HierarchicalUICommand, IDetectConnectCommand
   {
      private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
      private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
      private readonly Lazy<ITelririaProgrammerManager> telririaProgrammerManager;
      private readonly Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration;
      /// <summary>
      /// True: follow the selected device and build a device submenu. False: show the last used
      /// device and never build subcommands.
      /// </summary>
      private readonly bool isAwareOfCommunicationDevices;

      [ImportingConstructor]
      public DetectConnect(UICommand prototype,
                           bool isAwareOfCommunicationDevices,
                           Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
                           Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
                           Lazy<ITelririaProgrammerManager> telririaProgrammerManager,
                           Lazy<IQueryFeatureTogglesConfiguration> queryFeatureTogglesConfiguration,
                           Lazy<IEventAggregator> eventAggregator = null) : base(prototype, eventAggregator)
      {
         this.communicationDevicesProvider = communicationDevicesProvider;
         this.isAwareOfCommunicationDevices = isAwareOfCommunicationDevices;
         this.remoteAssistanceStatus = remoteAssistanceStatus;
         this.telririaProgrammerManager = telririaProgrammerManager;
         this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;

         Id = prototype.Id;
      }

      /// <summary>
      /// Factory signature taking only the two caller-supplied arguments; the other constructor
      /// parameters are imports.
      /// </summary>
      [ImportingFactory]
      public delegate DetectConnect Factory(UICommand prototype, bool isAwareOfCommunicationDevices);

      public bool IsActive
      {
         get { return GetBackingValue<bool>(nameof(IsActive)); }
         set { SetBackingValue(value, nameof(IsActive)); }
      }

      /// <summary>
      /// Aware: selected device. Unaware: last device, falling back to the selected device when
      /// that is null. Example: an unaware command with no last device yet shows the selected
      /// device.
      /// </summary>
      private CommunicationMediumData CommunicationDevice
      {
         get
         {
            var communicationMediumData = isAwareOfCommunicationDevices
                                             ? communicationDevicesProvider.Value.SelectedCommunicationDevice
                                             : communicationDevicesProvider.Value.LastCommunicationDevice;

            return communicationMediumData ?? communicationDevicesProvider.Value.SelectedCommunicationDevice;
         }
      }

      /// <summary>
      /// Subscribes first, then builds subcommands (aware only), the icon and expandability from
      /// the current device; expandability comes last because it reads Subcommands and
      /// SelectedSubcommand.
      /// </summary>
      public void Initialize()
      {
         IsActive = true;

         SubscribeToEvent<SelectedCommunicationDeviceChangedEvent>(OnSelectedDeviceChanged);
         SubscribeToEvent<SelectableCommunicationDevicesChangedEvent>(OnSelectableCommunicationDevicesChanged);
         SubscribeToEvent<NavigationManagerStateChangedEvent>(OnNavigationManagerStateChanged);
         SubscribeToEvent<LastCommunicationDeviceChangedEvent>(OnLastCommunicationDeviceChanged);
         SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);

         var communicationDevice = CommunicationDevice;

         if (isAwareOfCommunicationDevices)
         {
            var selectableDevices = GetValidSelectableDevices();

            UpdateSubcommands(selectableDevices, communicationDevice);
         }

         UpdateGraphicProperties(communicationDevice);

         UpdateIsExpandable();
      }

      public override void Cleanup()
      {
         base.Cleanup();

         UnsubscribeFromEvent<SelectedCommunicationDeviceChangedEvent>(OnSelectedDeviceChanged);
         UnsubscribeFromEvent<SelectableCommunicationDevicesChangedEvent>(OnSelectableCommunicationDevicesChanged);
         UnsubscribeFromEvent<NavigationManagerStateChangedEvent>(OnNavigationManagerStateChanged);
         UnsubscribeFromEvent<LastCommunicationDeviceChangedEvent>(OnLastCommunicationDeviceChanged);
         UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
      }

      private void OnNavigationManagerStateChanged(NavigationManagerStateChangedEvent e)
      {
         // Only events naming DetectConnectButton matter; blocked navigation deactivates the
         // command and unblocked navigation reactivates it.
         if (e.ElementNames.Contains("DetectConnectButton")) IsActive = !e.IsBlocked;
      }

      /// <summary>
      /// Same rebuild as Initialize, without the subscriptions and the IsActive reset.
      /// </summary>
      private void OnSelectableCommunicationDevicesChanged(SelectableCommunicationDevicesChangedEvent e)
      {
         var communicationDevice = CommunicationDevice;

         if (isAwareOfCommunicationDevices)
         {
            var selectableDevices = GetValidSelectableDevices();

            UpdateSubcommands(selectableDevices, communicationDevice);
         }

         UpdateGraphicProperties(communicationDevice);

         UpdateIsExpandable();
      }

      private void OnSelectedDeviceChanged(SelectedCommunicationDeviceChangedEvent e)
      {
         // Uses the device carried by the event instead of re-reading the provider; the unaware
         // variant keeps its last-device icon and only re-announces label and description.
         var communicationDevice = e.SelectedDevice;

         if (isAwareOfCommunicationDevices)
         {
            var selectableDevices = GetValidSelectableDevices();

            UpdateSubcommands(selectableDevices, communicationDevice);
            UpdateGraphicProperties(communicationDevice);
         }

         RaisePropertyChanged(nameof(Label), nameof(OnSelectedDeviceChanged));
         RaisePropertyChanged(nameof(Description), nameof(OnSelectedDeviceChanged));

         UpdateIsExpandable();
      }

      private void OnLastCommunicationDeviceChanged(LastCommunicationDeviceChangedEvent e)
      {
         // Only the unaware variant takes its icon from the last device; both variants re-announce
         // label and description.
         if (!isAwareOfCommunicationDevices)
         {
            var communicationDevice = e.LastDevice;

            UpdateGraphicProperties(communicationDevice);
         }

         RaisePropertyChanged(nameof(Label), nameof(OnLastCommunicationDeviceChanged));
         RaisePropertyChanged(nameof(Description), nameof(OnLastCommunicationDeviceChanged));
      }

      private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
      {
         // Expandability depends on remote assistance being off, so it is recomputed after the
         // refresh.
         Refresh();

         UpdateIsExpandable();
      }

      private void UpdateSubcommands(System.Collections.Generic.IEnumerable<CommunicationMediumData> selectableDevices,
                                    CommunicationMediumData selectedMedium)
      {
         // The selection is cleared before the list so it never points at a removed command; the
         // new commands are collected aside and added in one AddRange.
         SelectedSubcommand = null;
         Subcommands.Clear();

         System.Collections.Generic.IList<IUICommand> newCommands = new System.Collections.Generic.List<IUICommand>();

         foreach (var d in selectableDevices)
         {
            // The label includes the serial only when HasMultipleDevicesOfSameKind reports another
            // selectable device of the same kind.
            var showSerial = selectableDevices.HasMultipleDevicesOfSameKind(d);
            var uiCommand = CreateSelectMediumCommand(d, showSerial);

            if(IsFeatureEnabled(FeatureName.MakroBiweRevamp))
            {
               uiCommand.GraphicKey = GetProgrammingDeviceIcon(d);
            }
            else
            {
               uiCommand.MarkerKey = GetProgrammingDeviceIcon(d);
            }

            newCommands.Add(uiCommand);

            // Matching uses the Medium criterion only; if several devices match, the last one in
            // the list stays selected.
            if(selectedMedium.AreSameCommunicationDevices(d, CommunicationMediumDataUtils.ComparisonCriteria.Medium))
            {
               SelectedSubcommand = uiCommand;
            }
         }

         Subcommands.AddRange(newCommands);
      }

      private System.Collections.Generic.IEnumerable<CommunicationMediumData> GetValidSelectableDevices()
      {
         // Devices with outdated firmware are left out; ToList fixes the result so the repeated
         // enumerations in UpdateSubcommands see the same list.
         return communicationDevicesProvider.Value.SelectableCommunicationDevices
                                            .Where(cmd => !cmd.IsFirmwareOutdated)
                                            .ToList();
      }

      /// <summary>
      /// Each subcommand sets its device as the provider's selection and then runs this command's
      /// Execute. Its Id is SelectMedium.&lt;medium&gt; plus .Wireless when wireless, e.g. a
      /// wireless InSitu device gives SelectMedium.InSitu.Wireless. The label is a delegate
      /// resolved when read, with the serial passed only when showSerial is true.
      /// </summary>
      private UICommand CreateSelectMediumCommand(CommunicationMediumData device, bool showSerial)
      {
         // The two branches differ only in whether the icon key goes to GraphicKey or MarkerKey.
         if(IsFeatureEnabled(FeatureName.MakroBiweRevamp))
                {
                var selectedMediumCommand = new UICommand(() =>
                                                {
                                                   communicationDevicesProvider.Value.SelectedCommunicationDevice = device;
                                                   Execute();
                                                })
                                                {
                                                    Id = "SelectMedium." +
                                                   device.Medium +
                                                   (device.IsWireless ? ".Wireless" : string.Empty),
                                                    GraphicKey = GetProgrammingDeviceIcon(device)
                                                };


            selectedMediumCommand.SetResourceLabelDelegate(
               () =>
                  communicationDevicesProvider.Value.GetMediumLabelString(device.Medium.ToString(), device.IsWireless, device.UserDefinedName,
                                                                          showSerial ? device.SerialNumber : null));
            return selectedMediumCommand;
        }

         var uiCommand = new UICommand(() =>
                                       {
                                          communicationDevicesProvider.Value.SelectedCommunicationDevice = device;
                                          Execute();
                                       })
                                        {
                                           Id = "SelectMedium." + device.Medium +
                                                (device.IsWireless ? ".Wireless" : string.Empty),
                                           MarkerKey = GetProgrammingDeviceIcon(device)
                                        };


         uiCommand.SetResourceLabelDelegate(
            () =>
               communicationDevicesProvider.Value.GetMediumLabelString(device.Medium.ToString(), device.IsWireless, device.UserDefinedName,
                                                                       showSerial ? device.SerialNumber : null));
         return uiCommand;
      }

      private string GetProgrammingDeviceIcon(CommunicationMediumData communicationMediumData)
      {
         // A null device gives an empty key, as do the five media listed below; any other medium
         // gives ProgrammingDevice.<medium>.
         if (communicationMediumData == null)
            return "";

         switch (communicationMediumData.Medium)
         {
            default:
               return "ProgrammingDevice." + communicationMediumData.Medium;
            case CommunicationMedium.InSitu:
            case CommunicationMedium.Unknown:
            case CommunicationMedium.GrabberBox:
            case CommunicationMedium.GrabberChip:
            case CommunicationMedium.AcoustiCom:
               return "";
         }
      }

      private void UpdateGraphicProperties(CommunicationMediumData selectedMedium)
      {
         if(IsFeatureEnabled(FeatureName.MakroBiweRevamp))
         {
            GraphicKey = GetProgrammingDeviceIcon(selectedMedium);
         }
         else
         {
            MarkerKey = GetProgrammingDeviceIcon(selectedMedium);
         }
      }

      private void UpdateIsExpandable()
      {
         // Expandable only with remote assistance off, a local programmer, and a real alternative
         // in the menu: two or more subcommands, or one that is not already selected. Example: a
         // single subcommand that is also selected gives false.
         IsExpandable = remoteAssistanceStatus.Value.IsOff && !telririaProgrammerManager.Value.IsRemote()&&
                        ((Subcommands.Count > 1) || (Subcommands.Count == 1 && SelectedSubcommand != Subcommands.First()));
      }

      protected bool IsFeatureEnabled(FeatureName feature)
      {
         // Queried on every call instead of being cached by this command.
         return queryFeatureTogglesConfiguration.Value.IsEnabled(feature);
      }
   }
}
