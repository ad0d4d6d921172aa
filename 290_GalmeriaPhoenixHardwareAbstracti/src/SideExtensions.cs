/*
 * Converts between StrictSide, which names one ear, and Side, which can also be None or Both.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public static class SideExtensions
    {
        public static Side ToSide(this Galmeria.Phoenix.StrictSide strictSide)
        {
            // Any value other than Left maps to Right.
            return strictSide == Galmeria.Phoenix.StrictSide.Left ? Side.Left : Side.Right;
        }

        /// <summary>
        /// Duplicates are ignored. Example: [Right, Left, Left] gives Both, [Right] gives Right,
        /// and an empty array gives None.
        /// </summary>
        public static Side ToSide(this Galmeria.Phoenix.StrictSide[] strictSides)
        {
            var leftExists = false;
            var rightExits = false;
            foreach (var strictSide in strictSides)
            {
                leftExists |= strictSide == StrictSide.Left;
                rightExits |= StrictSide.Right == strictSide;
            }

            var side = Side.None;
            if (leftExists && rightExits)
            {
                side = Side.Both;
            }
            else if (leftExists)
            {
                side = Side.Left;
            }
            else if (rightExits)
            {
                side = Side.Right;
            }

            return side;
        }

        /// <summary>
        /// Left gives [Left], Right gives [Right], Both gives [Left, Right], and None or any other
        /// value gives an empty array.
        /// </summary>
        public static Galmeria.Phoenix.StrictSide[] ToStrictSides(this Side side)
        {
            switch (side)
            {
                case Side.Left:
                case Side.Right:
                    return new[] { side == Side.Left ? StrictSide.Left : StrictSide.Right };
                case Side.Both:
                    return new[] { StrictSide.Left, StrictSide.Right };
                default:
                    return System.Array.Empty<Galmeria.Phoenix.StrictSide>();
            }
        }
    }
}
