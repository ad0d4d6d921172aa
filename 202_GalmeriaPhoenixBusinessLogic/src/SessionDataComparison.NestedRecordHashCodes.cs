using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;

namespace Galmeria.Phoenix.BusinessLogic
{
  public static partial class SessionDataComparison
  {
    /// <summary>
    /// Combines fields by the 17/23 multiply-and-add scheme in a fixed order, so swapping two steps
    /// changes every result. A null record gives 0, which stays apart from a record whose fields
    /// are all empty; that one starts at 17.
    /// </summary>
    private static int GetHashCodeCore(this Worksheet x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // Precedence makes this (hashCode * 23 + x.Role?.GetHashCode()) ?? hashCode. When Role is
      // null the nullable sum is null and hashCode is kept as is, without the multiply. So a null
      // text field adds nothing rather than mixing in a constant. Example: starting from 17, a
      // null Role leaves 17, and a Notes hash of h then gives 17 * 23 + h = 391 + h.
      hashCode = hashCode * 23 + x.Role?.GetHashCode() ?? hashCode;

      // String hashes in .NET 8 are randomized per process. Any hash that includes text can only
      // be compared with another taken in the same process, not stored and compared later.
      hashCode = hashCode * 23 + x.Notes?.GetHashCode() ?? hashCode;

      // The products wrap silently in the default unchecked context. A checked context would make
      // large hashes throw OverflowException.
      hashCode *= 23;
      hashCode += x.Established.GetHashCode();

      hashCode *= 23;
      hashCode += x.Assessed.GetHashCode();

      hashCode *= 23;
      hashCode += x.AssessedSpecified.GetHashCode();

      hashCode *= 23;
      // Nested records are hashed through their own GetHashCodeCore overloads, so a null Needs
      // adds 0 after the multiply rather than being skipped like a null string.
      hashCode += x.Needs.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this RemoteAssistanceData x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.RemoteAssistanceId?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    /// <summary>
    /// Left is mixed in before Right, so swapping the two sides changes the hash. A null side
    /// leaves the value as it was, so left-only and right-only records with the same text hash
    /// alike.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<string> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.Right?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    private static int GetHashCodeCore(this HipcConfiguration x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // Adds one step over the seed. An empty configuration gives 17 * 23 + (hash of Properties),
      // and a null one gives 0.
      return hashCode * 23 + x.Properties.GetHashCodeCore();
    }

    private static int GetHashCodeCore(this ProgramConfiguration x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      return hashCode * 23 + x.ProgramSetups.GetHashCodeCore();
    }

    private static int GetHashCodeCore(this AutomaticAdaptationInfo x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.StartStep.GetHashCode();
      hashCode = hashCode * 23 + x.EndStep.GetHashCode();
      hashCode = hashCode * 23 + x.TimePerStep.GetHashCode();

      return hashCode;
    }

    private static int GetHashCodeCore(this TrialPeriodData x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.TrialPeriod.GetHashCode();
      hashCode = hashCode * 23 + x.ModificationDate.GetHashCode();

      return hashCode;
    }

