using System.Text.Json.Serialization;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
    /// <summary>
    /// Data class used to carry information about HI device, like connection state and
    /// battery level.
    /// </summary>
    public class WatchDeviceInfo
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="WatchDeviceInfo"/>.
        /// </summary>
        /// <param name="connectionState">State indicating whether the device is
        /// connected, disconnected or connecting.</param>
        /// <param name="batteryLevel">Battery level of the device in percent.</param>
        public WatchDeviceInfo(WatchConnectionState? connectionState, int? batteryLevel)
        {
            // The connection state is stored even when it is null. Only Connected keeps the
            // battery level given.
            ConnectionState = connectionState;
            // Any other state, including null, forces the level to -1. For example, Connecting
            // with 80 gives -1, while Connected with null stays null. So the level can be null,
            // -1, or the value passed in.
            BatteryLevel = connectionState 
                           is WatchConnectionState.Connected
                ? batteryLevel
                : -1;
        }

        /// <summary>
        /// State indicating whether the device is connected, disconnected or connecting.
        /// </summary>
        [JsonPropertyName("connectionState")]
        public WatchConnectionState? ConnectionState { get; }

        /// <summary>
        /// Battery level of the device in percent. The battery level can be from 0 to 100.
        /// </summary>
        [JsonPropertyName("batteryLevel")]
        public int? BatteryLevel { get; }

        /// <summary>
        /// Creates a hashcode based on the connectionState and batteryLevel
        /// instance.
        /// </summary>
        /// <returns>Hashcode of this instance.</returns>
        public override int GetHashCode()
        {
            // Because of the -1 rule, two disconnected devices with different raw levels hash and
            // compare the same.
            return System.HashCode.Combine(ConnectionState, BatteryLevel);
        }

        /// <summary>
        /// Compares this instance to an object and returns true if they are equal.
        /// They are deemed equal if the object is a <see cref="WatchDeviceInfo"/>
        /// and the connectionState and batteryLevel instance of both objects are equal.
        /// </summary>
        /// <param name="obj">The object to compare this instance to.</param>
        /// <returns>True if this instance and obj are equal.</returns>
        public override bool Equals(object obj)
        {
            return obj is WatchDeviceInfo wdi &&
                   ConnectionState.Equals(wdi.ConnectionState) &&
                   BatteryLevel.Equals(wdi.BatteryLevel);
        }

        /// <summary>
        /// String representation of the current instance.
        /// </summary>
        /// <returns>The instance represented in string format.</returns>
        public override string ToString()
        {
            return $"[{ConnectionState}, {BatteryLevel}]";
        }
    }
}
