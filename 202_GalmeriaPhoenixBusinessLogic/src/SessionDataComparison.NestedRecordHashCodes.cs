/*
 * Computes structural hash codes for session, fitting, print and configuration records by folding
 * selected members into one int, member by member. Every overload uses the same pattern: a null
 * record gives 0, otherwise the hash starts at OffsetValue and each member is folded in as hash *
 * OffsetBase + memberHash. Nested records, arrays and side pairs are handed to their own
 * GetHashCodeCore overloads, so one call on a root record walks the whole object tree. Abstract
 * bases such as PersonalizationRule and ClientConsentBase check the runtime type and pass the
 * record to the overload for that subtype. Member order matters, because each step multiplies
 * everything folded in before it.
 */
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;

namespace Galmeria.Phoenix.BusinessLogic
{
  public static partial class SessionDataComparison
  {
    /// <summary>
    /// Folds Role and Notes (skipped when null), then Established, Assessed, AssessedSpecified and
    /// the nested Needs hash, in that order.
    /// </summary>
    private static int GetHashCodeCore(this Worksheet x)
    {
      // A null record hashes to 0, while a non-null one starts from OffsetValue, so a null
      // reference and an instance are not folded the same way.
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      // Because ?? binds more loosely than + and *, this reads (hash * OffsetBase +
      // Role?.GetHashCode()) ?? hash. With Role null, the lifted sum is null and hash is left
      // unchanged, with no multiply. With Role hashing to r, hash becomes hash * OffsetBase + r.
      // So a null member adds no multiply step at all, instead of adding a zero term.
      hashCode = hashCode * OffsetBase + x.Role?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Notes?.GetHashCode() ?? hashCode;

      // Members that are not nullable always take the multiply step; splitting it into *= and +=
      // gives the same result as the one-line form used elsewhere.
      hashCode *= OffsetBase;
      hashCode += x.Established.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.Assessed.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.AssessedSpecified.GetHashCode();

      hashCode *= OffsetBase;
      // Needs is hashed by its own overload, and that result counts as a single term here.
      hashCode += x.Needs.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Only RemoteAssistanceId takes part. Two records with equal ids hash alike, and a record
    /// whose id is null hashes to OffsetValue exactly.
    /// </summary>
    private static int GetHashCodeCore(this RemoteAssistanceData x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.RemoteAssistanceId?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    /// <summary>
    /// Left is folded first, then Right, and each is skipped when null. As a trace with a non-null
    /// value v hashing to h: Left = v, Right = null gives OffsetValue * OffsetBase + h, and Left =
    /// null, Right = v gives the same value, because the skipped side adds no multiply.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<string> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Right?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    /// <summary>
    /// Wraps the hash of Properties in one more step, so the result is OffsetValue * OffsetBase +
    /// Properties hash.
    /// </summary>
    private static int GetHashCodeCore(this HipcConfiguration x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      return hashCode * OffsetBase + x.Properties.GetHashCodeCore();
    }

    /// <summary>
    /// Same single-member shape as the HipcConfiguration overload, applied to ProgramSetups.
    /// </summary>
    private static int GetHashCodeCore(this ProgramConfiguration x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      return hashCode * OffsetBase + x.ProgramSetups.GetHashCodeCore();
    }

    /// <summary>
    /// All three step fields are folded unconditionally in the order StartStep, EndStep,
    /// TimePerStep, so swapping two unequal values usually changes the hash.
    /// </summary>
    private static int GetHashCodeCore(this AutomaticAdaptationInfo x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.StartStep.GetHashCode();
      hashCode = hashCode * OffsetBase + x.EndStep.GetHashCode();
      hashCode = hashCode * OffsetBase + x.TimePerStep.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// Folds TrialPeriod and then ModificationDate, so two records for the same period with
    /// different dates usually hash differently.
    /// </summary>
    private static int GetHashCodeCore(this TrialPeriodData x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.TrialPeriod.GetHashCode();
      hashCode = hashCode * OffsetBase + x.ModificationDate.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// Mixes unconditional members (PhysicalSide, WireLength, State) with null-skipped ones
    /// (FittingLevel, SerialNumber). A null FittingLevel therefore shifts how many times
    /// PhysicalSide gets multiplied by the end.
    /// </summary>
    private static int GetHashCodeCore(this SmartSpeakerModuleData x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode *= OffsetBase;
      hashCode += x.PhysicalSide.GetHashCode();

      hashCode = hashCode * OffsetBase + x.FittingLevel?.GetHashCode() ?? hashCode;

      hashCode *= OffsetBase;
      hashCode += x.WireLength.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.State.GetHashCode();

      hashCode = hashCode * OffsetBase + x.SerialNumber?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    /// <summary>
    /// Folds twelve members in a fixed order, each with an unconditional multiply step, so every
    /// member keeps a fixed position in the hash whatever its value.
    /// </summary>
    private static int GetHashCodeCore(this MemorySession x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Origin.GetHashCode();
      hashCode = hashCode * OffsetBase + x.SessionId.GetHashCode();
      // InstrumentId and the collection or summary members after it go through their own overloads
      // rather than object.GetHashCode, so their contents count, not their references.
      hashCode = hashCode * OffsetBase + x.InstrumentId.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.StartDate.GetHashCode();
      hashCode = hashCode * OffsetBase + x.EndDate.GetHashCode();
      hashCode = hashCode * OffsetBase + x.Programs.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.SummaryAll.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.Summaries.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.Usage.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.VolumeControl.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.ConversationTracking.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.LastSessionOnTime.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// Name is the only member skipped when null. The four value containers always take their
    /// multiply step through their own overloads.
    /// </summary>
    private static int GetHashCodeCore(this ProdRegsUnit x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.DoubleValue.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.MatrixDouble.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.StringValue.GetHashCodeCore();
      hashCode = hashCode * OffsetBase + x.VectorDouble.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// General units are folded before program units, so moving the same unit from one list to the
    /// other usually changes the hash.
    /// </summary>
    private static int GetHashCodeCore(this HIProdRegs x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.GeneralUnits.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.ProgramUnits.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Eleven members are folded in declaration order. Only OsnPreferences and DnnPreferences go
    /// through overloads; the rest use their own GetHashCode directly.
    /// </summary>
    private static int GetHashCodeCore(this PediatricAgeGroup x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.AgeGroupIndex.GetHashCode();

      hashCode = hashCode * OffsetBase + x.LowerAgeBoundaryInMonths.GetHashCode();

      hashCode = hashCode * OffsetBase + x.UpperAgeBoundaryInMonths.GetHashCode();

      hashCode = hashCode * OffsetBase + x.SpatialNoiseReduction.GetHashCode();

      hashCode = hashCode * OffsetBase + x.OsnPreferences.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.DnnPreferences.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.VolumeControl.GetHashCode();

      hashCode = hashCode * OffsetBase + x.ProgramSwitch.GetHashCode();

      hashCode = hashCode * OffsetBase + x.MuteFunction.GetHashCode();

      hashCode = hashCode * OffsetBase + x.Beeps.GetHashCode();

      hashCode = hashCode * OffsetBase + x.VisualIndicators.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// Name and Path are skipped when null. Data is always folded in through its overload using the
    /// two-statement form.
    /// </summary>
    private static int GetHashCodeCore(this GenericDataValue x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Name?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Path?.GetHashCode() ?? hashCode;

      hashCode *= OffsetBase;
      hashCode += x.Data.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Folds ProgramData first and GeneralValues second, each through its overload.
    /// </summary>
    private static int GetHashCodeCore(this GenericHiData x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.ProgramData.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.GeneralValues.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Folds the air-conduction, bone-conduction and UCL sides in the order AC, BC, UCL; each is a
    /// side pair hashed by the Sideable&lt;Audiogram&gt; overload.
    /// </summary>
    private static int GetHashCodeCore(this AudiogramSet x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.ACAudiogram.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.BCAudiogram.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.UCLAudiogram.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Hands the rule to the overload for its runtime type. Subtypes are checked in the order
    /// listed, and the first match wins.
    /// </summary>
    private static int GetHashCodeCore(this PersonalizationRule x)
    {
      if (x == null)
        return 0;
      // The cast is needed because overloads are chosen at compile time. Passing x without it
      // would pick this same PersonalizationRule overload again and recurse with no end.
      if (x is BrightnessRule)
        return ((BrightnessRule)x).GetHashCodeCore();
      if (x is HelpRule)
        return ((HelpRule)x).GetHashCodeCore();
      if (x is ProgramAssignmentRule)
        return ((ProgramAssignmentRule)x).GetHashCodeCore();
      if (x is SoftGainRule)
        return ((SoftGainRule)x).GetHashCodeCore();
      if (x is AssistanceRule)
        return ((AssistanceRule)x).GetHashCodeCore();
      if (x is GainRelaxRule)
        return ((GainRelaxRule)x).GetHashCodeCore();
      if (x is TransientNoiseReductionRule)
        return ((TransientNoiseReductionRule)x).GetHashCodeCore();
      // A non-null rule of any subtype not listed above gets the constant OffsetValue, so all such
      // rules hash alike, while a null rule gives 0.
      return OffsetValue;
    }

    /// <summary>
    /// Folds twelve members in a fixed order, none of them null-skipped. The RECD/REUG origins and
    /// dates use GetHashCode directly, and the measured curves, correction, acoustics configuration
    /// and Verifit data go through overloads.
    /// </summary>
    private static int GetHashCodeCore(this RealEarData x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.DataOriginRECD.GetHashCode();

      hashCode = hashCode * OffsetBase + x.DataOriginREUG.GetHashCode();

      hashCode = hashCode * OffsetBase + x.FreeFieldAngle.GetHashCode();

      hashCode = hashCode * OffsetBase + x.MeasuredRECD.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.MeasuredREUG.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.ModificationDateRECD.GetHashCode();

      hashCode = hashCode * OffsetBase + x.ModificationDateREUG.GetHashCode();

      hashCode = hashCode * OffsetBase + x.RECDMeasurementSetup.GetHashCode();

      hashCode = hashCode * OffsetBase + x.Correction.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGModificationDate.GetHashCode();

      hashCode = hashCode * OffsetBase + x.RECDMeasurementAcousticsConfiguration.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.VerifitMeasuredRECD.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// The largest overload: it folds input levels, targets, measured curves, device description
    /// strings, adjustment stages and capability flags in one fixed sequence. Appending a member at
    /// the end keeps the earlier terms intact, but each extra step multiplies the whole prefix by
    /// OffsetBase once more.
    /// </summary>
    private static int GetHashCodeCore(this AutoFitPrintData x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode *= OffsetBase;
      hashCode += x.REAGSignalType.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.REAGInputLevelLow.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.REAGInputLevel.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.REAGInputLevelHigh.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.REAGManualInputLevelLow.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.REAGManualInputLevel.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.REAGManualInputLevelHigh.GetHashCode();

      // From here on, string-like members such as MeasurementSystem, Rationale, Program, the
      // RemSetting values, serial numbers and device descriptors are skipped when null. Curves and
      // nested records always take a multiply step.
      hashCode = hashCode * OffsetBase + x.MeasurementSystem?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.REAGTarget.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGTargetHigh.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGTargetLow.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGMeasuredInput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGMeasuredOutput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGMeasuredHighInput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGMeasuredHighOutput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGMeasuredLowInput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGMeasuredLowOutput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGManualMeasuredLowInput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGManualMeasuredLowOutput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGManualMeasuredInput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGManualMeasuredOutput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGManualMeasuredHighInput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGManualMeasuredHighOutput.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.IsManualMeasurementSelected.GetHashCode();

      hashCode = hashCode * OffsetBase + x.IsManualMeasurementDone.GetHashCode();

      hashCode = hashCode * OffsetBase + x.GraphResponseType.GetHashCode();

      hashCode = hashCode * OffsetBase + x.REAGTargetResponse.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGTargetResponseHigh.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REAGTargetResponseLow.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Rationale?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Program?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.RemSettingAntiFeedbackSystem?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.RemSettingBeamFormerPattern?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.RemSettingNoiseReductionSimple?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.RemSettingNoiseReductionComplex?.GetHashCode() ?? hashCode;

      // AutoFitRemFeatures is a per-side pair of feature arrays, hashed by the
      // Sideable<PrintRemFeature[]> overload.
      hashCode = hashCode * OffsetBase + x.AutoFitRemFeatures.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.SerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.ReceiverSerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.FamilyName?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Style?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.FittingLevel?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.BatterySize?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.REUGMeasurement.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.REUGDate.GetHashCode();

      hashCode = hashCode * OffsetBase + x.ReugSignalType?.GetHashCode() ?? hashCode;

      // The four measurement stages are folded in the order Unaided, BeforeAdjustment,
      // AfterAdjustment, Manual, so equal data filed under a different stage usually gives a
      // different hash.
      hashCode = hashCode * OffsetBase + x.TubeCalibration.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Unaided.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.BeforeAdjustment.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.AfterAdjustment.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Manual.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.AcousticOptions.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.WireLength.GetHashCode();

      hashCode = hashCode * OffsetBase + x.IsSmartSpeakerModuleSupported.GetHashCode();

      hashCode = hashCode * OffsetBase + x.IsCustom.GetHashCode();

      hashCode = hashCode * OffsetBase + x.SupportedNoiseSuppression.GetHashCode();

      hashCode = hashCode * OffsetBase + x.IsDemoFlexInstrument.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// Unlike the Sideable&lt;string&gt; overload, both sides here always take a multiply step
    /// through their own overload. A value only on the left and the same value only on the right
    /// therefore sit at different positions in the hash.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<Audiogram> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Right.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Same left-then-right shape, used for InstrumentPrintData pairs.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<InstrumentPrintData> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Right.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Left and Right arrays are each hashed by the StringProperty[] overload, with both steps
    /// always applied.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<StringProperty[]> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<PrintRemFeature[]> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Right.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Left-then-right hashing for Verifit measurement setups; the setup type's overload does the
    /// per-side work.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<VerifitMeasurementSetup> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<VerifitRECD> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Right.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Per-side spectrum arrays, hashed left first, then right.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<VerifitSpectrum[]> x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Left.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Right.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Shares many of AutoFitPrintData's members but folds them in a different order and adds the
    /// aided and SII measurements. The two print records are hashed independently and do not share
    /// a formula.
    /// </summary>
    private static int GetHashCodeCore(this SpeechmappingPrintData x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode *= OffsetBase;
      hashCode += x.IsManualTrimmingDone.GetHashCode();

      hashCode = hashCode * OffsetBase + x.MeasurementSystem?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.GraphResponseType.GetHashCode();

      hashCode = hashCode * OffsetBase + x.Rationale?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Program?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.AutoFitRemFeatures.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.SerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.ReceiverSerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.FamilyName?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Style?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.FittingLevel?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.BatterySize?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.AidedMeasurements.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.AidedSignalType.GetHashCode();

      hashCode = hashCode * OffsetBase + x.AidedMeasurementDate.GetHashCode();

      // ToRemove is part of the hash, so flagging a record for removal changes its hash code.
      hashCode = hashCode * OffsetBase + x.ToRemove.GetHashCode();

      hashCode = hashCode * OffsetBase + x.AutoFitRationale.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.AcousticOptions.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.WireLength.GetHashCode();

      hashCode = hashCode * OffsetBase + x.IsSmartSpeakerModuleSupported.GetHashCode();

      hashCode = hashCode * OffsetBase + x.IsCustom.GetHashCode();

      hashCode = hashCode * OffsetBase + x.SiiMeasurements.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.SupportedNoiseSuppression.GetHashCode();

      hashCode = hashCode * OffsetBase + x.IsDemoFlexInstrument.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// ConversationActivityConsent is passed to its own overload. Any other consent, including the
    /// base type itself, is hashed from ConsentGiven and ConsentChanged only.
    /// </summary>
    private static int GetHashCodeCore(this ClientConsentBase x)
    {
      if (x == null)
        return 0;
      // The cast selects the subtype overload at compile time; without it, this overload would
      // call itself.
      if (x is ConversationActivityConsent)
        return ((ConversationActivityConsent)x).GetHashCodeCore();

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.ConsentGiven.GetHashCode();

      hashCode = hashCode * OffsetBase + x.ConsentChanged.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// Id and Key are skipped when null, IsEnabled is always folded, and then the Questions and
    /// child Elements collections are folded through their overloads.
    /// </summary>
    private static int GetHashCodeCore(this QuestionnaireElement x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode = hashCode * OffsetBase + x.Id?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.Key?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.IsEnabled.GetHashCode();

      hashCode = hashCode * OffsetBase + x.Questions.GetHashCodeCore();

      hashCode = hashCode * OffsetBase + x.Elements.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Date and Side are always folded. The two serial numbers are skipped when null, so only the
    /// order of the serials that are present affects the result.
    /// </summary>
    private static int GetHashCodeCore(this BatteryReplacement x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode *= OffsetBase;
      hashCode += x.Date.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.Side.GetHashCode();

      hashCode = hashCode * OffsetBase + x.InstrumentSerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * OffsetBase + x.BatterySerialNumber?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    /// <summary>
    /// DeviceType, Index and Side always take a multiply step, while BluetoothAddress adds nothing
    /// when null. A device with no address therefore hashes from three terms instead of four.
    /// </summary>
    private static int GetHashCodeCore(this BlePairedDevice x)
    {
      if (x == null)
        return 0;

      var hashCode = OffsetValue;

      hashCode *= OffsetBase;
      hashCode += x.DeviceType.GetHashCode();

      hashCode = hashCode * OffsetBase + x.BluetoothAddress?.GetHashCode() ?? hashCode;

      hashCode *= OffsetBase;
      hashCode += x.Index.GetHashCode();

      hashCode *= OffsetBase;
      hashCode += x.Side.GetHashCode();

      return hashCode;
    }
  }
}
