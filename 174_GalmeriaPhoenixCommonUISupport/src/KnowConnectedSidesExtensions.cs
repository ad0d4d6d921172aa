/*
 * Extension methods on a lazy connected-sides source that resolve its value and inspect the
 * ConnectedSides array.
 */
using System;
using System.Linq;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public static class KnowConnectedSidesExtensions
    {
        public static bool IsConnected(this Lazy<IKnowConnectedSides> connectedSidesInfo, StrictSide side)
        {
            return connectedSidesInfo.Value.ConnectedSides.Contains(side);
        }
        public static bool IsAnySideConnected(this Lazy<IKnowConnectedSides> connectedSidesInfo)
        {
            // An empty array means no side is connected.
            return connectedSidesInfo.Value.ConnectedSides.Length != 0;
        }
        public static bool BothSidesConnected(this Lazy<IKnowConnectedSides> connectedSidesInfo)
        {
            // Any count above one counts as both sides connected, without checking which sides the
            // entries are.
            return connectedSidesInfo.Value.ConnectedSides.Length > 1;
        }
    }
}
