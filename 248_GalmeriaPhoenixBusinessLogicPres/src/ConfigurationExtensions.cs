using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.Core;
// using Galmeria.Phoenix.BusinessLogic.FittingModel;
// using Galmeria.Phoenix.BusinessLogic.Artefacts;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Each flag comes from a single dictionary entry. A configuration carries at most one
        /// push-button flag and one control-wheel flag.
        /// </summary>
        [System.Flags]
        internal enum Properties
        {
            NoPushButton = 1 << 0,
            SinglePushButton = 1 << 1,
            DoublePushButton = 1 << 2,
            NoControlWheel = 1 << 3,
            ControlWheelDigital = 1 << 4,
            ControlWheelDigitalWithStopPoints = 1 << 5,
            SingleAndDoublePushButton = 1 << 6
        }

        internal class InstrumentProperties
        {
            public Properties Properties { get; set; }
        }

        /// <summary>
        /// Keys match the values of the PushButton() and ControlWheel() strings exactly and are
        /// case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, Properties> InstrumentPropertyDictionary = new Dictionary<string, Properties>
        {
            { "HIPC.PushButton.Single", Properties.SinglePushButton },
            { "HIPC.PushButton.Double", Properties.DoublePushButton },
            { "HIPC.PushButton.SingleAndDouble", Properties.SingleAndDoublePushButton },
            { "HIPC.PushButton.None", Properties.NoPushButton },
            { "HIPC.ControlWheel.None", Properties.NoControlWheel },
            { "HIPC.ControlWheel.Digital", Properties.ControlWheelDigital },
            { "HIPC.ControlWheel.DigitalWithStopPoints", Properties.ControlWheelDigitalWithStopPoints }
        };

        internal static InstrumentProperties GetInstrumentProperties(this HipcConfiguration hipcConfiguration)
        {
            Properties pushButtonValue;
            // An unknown key leaves the value at 0, which sets no flag. Such a device then has
            // neither the "No" flag nor any other push-button flag, so HasAnyPushButton returns
            // true.
            InstrumentPropertyDictionary.TryGetValue(hipcConfiguration.PushButton(), out pushButtonValue);

            Properties controlWheelValue;
            InstrumentPropertyDictionary.TryGetValue(hipcConfiguration.ControlWheel(), out controlWheelValue);

            // Push-button and control-wheel flags use separate bits, so OR-ing them together loses
            // nothing.
            return new InstrumentProperties { Properties = pushButtonValue | controlWheelValue };
        }

        /// <summary>
        /// Checks only the push button. The wheel state is not looked at, unlike
        /// HasSinglePushButtonOnly.
        /// </summary>
        internal static bool HasSinglePushButton(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.SinglePushButton);

        /// <summary>
        /// HAS to have a single push button and no control wheel
        /// </summary>
        /// <param name="instrumentProperties">The input.</param>
        /// <returns>A value indicating whether the hearing device has a single push button only.</returns>
        internal static bool HasSinglePushButtonOnly(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.SinglePushButton) && instrumentProperties.Properties.HasFlag(Properties.NoControlWheel);

        /// <summary>
        /// HAS to have a double push button and no control wheel
        /// </summary>
        /// <param name="instrumentProperties">The input.</param>
        /// <returns>A value indicating whether the hearing device has a double push button only.</returns>
        internal static bool HasDoublePushButtonOnly(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.DoublePushButton) && instrumentProperties.Properties.HasFlag(Properties.NoControlWheel);

        /// <summary>
        /// SingleAndDoublePushButton is its own bit and does not imply the SinglePushButton or
        /// DoublePushButton flags.
        /// </summary>
        internal static bool HasSingleAndDoublePushButton(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.SingleAndDoublePushButton);

        /// <summary>
        /// HAS to have control wheel with stop points and no push button.
        /// </summary>
        /// <param name="instrumentProperties">The input.</param>
        /// <returns>A value indicating whether the hearing device has a single control wheel only.</returns>
        internal static bool HasControlWheelDigitalWithStopPointsOnly(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.NoPushButton) && instrumentProperties.Properties.HasFlag(Properties.ControlWheelDigitalWithStopPoints);

        /// <summary>
        /// HAS to have digital control wheel and single push button.
        /// </summary>
        /// <param name="instrumentProperties">The input.</param>
        /// <returns>A value indicating whether the hearing device has the digital control wheel and signle push button.</returns>
        internal static bool HasControlWheelDigitalAndSinglePushButton(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.SinglePushButton) && instrumentProperties.Properties.HasFlag(Properties.ControlWheelDigital);

        /// <summary>
        /// HAS to have a control wheel with stop points and a single push button.
        /// </summary>
        /// <param name="instrumentProperties">The input.</param>
        /// <returns>A value indicating whether the hearing device has a control wheel with stop points and a single push button.</returns>
        internal static bool HasControlWheelDigitalWithStopPointsAndSinglePushButton(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.SinglePushButton) && instrumentProperties.Properties.HasFlag(Properties.ControlWheelDigitalWithStopPoints);

        /// <summary>
        /// True also when the wheel string was missing from the dictionary, because only the
        /// explicit "None" flag counts as no wheel.
        /// </summary>
        internal static bool HasAnyControlWheel(this InstrumentProperties instrumentProperties)
            => !instrumentProperties.Properties.HasFlag(Properties.NoControlWheel);

        internal static bool HasNoLocalControl(this InstrumentProperties instrumentProperties)
            => instrumentProperties.Properties.HasFlag(Properties.NoPushButton) && instrumentProperties.Properties.HasFlag(Properties.NoControlWheel);

        /// <summary>
        /// True also when the push-button string was missing from the dictionary, because only the
        /// explicit "None" flag counts as no button.
        /// </summary>
        internal static bool HasAnyPushButton(this InstrumentProperties instrumentProperties)
            => !instrumentProperties.Properties.HasFlag(Properties.NoPushButton);

        internal static Sideable<InstrumentProperties> GetInstrumentProperties(this Sideable<InstrumentSelectionData> sideable) => sideable.Select(i => i.InstrumentKey.GetInstrumentProperties());

        #region IQueryHipcModel extension

        /// <summary>
        /// An explicit vent name overrides the one set in the configuration. The same pattern is
        /// used for level and earpiece below.
        /// </summary>
        internal static double GetEquivalentDiameter(this HipcConfiguration instrumentId, IQueryHipcModel queryHipcModel, string? vent = null) =>
            queryHipcModel.GetHipcPropertyValue<double>(instrumentId.ToHearingDeviceConfiguration(), vent ?? instrumentId.Vent(), "HIPC.Vent.EquivalentDiameter");

        internal static double GetLevel(this HipcConfiguration instrumentId, IQueryHipcModel queryHipcModel, string? level = null) => queryHipcModel.GetHipcPropertyValue<double>(instrumentId.ToHearingDeviceConfiguration(), level ?? instrumentId.FittingLevel(), "HIPC.FittingLevel.Level");

        internal static string GetEarpieceType(this HipcConfiguration instrumentId, IQueryHipcModel queryHipcModel, string? earpiece = null) => queryHipcModel.GetHipcPropertyValue<string>(instrumentId.ToHearingDeviceConfiguration(), earpiece ?? instrumentId.Earpiece(),
            "HIPC.Earpiece.Type");

        /// <summary>
        /// The comparison ignores case, so the type string returned by the model may differ in
        /// case.
        /// </summary>
        internal static bool IsDome(this HipcConfiguration hipcConfiguration, IQueryHipcModel queryHipcModel) => string.Equals(GetEarpieceType(hipcConfiguration, queryHipcModel), "HIPC.Earpiece.Type.Dome", System.StringComparison.OrdinalIgnoreCase);

        #endregion IQueryHipcModel extension

        #region IQueryConstantsModel extension

        /// <summary>
        /// Names are tried in the order given and the first one found wins. The exception message
        /// lists every name tried.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0019:Use pattern matching", Justification = "<Pending>")]
        internal static T GetFirstExistingConstant<T>(this IQueryConstantsModel constantsModel, HipcConfiguration instrumentId, params string[] constantNames)
        {
            foreach (var constantName in constantNames)
            {
                if (constantsModel.TryGetConstant<T>(constantName, instrumentId.ToHearingDeviceConfiguration(), out var value))
                {
                    return value;
                }
            }
            throw new System.ArgumentException("The given constant name(s) where not found in the constants model! [" + string.Join(", ", constantNames) + "]");
        }

        #endregion IQueryConstantsModel extension

        #region IQueryHardwareAbstractionModel extension

        /// <summary>
        /// An empty collection is returned when the unit or property does not exist.
        /// SingleOrDefault throws when a name appears more than once.
        /// </summary>
        internal static IReadOnlyCollection<string> GetRestrictionsForProperty(this IQueryHardwareAbstractionModel hardwareAbstractionModel, HipcConfiguration instrumentId, string unitName, string propertyName)
            => hardwareAbstractionModel
                .AllProgramUnits(instrumentId)
                .SingleOrDefault(unit => unit.Name.Equals(unitName))
                ?.Properties
                .SingleOrDefault(property => property.Name.Equals(propertyName))
                ?.Restrictions ?? new System.Collections.ObjectModel.ReadOnlyCollection<string>(System.Array.Empty<string>());

        #endregion IQueryHardwareAbstractionModel extension
    }
}
