/*
 * Exposes the detect, connect and disconnect commands, in that order, as one collection for a
 * combined button. Each is looked up by name among commands already registered. Detect and connect
 * get a description built from the selected communication device. A missing or non-IUICommand
 * entry throws during Initialize.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectButton
{
    [Export(typeof(DetectConnectButtonViewModel))]
    public class DetectConnectButtonViewModel : PhoenixViewModelBase
    {
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevices;

        /// <summary>
        /// Disconnect is left out of this list, so it gets no description delegate.
        /// </summary>
        private readonly string[] detectConnectCommands = { "MenuAndToolBar.Detect", "MenuAndToolBar.Connect" };
        
        public UICollection<IUICommand> DetectConnectCommands { get; } = new UICollection<IUICommand>();
        
        [ImportingConstructor]
        public DetectConnectButtonViewModel(
            Lazy<ICommunicationDevicesProvider> communicationDevices,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.communicationDevices = communicationDevices;
        }

        public override void Initialize()
        {
            base.Initialize();

            DetectConnectCommands.Add(CreateCommand("MenuAndToolBar.Detect"));
            DetectConnectCommands.Add(CreateCommand("MenuAndToolBar.Connect"));
            DetectConnectCommands.Add(CreateCommand("MenuAndToolBar.Disconnect"));
        }
        

        private IUICommand CreateCommand(string commandName)
        {
            // Needs both a registered command and an IUICommand type; otherwise the
            // InvalidOperationException below is thrown and Initialize stops.
            if (TryGetCommand(commandName, out var command) && command is IUICommand result)
            {
                if(detectConnectCommands.Contains(commandName))
                {
                    result.SetResourceDescriptionDelegate(DetectConnectCommandDescription);
                }
                return result;
            }

            throw new InvalidOperationException($"Missing command {commandName}. Command should be registered before initialization of a ViewModel.");
        }

        /// <summary>
        /// With no device selected, the label is built from "Default", not wireless, with a null
        /// user-defined name. The resource string is formatted with the invariant culture, with
        /// that label as its only argument.
        /// </summary>
        private string DetectConnectCommandDescription()
        {
            CommunicationMediumData communicationMedia = communicationDevices.Value.SelectedCommunicationDevice;
            var detectCommandtooltip = PhoenixStringExtension.GetString("String.DetectButton.Tooltip.Format(Medium)");
            var medium = communicationMedia != null ? communicationMedia.Medium.ToString() : "Default";
            var mediumToBeDisplayed = communicationDevices.Value.GetMediumLabelString(medium, communicationMedia != null && communicationMedia.IsWireless, communicationMedia?.UserDefinedName);

            return string.Format(System.Globalization.CultureInfo.InvariantCulture,detectCommandtooltip, mediumToBeDisplayed);
        }
    }
}
