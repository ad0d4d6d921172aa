/*
 * Computes the LocalControl register unit for one side: subclasses supply the starting values, and
 * the hardware rules are applied here. Prescribe calls VolumeControlEnabled, ProgramChangeEnabled
 * and MuteEnabled. Each asks the subclass for an initial value, then keeps it or forces Enable or
 * Disable according to the push buttons and control wheels in the instrument's properties. For
 * single push button instruments, the result also depends on whether binaural master control is
 * on. Without binaural master control, it also depends on the instrument's single push button
 * priority variant.
 */
using System;
using Syrora.MpConfig;
using System.Diagnostics.CodeAnalysis;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal abstract class PrescribeLocalControlBase : IPrescribeUnit
    {
        private const string Up = "Up";
        private const string NotAvailable = "NotAvailable";

        /// <summary>
        /// Protected so that subclasses return exactly the spellings written to the registers.
        /// </summary>
        protected const string Enable = "Enable";
        protected const string Disable = "Disable";

        private readonly IQueryVariabilityModel queryVariabilityModel;
        protected readonly IPediatricConfiguration pediatricConfiguration;

        protected PrescribeLocalControlBase(IQueryVariabilityModel queryVariabilityModel, IPediatricConfiguration pediatricConfiguration)
        {
            this.queryVariabilityModel = queryVariabilityModel;
            this.pediatricConfiguration = pediatricConfiguration;
        }

        public string ProdRegsUnitName => "LocalControl";

        public ProdRegsUnit Prescribe(IPrescribeContext prescribeContext)
        {
            var instrumentKey = prescribeContext.SideInstrument().InstrumentKey;

            // LocalCallControlEnable takes the subclass value with no hardware gating, and
            // LocalTinnitusVolumeControlEnable is always Disable.
            ProdRegsUnit unitResult = new ProdRegsUnitWrapper(prescribeContext.UnitSpecs[ProdRegsUnitName])
            {
                ["LocalVolumeControlEnable", false] = VolumeControlEnabled(prescribeContext),
                ["LocalProgramChangeEnable", false] = ProgramChangeEnabled(instrumentKey, prescribeContext.InstrumentSelectionData),
                ["LocalMuteEnable", false] = MuteEnabled(instrumentKey, prescribeContext.InstrumentSelectionData),
                ["ControlDirection", false] = ControlDirection(instrumentKey),
                ["LocalCallControlEnable", true] = LocalCallControlEnabledInitial(instrumentKey, prescribeContext.ClinicalPatient),
                ["LocalTinnitusVolumeControlEnable", true] = Disable
                }.ToProdRegsUnit();

            return unitResult;
        }

        protected abstract string MuteEnabledInitial();

        protected abstract string ProgramChangeEnabledInitial(Sideable<InstrumentSelectionData> instrumentSelectionData);

        protected abstract string LocalCallControlEnabledInitial(HipcConfiguration instrumentId, Syrora.AudiologyService.ClinicalPatientData clientData);

        protected abstract string VolumeControlEnabledInitial(IPrescribeContext prescribeContext);

        /// <summary>
        /// The subclass value is computed first, even when a later branch ignores it. Order matters
        /// here: a BAHS instrument with a push button keeps the initial value before the wheel
        /// test, while any other instrument with a control wheel always gets Enable.
        /// </summary>
        protected string VolumeControlEnabled(IPrescribeContext prescribeContext)
        {
            var volumeControlEnabledInitial = VolumeControlEnabledInitial(prescribeContext);

            var properties = prescribeContext.InstrumentKey().GetInstrumentProperties();

            if (IsBAHSWithAnyPushButton(prescribeContext))
            {
                return volumeControlEnabledInitial;
            }
            if (properties.HasAnyControlWheel())
            {
                return Enable;
            }

            if (properties.HasSinglePushButtonOnly())
            {
                return VolumeControlEnableForSinglePushButtonOnly(prescribeContext, volumeControlEnabledInitial);
            }

            if (properties.HasDoublePushButtonOnly() || properties.HasSingleAndDoublePushButton())
            {
                return volumeControlEnabledInitial;
            }

            // An instrument matching none of the layouts above gets Disable, whatever the subclass
            // asked for.
            return Disable;
        }

        /// <summary>
        /// Binaural master control off uses this instrument's push button priority variant; when it
        /// is on, the opposite instrument must also have only a single push button.
        /// </summary>
        protected string VolumeControlEnableForSinglePushButtonOnly(IPrescribeContext prescribeContext, string volumeControl)
        {
            var binauralCapability = GetBinauralCapability(prescribeContext.InstrumentSelectionData);

            switch (binauralCapability)
            {
                case BinauralCapability.NonWL:
                    return VolumeControlEnableNonWL(prescribeContext.InstrumentKey(), volumeControl);

                case BinauralCapability.WL:
                    return VolumeControlEnableWL(prescribeContext, volumeControl);

                default:
                    throw new PrescriptionException(
                        "Illegal value of BinauralCapability during prescription: " + binauralCapability);
            }
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1101:PrefixLocalCallsWithThis", Justification = "Parameter has same name as property in base class")]
        protected string VolumeControlEnableNonWL(HipcConfiguration instrumentId, string initialValue)
        {
            // MutePriority disables volume control and VolumeControlPriority keeps the initial
            // value. Any other answer, including null, throws PrescriptionException and stops the
            // prescription.
            var singlePushbuttonPriorityVariant = queryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority");

            if (string.Equals(singlePushbuttonPriorityVariant, "FVM.SinglePushbuttonPriority.MutePriority"))
            {
                return Disable;
            }

            if (string.Equals(singlePushbuttonPriorityVariant, "FVM.SinglePushbuttonPriority.VolumeControlPriority"))
            {
                return initialValue;
            }

            throw new PrescriptionException("Illegal value of FVM.SinglePushbuttonPriority: " + singlePushbuttonPriorityVariant);
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1101:PrefixLocalCallsWithThis", Justification = "Parameter has same name as property in base class")]
        protected string VolumeControlEnableWL(IPrescribeContext prescribeContext, string initialValue)
        {
            // Flip gives the opposite side, whose instrument key is read from the same selection
            // data.
            var otherSide = prescribeContext.Side.Flip();

            var properties = prescribeContext.InstrumentSelectionData.Value(otherSide).InstrumentKey.GetInstrumentProperties();

            if (!properties.HasSinglePushButtonOnly())
            {
                // The other instrument has non SinglePushbutton, VolumeControl is disabled
                return Disable;
            }

            // We have two instruments with a single push button
            return initialValue;
        }

        /// <summary>
        /// Unlike volume control, no wheel test forces Enable here. Only the push-button layouts
        /// listed, including digital wheels combined with a single push button, pass the initial
        /// value through, and every other instrument gets Disable.
        /// </summary>
        protected string MuteEnabled(HipcConfiguration instrumentId, Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            var muteEnabledInitial = MuteEnabledInitial();
            var properties = instrumentId.GetInstrumentProperties();

            if (properties.HasSinglePushButtonOnly())
            {
                return MuteEnabledForSinglePushButtonOnly(instrumentId, instrumentSelectionData, muteEnabledInitial);
            }

            if (properties.HasDoublePushButtonOnly() || properties.HasSingleAndDoublePushButton() || properties.HasControlWheelDigitalAndSinglePushButton() || properties.HasControlWheelDigitalWithStopPointsAndSinglePushButton())
            {
                return muteEnabledInitial;
            }

            return Disable;
        }

        [SuppressMessage("ReSharper", "SuggestVarOrType_BuiltInTypes", Justification = "For clarity, IF there is a note or category set-up")]
        protected string MuteEnabledForSinglePushButtonOnly(HipcConfiguration instrumentId, Sideable<InstrumentSelectionData> instrumentSelectionData, string initialValue)
        {
            // With binaural master control on, the initial value is kept without looking at the
            // other side, unlike the volume control rule.
            var binauralCapability = GetBinauralCapability(instrumentSelectionData);

            switch (binauralCapability)
            {
                case BinauralCapability.NonWL:
                    return MuteEnabledNonWL(instrumentId, initialValue);

                case BinauralCapability.WL:
                    return initialValue;

                default:
                    throw new PrescriptionException(
                        "Illegal value of BinauralCapability during prescription: " + binauralCapability);
            }
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1101:PrefixLocalCallsWithThis", Justification = "Parameter has same name as property in base class")]
        protected string MuteEnabledNonWL(HipcConfiguration instrumentId, string initialValue)
        {
            // Mirrors VolumeControlEnableNonWL: MutePriority keeps the mute value and
            // VolumeControlPriority disables mute. As a result, a single push button instrument
            // without binaural master control never has both volume control and mute enabled.
            string singlePushbuttonPriorityVariant = queryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), "FVM.SinglePushbuttonPriority");
            if (string.Equals(singlePushbuttonPriorityVariant, "FVM.SinglePushbuttonPriority.MutePriority"))
            {
                return initialValue;
            }

            if (string.Equals(singlePushbuttonPriorityVariant, "FVM.SinglePushbuttonPriority.VolumeControlPriority"))
            {
                return Disable;
            }

            throw new PrescriptionException("Illegal value of FVM.SinglePushbuttonPriority: " + singlePushbuttonPriorityVariant);
        }

        protected string ControlDirection(HipcConfiguration instrumentId)
        {
            var properties = instrumentId.GetInstrumentProperties();

            if (!properties.HasSinglePushButton())
            {
                return NotAvailable;
            }

            // We assume that the FittingSoftware hardcodes the connection from the
            // buttons to volume control + and mute, i.e. either push button has "Up" function
            return Up;
        }

        private static BinauralCapability GetBinauralCapability(Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            if (!instrumentSelectionData.IsBinauralMasterControlOn())
            {
                return BinauralCapability.NonWL;
            }

            return BinauralCapability.WL;
        }

        /// <summary>
        /// Only a BAHS hearing device type with at least one push button qualifies; the instrument
        /// key is read from the context for each part.
        /// </summary>
        protected static bool IsBAHSWithAnyPushButton(IPrescribeContext prescribeContext)
        {
            return prescribeContext.InstrumentKey().HearingDeviceType() == "HIPC.HearingDeviceType.BAHS"
                && prescribeContext.InstrumentKey().GetInstrumentProperties().HasAnyPushButton();
        }

        protected bool GetVariantAndCompare(HipcConfiguration instrumentId, string variantName, string variationToCompareTo)
        {
            string variant = queryVariabilityModel.GetVariant(instrumentId.ToHearingDeviceConfiguration(), variantName);

            // A missing variant gives false. Otherwise string.Equals compares ordinally and
            // case-sensitively, so the variant must match exactly.
            return variant != null && string.Equals(variant, variationToCompareTo);
        }

        /// <summary>
        /// The subclass value is kept only for the push-button layouts listed, including digital
        /// wheels combined with a single push button; any other layout gives Disable.
        /// </summary>
        protected string ProgramChangeEnabled(HipcConfiguration instrumentId, Sideable<InstrumentSelectionData> instrumentSelectionData)
        {
            var programChangeEnabledInitial = ProgramChangeEnabledInitial(instrumentSelectionData);

            var properties = instrumentId.GetInstrumentProperties();

            if (properties.HasSinglePushButtonOnly() || properties.HasDoublePushButtonOnly() || properties.HasSingleAndDoublePushButton() ||
                properties.HasControlWheelDigitalWithStopPointsAndSinglePushButton() || properties.HasControlWheelDigitalAndSinglePushButton())
            {
                return programChangeEnabledInitial;
            }

            return Disable;
        }
        /// <summary>
        /// Set by GetBinauralCapability: WL when binaural master control is on and NonWL when it is
        /// off. The single push button switches branch on these two values.
        /// </summary>
        private enum BinauralCapability
        {
            WL,
            NonWL
        }
    }
}
