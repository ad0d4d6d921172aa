/*
 * Predicates that classify an instrument's local controls by comparing the PushButton() and
 * ControlWheel() values of a HipcConfiguration against fixed identifier strings. Each method is a
 * single exact string comparison. An unrecognised value therefore makes every equality test false
 * and every inequality test true.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine
{
    public static class HipcConfigurationExtensions
    {
        /// <summary>
        /// SingleAndDouble is its own value, so an instrument reporting it does not pass this test.
        /// </summary>
        public static bool HasSinglePushButton(this HipcConfiguration instrumentId) =>
            instrumentId.PushButton() == "HIPC.PushButton.Single";

        /// <summary>
        /// True only when a single button is the sole control, so a wheel of any kind makes it
        /// false.
        /// </summary>
        public static bool HasSinglePushButtonOnly(this HipcConfiguration instrumentId) =>
            instrumentId.PushButton() == "HIPC.PushButton.Single" &&
            instrumentId.ControlWheel() == "HIPC.ControlWheel.None";

        /// <summary>
        /// True if either part is anything other than its None value.
        /// </summary>
        public static bool HasLocalControl(this HipcConfiguration instrumentId) =>
            instrumentId.PushButton() != "HIPC.PushButton.None" ||
            instrumentId.ControlWheel() != "HIPC.ControlWheel.None";

        public static bool HasDoublePushButton(this HipcConfiguration instrumentId) =>
            instrumentId.PushButton() == "HIPC.PushButton.Double";

        public static bool HasSingleAndDoublePushButton(this HipcConfiguration instrumentId) =>
            instrumentId.PushButton() == "HIPC.PushButton.SingleAndDouble";

        public static bool HasWheel(this HipcConfiguration instrumentId) =>
            instrumentId.ControlWheel() == "HIPC.ControlWheel.Digital";

        public static bool HasWheelWithStopPoints(this HipcConfiguration instrumentId) =>
            instrumentId.ControlWheel() == "HIPC.ControlWheel.DigitalWithStopPoints";

        public static bool HasAnyPushButton(this HipcConfiguration instrumentId) =>
            instrumentId.PushButton() != "HIPC.PushButton.None";
    }
}
