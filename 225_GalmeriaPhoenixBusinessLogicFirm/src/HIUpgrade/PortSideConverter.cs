/*
 * Converts between a device side and its port string, "0" for left and "1" for right.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;

internal static class PortSideConverter {
        public static string? StrictSideToPort(StrictSide side) {
            switch (side) {
                case StrictSide.Left:
                    return "0";
                case StrictSide.Right:
                    return "1";
                default:
                    // Any other side maps to null here, while the reverse conversion throws for an
                    // unknown port.
                    return null;
            }
        }
        public static StrictSide PortToStrictSide(this string port) {
            switch (port) {
                case "0":
                    return StrictSide.Left;
                case "1":
                    return StrictSide.Right;
                default:
                    throw new ArgumentOutOfRangeException(nameof(port), port, null);
            }
        }
    }
