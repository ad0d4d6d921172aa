/*
 * Builds the command tree for the additional tools view, with four top-level entries: More tools,
 * Remote care, Help and the audio player toggle. Most items wrap commands looked up by id through
 * GetCommand and give them this view's label, description and graphic keys. AddCommands builds the
 * tree and stores three entries in fields, which the event handlers then update: the audio player
 * toggle follows the panel's expanded state, Remote care is refreshed when remote assistance turns
 * off, and More tools is refreshed on battery charging changes. Event subscriptions are added and
 * removed in matching pairs through the base class hooks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Galmeria.Phoenix.Application.ApplicationCore;
// using Galmeria.Phoenix.Application.CommonUI.Support;
// using Galmeria.Phoenix.Application.RemoteAssistance.BackgroundService;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.ButtonAccess;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Onboarding;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AdditionalTools
{
    [Export(typeof(AdditionalToolsViewModel), IsSingleton = false)]
    public class AdditionalToolsViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// Used only when the reopen onboarding entry is executed.
        /// </summary>
        private readonly Lazy<IUsageLoggingCommon> usageLoggingCommon;
        /// <summary>
        /// Read only by ResourceCenterLink to build the resource center address.
        /// </summary>
        private readonly Lazy<IPhoenixVersion> phoenixVersion;

        /// <summary>
        /// Set in AddCommands and used by the event handlers below without a null check, so
        /// AddCommands has to have run before those events arrive.
        /// </summary>
        private UICommand toggleAudioPlayerCommand;
        private UICommand remoteCareCommand;
        private HierarchicalUICommand moreToolsCommand;

        /// <summary>
        /// Combined by CreateCommand and CreateSubcommand; e.g. "Help" gives Id
        /// "AdditionalTools.Help" and LabelKey "String.Shell.AdditionalTools.Help.Label".
        /// </summary>
        private const string CommandPrefix = "AdditionalTools.";
        private const string StringResourceKeyPrefix = "String.Shell.AdditionalTools.";
        private const string LabelKeySuffix = ".Label";
        private const string DescriptionKeySuffix = ".Description";

        /// <summary>
        /// Both links are properties, so each Execute or CanExecute that uses them looks the
        /// localized string up again. The company website link, by contrast, is read once when the
        /// Help entries are built.
        /// </summary>
        private string RemoteAssistanceLink => GetLocalizedString("String.About.RemoteAssistance.Website.Link");
        /// <summary>
        /// The cast hands the array over as the format argument list, so its elements fill the
        /// placeholders in order.
        /// </summary>
        private string ResourceCenterLink => string.Format(GetLocalizedString("String.Shell.TaskPane.Task.ResourceCenter.Link.Format(major.minor)"),
            (object[])phoenixVersion.Value.ShortMarketVersionSplit);

        // -------------------------------------------------------------------
        #region Constructor

        [ImportingConstructor]
        public AdditionalToolsViewModel(IViewModelSupport viewModelSupport, Lazy<IUsageLoggingCommon> usageLoggingCommon, Lazy<IPhoenixVersion> phoenixVersion) : base(viewModelSupport)
        {
            this.usageLoggingCommon = usageLoggingCommon;
            this.phoenixVersion = phoenixVersion;
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        #endregion

        // -------------------------------------------------------------------
        #region Methods

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<AudioPlayerPanelStateChangedEvent>(OnAudioPlayerPanelStateChanged);
            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<AudioPlayerPanelStateChangedEvent>(OnAudioPlayerPanelStateChanged);
            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
        }

        /// <summary>
        /// Commands ends up holding exactly these four entries in this order: More tools, Remote
        /// care, Help, audio player toggle. Help is not kept in a field because no handler updates
        /// it.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            moreToolsCommand = GetMoreToolsCommand();
            remoteCareCommand = CreateRemoteCareCommand();
            HierarchicalUICommand helpCommand = GetHelpCommand();
            toggleAudioPlayerCommand = CreateToggleAudioPlayerCommand();

            Commands.Reset(new UICommand[] { moreToolsCommand, remoteCareCommand, helpCommand, toggleAudioPlayerCommand });
        }

        /// <summary>
        /// Entry order: transfer settings, battery protection mode, technical measurements, remove
        /// auto-fit results, then export all and export selected. CreateSubcommand yields a null
        /// entry when its source command cannot be found.
        /// </summary>
        private HierarchicalUICommand GetMoreToolsCommand()
        {
            HierarchicalUICommand command = CreateCommand("MoreTools");
            command.Subcommands.AddRange(new[]
            {
                CreateSubcommand("MenuAndToolBar.TransferSettings.S2T", "TransferSettings"),
                CreateBatteryProtectionModeCommand(),
                CreateSubcommand("MenuAndToolBar.TechnicalMeasurements", "TechnicalMeasurements"),
                CreateSubcommand("MenuAndToolBar.RemoveAutoFitResults", "RemoveAutoFitResults")
            });
            var exportAllActivityCommand = CreateExportAllActivityCommand();
            command.Subcommands.Add(exportAllActivityCommand);
            var exportSelectedCommand = CreateExportSelectedCommand();
            command.Subcommands.Add(exportSelectedCommand);
            return command;
        }

        /// <summary>
        /// ContextHelp is always first, and the reopen onboarding entry follows it only when
        /// ShellViewRefactoring is on, which moves every later entry down by one. The company
        /// website entry passes its localized link as the command parameter.
        /// </summary>
        private HierarchicalUICommand GetHelpCommand()
        {
            HierarchicalUICommand command = CreateCommand("Help");
            command.Subcommands.Add(CreateSubcommand("MenuAndToolBar.ContextHelp", "ContextHelp", opensExternalLink: true));
            if (IsFeatureEnabled(FeatureName.ShellViewRefactoring))
            {
                command.Subcommands.Add(CreateReopenZENTATRAOnboardingCommandWithButtonClickLogging());
            }
            command.Subcommands.AddRange(new UICommand[]
            {
                CreateSubcommand("MenuAndToolBar.ProductSupport", "ProductSupport", opensExternalLink: true),
                CreateOnlineRemoteAssistanceCommand(),
                CreateSubcommand("MenuAndToolBar.SaveSupportFile", "SaveSupportFile"),
                CreateSubcommand("MenuAndToolBar.CompanyWebsite", "CompanyWebsite", GetLocalizedString("String.Command.MenuAndToolBar.CompanyWebsite.Link"), true),
                CreateSubcommand("Launch_InstructionVideos", "InstructionVideos"),
                CreateResourceCenterCommand(),
                CreateSubcommand("MenuAndToolBar.TermsAndConditions", "TermsAndConditions"),
                CreateSubcommand("MenuAndToolBar.UpdateCheck", "CheckForUpdates"),
                CreateSubcommand("MenuAndToolBar.About", "About")
            });
            return command;
        }

        private void OnAudioPlayerPanelStateChanged(AudioPlayerPanelStateChangedEvent e)
        {
            // IsChecked is set from the event's value rather than flipped, so repeated events
            // carrying the same state leave it unchanged.
            toggleAudioPlayerCommand.IsChecked = e.IsAudioPlayerPanelExpanded;
        }


        /// <summary>
        /// Containers built here do nothing on Execute and can always execute; their content is the
        /// Subcommands list the callers fill. E.g. "MoreTools" gives Id and GraphicKey
        /// "AdditionalTools.MoreTools" and DescriptionKey
        /// "String.Shell.AdditionalTools.MoreTools.Description".
        /// </summary>
        private HierarchicalUICommand CreateCommand(string commandId)
        {
            HierarchicalUICommand command = new(() => { }, () => true)
            {
                Id = CommandPrefix + commandId,
                LabelKey = StringResourceKeyPrefix + commandId + LabelKeySuffix,
                DescriptionKey = StringResourceKeyPrefix + commandId + DescriptionKeySuffix,
                GraphicKey = CommandPrefix + commandId
            };
            return command;
        }

        /// <summary>
        /// Unlike the wrapped subcommands, this top-level entry and the audio player toggle get
        /// fixed ids under the AdditionalTools prefix instead of the source command's id.
        /// </summary>
        private UICommand CreateRemoteCareCommand()
        {
            return new UICommand(GetCommand("RemoteAssistanceMode.ExecuteToggle"))
            {
                Id = "AdditionalTools.RemoteCare",
                LabelKey = "String.Shell.AdditionalTools.RemoteCare.Label",
                DescriptionKey = "String.Shell.AdditionalTools.RemoteCare.Description",
                GraphicKey = "AdditionalTools.RemoteCare"
            };
        }

        private UICommand CreateToggleAudioPlayerCommand()
        {
            return new UICommand(GetCommand("ToggleAudioPlayerPanel"))
            {
                Id = "AdditionalTools.ToggleAudioPlayer",
                LabelKey = "String.Shell.AdditionalTools.ToggleAudioPlayer.Label",
                DescriptionKey = "String.Shell.AdditionalTools.ToggleAudioPlayer.Description",
                GraphicKey = "AdditionalTools.ToggleAudioPlayer",
            };
        }

        /// <summary>
        /// Both export entries reuse the source command id and take label and description from
        /// String.Command keys rather than AdditionalTools keys, with no graphic.
        /// </summary>
        private UICommand CreateExportAllActivityCommand()
        {
            return new UICommand(GetCommand("MenuAndToolBar.ExportActivityLog.ExportAll"))
            {
                Id = "MenuAndToolBar.ExportActivityLog.ExportAll",
                LabelKey = "String.Command.MenuAndToolBar.ExportActivityLog.ExportAll.Label",
                DescriptionKey = "String.Command.MenuAndToolBar.ExportActivityLog.ExportAll.Description",
            };
        }

        private UICommand CreateExportSelectedCommand()
        {
            return new UICommand(GetCommand("MenuAndToolBar.ExportActivityLog.ExportSelected"))
            {
                Id = "MenuAndToolBar.ExportActivityLog.ExportSelected",
                LabelKey = "String.Command.MenuAndToolBar.ExportActivityLog.ExportSelected.Label",
                DescriptionKey = "String.Command.MenuAndToolBar.ExportActivityLog.ExportSelected.Description",
            };
        }

        /// <summary>
        /// Only a label is set; this entry sits inside More tools, which
        /// OnBatteryChargingStateChanged refreshes.
        /// </summary>
        private UICommand CreateBatteryProtectionModeCommand()
        {
            return new UICommand(GetCommand("MenuAndToolBar.BatteryProtectionMode"))
            {
                Id = "MenuAndToolBar.BatteryProtectionMode",
                LabelKey = "String.Shell.AdditionalTools.BatteryProtectionMode.Label",
            };
        }

        private UICommand CreateOnlineRemoteAssistanceCommand()
        {
            // When the looked-up command is not a UICommand, null is returned and becomes a null
            // entry in the Help list.
            if (GetCommand("MenuAndToolBar.OnlineRemoteAssistance") is UICommand onlineRemoteAssistanceCommand)
            {
                // Execute, CanExecute and availability all forward to the wrapped command; the
                // first two pass RemoteAssistanceLink, which is evaluated anew on each call.
                return new UICommand(() => { onlineRemoteAssistanceCommand.Execute(RemoteAssistanceLink); },
                    () => onlineRemoteAssistanceCommand.CanExecute(RemoteAssistanceLink),
                    () => onlineRemoteAssistanceCommand.IsAvailable())
                {
                    Id = onlineRemoteAssistanceCommand.Id,
                    LabelKey = "String.Shell.AdditionalTools.OnlineRemoteAssistance.Label",
                    GraphicKey = "ExternalLink"
                };
            }
            return null;
        }

        private UICommand CreateResourceCenterCommand()
        {
            if (GetCommand("MenuAndToolBar.InstructionsForUse") is UICommand instructionsForUseCommand)
            {
                // Same pattern as the remote assistance entry, but it passes ResourceCenterLink
                // and supplies no availability delegate.
                return new UICommand(() => { instructionsForUseCommand.Execute(ResourceCenterLink); },
                    () => instructionsForUseCommand.CanExecute(ResourceCenterLink))
                {
                    Id = instructionsForUseCommand.Id,
                    LabelKey = "String.Shell.AdditionalTools.ResourceCenter.Label",
                    GraphicKey = "ExternalLink"
                };
            }
            return null;
        }

        /// <summary>
        /// Wraps the command found under sourceCommandId, keeping its id and forwarding
        /// commandParameter to both Execute and CanExecute; only the label key comes from
        /// commandId. E.g. ("MenuAndToolBar.About", "About") gives LabelKey
        /// "String.Shell.AdditionalTools.About.Label" and no graphic. Returns null when no matching
        /// command is found.
        /// </summary>
        private UICommand CreateSubcommand(string sourceCommandId, string commandId, object commandParameter = null, bool opensExternalLink = false)
        {
            if (GetCommand(sourceCommandId) is IPhoenixCommand sourceCommand)
            {
                return new UICommand(() => { sourceCommand.Execute(commandParameter); }, () => sourceCommand.CanExecute(commandParameter))
                {
                    Id = sourceCommand.Id,
                    LabelKey = StringResourceKeyPrefix + commandId + LabelKeySuffix,
                    GraphicKey = opensExternalLink ? "ExternalLink" : null,
                };
            }
            return null;
        }

        private UICommand CreateReopenZENTATRAOnboardingCommandWithButtonClickLogging()
        {
            var onboardingId = OnboardingId.GNFositionOnboarding;
            if (GetCommand("OpenOnboarding") is UICommand reopenOnboardingUICommand)
            {
                // The click is logged with the onboarding id before the onboarding command runs.
                // CanExecute is always true, whatever the wrapped command's state.
                return new UICommand(() =>
                    {
                        usageLoggingCommon.Value.ButtonClicked("AdditionalTools.ReopenOnboarding",
                                                               "AdditionalToolsView",
                                                               $"OnboardingId:{onboardingId}");
                        reopenOnboardingUICommand.Execute(onboardingId);
                    },
                    () => true)
                {
                    Id = reopenOnboardingUICommand.Id,
                    LabelKey = "String.Shell.AdditionalTools.ReopenOnboarding.Label",
                };
            }
            return null;
        }

        private UICommand CreateSeparatorSubcommand()
        {
            return new UICommand()
            {
                Id = "Separator.Line",
            };
        }
        #endregion

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // Only the switch to off triggers a refresh; turning remote assistance on leaves the
            // Remote care entry untouched.
            if (e.IsRemoteAssistanceOff)
            {
                remoteCareCommand.Refresh();
            }
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            // Refreshes the whole More tools container, which holds the battery protection mode
            // entry, on every charging state change.
            moreToolsCommand.Refresh();
        }
    }
}
