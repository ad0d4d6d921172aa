using System;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Holds information about connection for one or Two sides
    /// </summary>
    public class ConnectionData
    {
        public ConnectionData(Sideable<ConnectInfo> connectInfo, Sideable<DetectInformation> detectInfo, Sideable<SettingSelection> selectedSettings, PreviousSelectionData previousSelectionData, Action<Sideable<SettingSelection>> confirmCallback)
        {
            // Values are stored as given. The Sideable objects are passed by reference, so later
            // changes by the conflict manager can be seen through this object.
            ConnectInfo = connectInfo;
            DetectInfo = detectInfo;
            SelectedSettings = selectedSettings;
            PreviousSelectionData = previousSelectionData;
            // This callback resumes conflict processing. If it is never called, the connection
            // flow does not continue.
            ConfirmCallback = confirmCallback;
        }

        /// <summary>
        /// Gets connection information for INSTRUMENTS
        /// </summary>
        public Sideable<ConnectInfo> ConnectInfo { get; }

        /// <summary>
        /// Gets information about instruments which were detected with <see cref="IDetectConnectManager.StartDetection"/>
        /// </summary>
        public Sideable<DetectInformation> DetectInfo { get; }

        /// <summary>
        /// Gets selected settings by user, SelectSettings view sets this property, DetectConnectManager
        /// uses this informatiun to set execution flow
        /// </summary>
        public Sideable<SettingSelection> SelectedSettings { get; }

        /// <summary>
        /// Gets information about past settings those are SessionSettings and PreviousSelection
        /// </summary>
        public PreviousSelectionData PreviousSelectionData { get; }

        /// <summary>
        /// Gets what should be called give select settings, without that select instrument popup disapear
        /// </summary>
        public Action<Sideable<SettingSelection>> ConfirmCallback { get; }
    }
}
