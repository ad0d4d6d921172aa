namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using System;
using System.Collections.Generic;
using System.Linq;
using Himsa.IMC2.DataDefinitions;
using Galmeria.Phoenix;
using Galmeria.Phoenix.HardwareAbstraction;

/// <summary>
/// Extension methods for converting to HIMSA types.
/// </summary>
public static class HimsaConverter
{
  /// <summary>
  /// Converts to TSide.
  /// </summary>
  /// <param name="sides">Sides.</param>
  /// <returns>Himsa TSide.</returns>
  /// <exception cref="NotSupportedException">Side not supported.</exception>
  public static TSide ToTSide(this IEnumerable<StrictSide> sides)
  {
    // Uses an existing array directly so a lazy sequence is enumerated only once.
    var sideArray = sides as StrictSide[] ?? sides.ToArray();

    // Both sides win over a single side; an empty sequence or one with neither side throws.
    if (sideArray.Contains(StrictSide.Left) && sideArray.Contains(StrictSide.Right))
    {
      return TSide.rlLR;
    }

    if (sideArray.Contains(StrictSide.Left))
    {
      return TSide.rlLeft;
    }

    if (sideArray.Contains(StrictSide.Right))
    {
      return TSide.rlRight;
    }

    throw new NotSupportedException();
  }

  /// <summary>
  /// Convert to TSide.
  /// </summary>
  /// <param name="side">Side.</param>
  /// <returns><see cref="TSide"/></returns>
  public static TSide ToTSide(this StrictSide side)
  {
    // Any value other than Right maps to left.
    return side == StrictSide.Right ? TSide.rlRight : TSide.rlLeft;
  }

  /// <summary>
  /// Converts to TMeasurementIdentification.
  /// </summary>
  /// <param name="activityType">Activity type.</param>
  /// <returns>Himsa TMeasurementIdentification.</returns>
  /// <exception cref="NotSupportedException">Side not supported.</exception>
  public static TMeasurementIdentification ToTMeasurementIdentification(this RemActivityType activityType)
  {
    return activityType switch
    {
      RemActivityType.TargetInsertionGain or RemActivityType.TargetResponse => TMeasurementIdentification.RECD,
      RemActivityType.TargetIg90 => TMeasurementIdentification.Automatic,
      // The speech and noise mappings, the SII and AutoFit's aided measurements measure the aided response in the ear,
      // as the confirmation does; AutoFit's unaided measurement the unaided response in the ear, its RECD the RECD.
      RemActivityType.Ig90Confirmation or RemActivityType.SpeechMapping or RemActivityType.SpeechMappingWithRem or RemActivityType.ierSimSpeechMapping
        or RemActivityType.NoiseMapping or RemActivityType.SpeechIntelligibilityIndex
        or RemActivityType.AutoAidedMeasurement or RemActivityType.ManualAidedMeasurement
        or RemActivityType.UnAidedMeasurement or RemActivityType.Recd => TMeasurementIdentification.RECD,
      // An equalization (AutoFit's Test and its loudspeaker Calibration) levels the reference microphone.
      RemActivityType.Reference or RemActivityType.EqualizerAlignment or RemActivityType.Test or RemActivityType.Calibration => TMeasurementIdentification.Reference,
      _ => throw new NotSupportedException(),
    };
  }

  /// <summary>
  /// Converts to TSignalType.
  /// </summary>
  /// <param name="signalType">Signal type.</param>
  /// <returns>Himsa TSignalType.</returns>
  /// <exception cref="NotSupportedException">Signal type not supported.</exception>
  public static TSignalType ToTSignalType(this SignalType signalType)
  {
    return signalType switch
    {
      // AutoFit's steps: no stimulus of the system's own (None) and the instrument's own (OnAid)
      // are of no type the system knows; its speech stimuli are speech.
      SignalType.Unknown or SignalType.Chirp or SignalType.None or SignalType.OnAid => TSignalType.Unknown,
      SignalType.Noise => TSignalType.ShapedNoise,
      SignalType.Tone => TSignalType.Tone,
      SignalType.SPEECH or SignalType.SPEECH_LP1000MAX => TSignalType.REAR_SPEECH,
      _ => throw new NotSupportedException(),
    };
  }

  /// <summary>
  /// Converts to SignalType.
  /// </summary>
  /// <param name="signalType">Signal type.</param>
  /// <returns>SignalType.</returns>
  public static SignalType ToSignalType(this TSignalType signalType)
  {
    // Chirp and Unknown both map to TSignalType.Unknown, so Unknown always comes back as Chirp.
    return signalType switch
    {
      TSignalType.ShapedNoise => SignalType.Noise,
      TSignalType.Tone => SignalType.Tone,
      var _ when signalType == TSignalType.Unknown => SignalType.Chirp,
      _ => SignalType.Unknown,
    };
  }