    private static int GetHashCodeCore(this SmartSpeakerModuleData x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode *= 23;
      hashCode += x.PhysicalSide.GetHashCode();

      hashCode = hashCode * 23 + x.FittingLevel?.GetHashCode() ?? hashCode;

      hashCode *= 23;
      hashCode += x.WireLength.GetHashCode();

      hashCode *= 23;
      hashCode += x.State.GetHashCode();

      hashCode = hashCode * 23 + x.SerialNumber?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    private static int GetHashCodeCore(this MemorySession x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // Every field is mixed in, including SessionId and the dates. Two sessions with equal
      // measurements but different identity or timing never count as unchanged.
      hashCode = hashCode * 23 + x.Origin.GetHashCode();
      hashCode = hashCode * 23 + x.SessionId.GetHashCode();
      hashCode = hashCode * 23 + x.InstrumentId.GetHashCodeCore();
      hashCode = hashCode * 23 + x.StartDate.GetHashCode();
      hashCode = hashCode * 23 + x.EndDate.GetHashCode();
      hashCode = hashCode * 23 + x.Programs.GetHashCodeCore();
      hashCode = hashCode * 23 + x.SummaryAll.GetHashCodeCore();
      hashCode = hashCode * 23 + x.Summaries.GetHashCodeCore();
      hashCode = hashCode * 23 + x.Usage.GetHashCodeCore();
      hashCode = hashCode * 23 + x.VolumeControl.GetHashCodeCore();
      hashCode = hashCode * 23 + x.ConversationTracking.GetHashCodeCore();
      hashCode = hashCode * 23 + x.LastSessionOnTime.GetHashCode();

      return hashCode;
    }

    private static int GetHashCodeCore(this ProdRegsUnit x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // Each value kind of the unit is hashed in turn. A unit only counts as unchanged when all of
      // its value slots and its Name match.
      hashCode = hashCode * 23 + x.DoubleValue.GetHashCodeCore();
      hashCode = hashCode * 23 + x.MatrixDouble.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Name?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.StringValue.GetHashCodeCore();
      hashCode = hashCode * 23 + x.VectorDouble.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this HIProdRegs x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.GeneralUnits.GetHashCodeCore();

      hashCode = hashCode * 23 + x.ProgramUnits.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this PediatricAgeGroup x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // The age boundaries are hashed as separate steps. A group whose range moves, for example
      // from 0–12 months to 12–24 months, changes the hash even when its index stays the same.
      hashCode = hashCode * 23 + x.AgeGroupIndex.GetHashCode();

      hashCode = hashCode * 23 + x.LowerAgeBoundaryInMonths.GetHashCode();

      hashCode = hashCode * 23 + x.UpperAgeBoundaryInMonths.GetHashCode();

      hashCode = hashCode * 23 + x.SpatialNoiseReduction.GetHashCode();

      hashCode = hashCode * 23 + x.OsnPreferences.GetHashCodeCore();

      hashCode = hashCode * 23 + x.DnnPreferences.GetHashCodeCore();

      hashCode = hashCode * 23 + x.VolumeControl.GetHashCode();

      hashCode = hashCode * 23 + x.ProgramSwitch.GetHashCode();

      hashCode = hashCode * 23 + x.MuteFunction.GetHashCode();

      hashCode = hashCode * 23 + x.Beeps.GetHashCode();

      hashCode = hashCode * 23 + x.VisualIndicators.GetHashCode();

      return hashCode;
    }

    private static int GetHashCodeCore(this GenericDataValue x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Name?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.Path?.GetHashCode() ?? hashCode;

      hashCode *= 23;
      hashCode += x.Data.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this GenericHiData x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.ProgramData.GetHashCodeCore();

      hashCode = hashCode * 23 + x.GeneralValues.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this AudiogramSet x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.ACAudiogram.GetHashCodeCore();

      hashCode = hashCode * 23 + x.BCAudiogram.GetHashCodeCore();

      hashCode = hashCode * 23 + x.UCLAudiogram.GetHashCodeCore();

      return hashCode;
    }

    /// <summary>
    /// Dispatches on the runtime type so that each rule kind hashes its own fields. A class that
    /// derives from one listed here must be tested above its base, or it is hashed as the base.
    /// </summary>
    private static int GetHashCodeCore(this PersonalizationRule x)
    {
      if (x == null)
        return 0;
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
      // Any rule type not listed gets the fixed value 17. All such rules then hash alike whatever
      // their contents, but still differ from a null rule (0).
      return 17;
    }

    private static int GetHashCodeCore(this RealEarData x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // The modification dates are part of the hash, so re-saving a measurement with a new date
      // counts as a change even if the measured curves are the same.
      hashCode = hashCode * 23 + x.DataOriginRECD.GetHashCode();

      hashCode = hashCode * 23 + x.DataOriginREUG.GetHashCode();

      hashCode = hashCode * 23 + x.FreeFieldAngle.GetHashCode();

      hashCode = hashCode * 23 + x.MeasuredRECD.GetHashCodeCore();

      hashCode = hashCode * 23 + x.MeasuredREUG.GetHashCodeCore();

      hashCode = hashCode * 23 + x.ModificationDateRECD.GetHashCode();

      hashCode = hashCode * 23 + x.ModificationDateREUG.GetHashCode();

      hashCode = hashCode * 23 + x.RECDMeasurementSetup.GetHashCode();

      hashCode = hashCode * 23 + x.Correction.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGModificationDate.GetHashCode();

      hashCode = hashCode * 23 + x.RECDMeasurementAcousticsConfiguration.GetHashCodeCore();

      hashCode = hashCode * 23 + x.VerifitMeasuredRECD.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this AutoFitPrintData x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // The early fields use the split form of the multiply-add; the arithmetic is the same as the
      // one-line form. The whole method is order-sensitive across its long field list, so a new
      // field belongs at the end so that the order of the existing steps is kept.
      hashCode *= 23;
      hashCode += x.REAGSignalType.GetHashCode();

      hashCode *= 23;
      hashCode += x.REAGInputLevelLow.GetHashCode();

      hashCode *= 23;
      hashCode += x.REAGInputLevel.GetHashCode();

      hashCode *= 23;
      hashCode += x.REAGInputLevelHigh.GetHashCode();

      hashCode *= 23;
      hashCode += x.REAGManualInputLevelLow.GetHashCode();

      hashCode *= 23;
      hashCode += x.REAGManualInputLevel.GetHashCode();

      hashCode *= 23;
      hashCode += x.REAGManualInputLevelHigh.GetHashCode();

      hashCode = hashCode * 23 + x.MeasurementSystem?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.REAGTarget.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGTargetHigh.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGTargetLow.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGMeasuredInput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGMeasuredOutput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGMeasuredHighInput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGMeasuredHighOutput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGMeasuredLowInput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGMeasuredLowOutput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGManualMeasuredLowInput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGManualMeasuredLowOutput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGManualMeasuredInput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGManualMeasuredOutput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGManualMeasuredHighInput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGManualMeasuredHighOutput.GetHashCodeCore();

      hashCode = hashCode * 23 + x.IsManualMeasurementSelected.GetHashCode();

      hashCode = hashCode * 23 + x.IsManualMeasurementDone.GetHashCode();

      hashCode = hashCode * 23 + x.GraphResponseType.GetHashCode();

      hashCode = hashCode * 23 + x.REAGTargetResponse.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGTargetResponseHigh.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REAGTargetResponseLow.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Rationale?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.Program?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.RemSettingAntiFeedbackSystem?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.RemSettingBeamFormerPattern?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.RemSettingNoiseReductionSimple?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.RemSettingNoiseReductionComplex?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.AutoFitRemFeatures.GetHashCodeCore();

      hashCode = hashCode * 23 + x.SerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.ReceiverSerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.FamilyName?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.Style?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.FittingLevel?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.BatterySize?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.REUGMeasurement.GetHashCodeCore();

      hashCode = hashCode * 23 + x.REUGDate.GetHashCode();

      hashCode = hashCode * 23 + x.ReugSignalType?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.TubeCalibration.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Unaided.GetHashCodeCore();

      hashCode = hashCode * 23 + x.BeforeAdjustment.GetHashCodeCore();

      hashCode = hashCode * 23 + x.AfterAdjustment.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Manual.GetHashCodeCore();

      hashCode = hashCode * 23 + x.AcousticOptions.GetHashCodeCore();

      hashCode = hashCode * 23 + x.WireLength.GetHashCode();

      hashCode = hashCode * 23 + x.IsSmartSpeakerModuleSupported.GetHashCode();

      hashCode = hashCode * 23 + x.IsCustom.GetHashCode();

      hashCode = hashCode * 23 + x.SupportedNoiseSuppression.GetHashCode();

      hashCode = hashCode * 23 + x.IsDemoFlexInstrument.GetHashCode();

      return hashCode;
    }

    /// <summary>
    /// Left is hashed before Right, so data moved from one ear to the other gives a different
    /// value. A null side adds 0 after the multiply, unlike the string version, which skips the
    /// step.
    /// </summary>
    private static int GetHashCodeCore(this Sideable<Audiogram> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<InstrumentPrintData> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<StringProperty[]> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<PrintRemFeature[]> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<VerifitMeasurementSetup> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<VerifitRECD> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this Sideable<VerifitSpectrum[]> x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      hashCode = hashCode * 23 + x.Left.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Right.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this SpeechmappingPrintData x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // As in the real-ear print data, the device description fields (serial numbers, family,
      // style, battery size) are included. A device swap shows up as a change of the print data.
      hashCode *= 23;
      hashCode += x.IsManualTrimmingDone.GetHashCode();

      hashCode = hashCode * 23 + x.MeasurementSystem?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.GraphResponseType.GetHashCode();

      hashCode = hashCode * 23 + x.Rationale?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.Program?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.AutoFitRemFeatures.GetHashCodeCore();

      hashCode = hashCode * 23 + x.SerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.ReceiverSerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.FamilyName?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.Style?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.FittingLevel?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.BatterySize?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.AidedMeasurements.GetHashCodeCore();

      hashCode = hashCode * 23 + x.AidedSignalType.GetHashCode();

      hashCode = hashCode * 23 + x.AidedMeasurementDate.GetHashCode();

      // ToRemove is hashed like any other field, so marking data for removal alone counts as a
      // change.
      hashCode = hashCode * 23 + x.ToRemove.GetHashCode();

      hashCode = hashCode * 23 + x.AutoFitRationale.GetHashCodeCore();

      hashCode = hashCode * 23 + x.AcousticOptions.GetHashCodeCore();

      hashCode = hashCode * 23 + x.WireLength.GetHashCode();

      hashCode = hashCode * 23 + x.IsSmartSpeakerModuleSupported.GetHashCode();

      hashCode = hashCode * 23 + x.IsCustom.GetHashCode();

      hashCode = hashCode * 23 + x.SiiMeasurements.GetHashCodeCore();

      hashCode = hashCode * 23 + x.SupportedNoiseSuppression.GetHashCode();

      hashCode = hashCode * 23 + x.IsDemoFlexInstrument.GetHashCode();

      return hashCode;
    }

    private static int GetHashCodeCore(this ClientConsentBase x)
    {
      if (x == null)
        return 0;
      // A ConversationActivityConsent is hashed entirely by its own overload. Only other consent
      // types fall through to ConsentGiven and ConsentChanged below.
      if (x is ConversationActivityConsent)
        return ((ConversationActivityConsent)x).GetHashCodeCore();

      var hashCode = 17;

      hashCode = hashCode * 23 + x.ConsentGiven.GetHashCode();

      hashCode = hashCode * 23 + x.ConsentChanged.GetHashCode();

      return hashCode;
    }

    private static int GetHashCodeCore(this QuestionnaireElement x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // The child Questions and Elements are hashed through their collection overloads, so a
      // change anywhere in a nested questionnaire tree reaches the top-level hash.
      hashCode = hashCode * 23 + x.Id?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.Key?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.IsEnabled.GetHashCode();

      hashCode = hashCode * 23 + x.Questions.GetHashCodeCore();

      hashCode = hashCode * 23 + x.Elements.GetHashCodeCore();

      return hashCode;
    }

    private static int GetHashCodeCore(this BatteryReplacement x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // Date and Side are value fields and always take part. Only the two serial numbers may drop
      // out when null.
      hashCode *= 23;
      hashCode += x.Date.GetHashCode();

      hashCode *= 23;
      hashCode += x.Side.GetHashCode();

      hashCode = hashCode * 23 + x.InstrumentSerialNumber?.GetHashCode() ?? hashCode;

      hashCode = hashCode * 23 + x.BatterySerialNumber?.GetHashCode() ?? hashCode;

      return hashCode;
    }

    private static int GetHashCodeCore(this BlePairedDevice x)
    {
      if (x == null)
        return 0;

      var hashCode = 17;

      // The Index is included, so the same device paired at a different index counts as a
      // different entry.
      hashCode *= 23;
      hashCode += x.DeviceType.GetHashCode();

      hashCode = hashCode * 23 + x.BluetoothAddress?.GetHashCode() ?? hashCode;

      hashCode *= 23;
      hashCode += x.Index.GetHashCode();

      hashCode *= 23;
      hashCode += x.Side.GetHashCode();

      return hashCode;
    }
  }
}