  /// <summary>
  /// Converts to RemErrorCategory.
  /// </summary>
  /// <param name="errorType">Error type.</param>
  /// <returns>Rem error category.</returns>
  public static RemErrorCategory ToRemErrorCategory(this IMCErrorType errorType)
  {
    return errorType switch
    {
      IMCErrorType.BadReference => RemErrorCategory.BadReference,
      IMCErrorType.TargetLimit => RemErrorCategory.TargetLimitError,
      IMCErrorType.NotEnoughTimeForRecording => RemErrorCategory.NotEnoughTimeForRecordingError,
      IMCErrorType.NSPServiceErrorBuzzTone => RemErrorCategory.NSP_ServiceErrorBuzzToneError,
      IMCErrorType.NSPSystemNotCalibrated => RemErrorCategory.NSP_SystemNotCalibratedError,
      IMCErrorType.NSPServiceErrorNoTone => RemErrorCategory.NSP_ServiceErrorNoToneError,
      IMCErrorType.EmptyResult => RemErrorCategory.EmptyResultError,
      IMCErrorType.SystemError => RemErrorCategory.SystemError,
      IMCErrorType.UnableToStartNSPMeas => RemErrorCategory.UnableToStartNSPMeas,
      IMCErrorType.NoProbeSwitch => RemErrorCategory.TransducerError,
      IMCErrorType.BadCableConfigNSPMeas => RemErrorCategory.BadCableConfigNSPMeas,
      IMCErrorType.SignalConfigError => RemErrorCategory.ExternalSpeakerNotConnectedError,
      // A request that gets no data back reports an empty result; a failed command has no category
      // of its own.
      IMCErrorType.NoDataError => RemErrorCategory.EmptyResultError,
      IMCErrorType.IMC2CustomCommandError or IMCErrorType.IMC2InitialImcError => RemErrorCategory.Other,
      _ => throw new NotSupportedException(),
    };
  }

  /// <summary>
  /// Converts to RemActivityStatus.
  /// </summary>
  /// <param name="activityContext">Activity context.</param>
  /// <returns>Rem activity status.</returns>
  public static RemActivityStatus ToRemActivityStatus(this IMC2ActivityContext activityContext)
  {
    return activityContext switch
    {
      IMC2ActivityContext.Start => RemActivityStatus.Running,
      IMC2ActivityContext.Stop => RemActivityStatus.Completed,
      _ => throw new NotSupportedException(),
    };
  }

  public static SubSystemPrepareSystem ToSubSystemPrepareSystemObject(this MeasurementEnvironment environment)
  {
    return environment switch
    {
      // AutoFit's room and anechoic chamber are the loudspeaker's sound field, as the sound booth.
      MeasurementEnvironment.SoundBooth or MeasurementEnvironment.Room or MeasurementEnvironment.AnechoicChamber => SubSystemPrepareSystem.prsFreeField,
      MeasurementEnvironment.Ear => SubSystemPrepareSystem.prsEarClosed,
      _ => throw new NotSupportedException(),
    };
  }

  /// <summary>
  /// Frequencies and Values are read by the same index, so Values must be at least as long as
  /// Frequencies. Frequencies are cast to int, which drops any fractional part, so 1000.7 becomes
  /// 1000.
  /// </summary>
  public static TargetCurve ToTargetCurve(this RemTarget remTarget, RemActivityType remActivityType, string rationale, int curveIndex)
  {
    var targetPoints = new TargetPoint[remTarget.Spectrum.Frequencies.Length];
    for (var index = 0; index < targetPoints.Length; index++)
    {
      targetPoints[index] = new TargetPoint()
      {
        Frequency = (int)remTarget.Spectrum.Frequencies[index],
        Stimulus = (decimal)remTarget.InputLevel,
      };

      var targetValue = (decimal)remTarget.Spectrum.Values[index];
      // Only insertion gain and response targets are supported; each point fills only the field
      // for its activity type.
      switch (remActivityType)
      {
        case RemActivityType.TargetInsertionGain:
          targetPoints[index].InsertionGain = targetValue;
          break;
        case RemActivityType.TargetResponse:
          targetPoints[index].Response = targetValue;
          break;
        default:
          throw new ArgumentException($"Unsupported activity type: {remActivityType}", nameof(remActivityType));
      }
    }

    return new TargetCurve()
    {
      TargetConditions = new TargetConditions()
      {
        CurveIndex = curveIndex,
        Side = remTarget.Side.ToTSide(),
        CalculationRule = HimsaConverter.RationaleToFittingRule(rationale),
        CurveTypeCode = remActivityType.ToCurveTypeCodeForTarget(),
      },
      TargetPoints = targetPoints,
    };
  }

  /// <summary>
  /// Both short names and fully qualified rationale names are accepted; an unknown or unmatched
  /// rationale gives cfUndefined rather than throwing.
  /// </summary>
  public static TFittingRule RationaleToFittingRule(string rationale)
  {
    return rationale switch
    {
      "NAL_NL1" or "FVM.FittingRationale.NALNL1" => TFittingRule.cfNL1,
      "NAL_NL2" or "FVM.FittingRationale.NALNL2" => TFittingRule.cfNL2,
      "DSLv5" or "DSLv5Paed" or "FVM.FittingRationale.DSL50aAdult" or "FVM.FittingRationale.DSL50aPaed" => TFittingRule.cfDSLi,
      _ => TFittingRule.cfUndefined,
    };
  }

  private static TCurveTypeCode ToCurveTypeCodeForTarget(this RemActivityType remActivityType)
  {
    // Insertion-gain targets use the RECD curve type code, matching ToTMeasurementIdentification.
    if (remActivityType == RemActivityType.TargetInsertionGain)
    {
      return TCurveTypeCode.RECD;
    }

    if (remActivityType == RemActivityType.TargetResponse)
    {
      return TCurveTypeCode.Response;
    }

    throw new NotSupportedException($"Unsupported RemActivityType: {remActivityType}");
  }
}
