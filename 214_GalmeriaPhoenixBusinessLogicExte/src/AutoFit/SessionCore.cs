/*
 * Drives one AutoFit real-ear measurement session for a fitting session. OpenSession locks both
 * chips, resets measurement state, takes the snapshots that later allow rollback, and opens a REM
 * session under a newly generated id; Connect stores the module configuration and launches the REM
 * system; Disconnect and CloseSession tear it down again. ApplyResults then decides, side by side,
 * whether measured or manually trimmed settings are kept or the instruments are restored. Session
 * changes go through write transactions, each committed before the session is reread or control
 * passes to the REM system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    using RemData = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemData;
 /// <summary>
 /// Exported as a singleton, so every caller shares this instance; all fields are readonly
 /// dependencies, and per-session state is kept in session storage.
 /// </summary>
 [Export(typeof(ISessionCore), IsSingleton = true)]
 internal class SessionCore : ISessionCore, ILoggable
 {
  /// <summary>
  /// Tool key under which the chip locks are taken; CloseSession releases only locks held under
  /// this key, so locks held by other tools stay in place.
  /// </summary>
  private const string ChipLockKey = "AutoFitManager";
  private readonly Lazy<IRealEarEngine> realEarEngine;
  private readonly Lazy<IChipLockService> chipLockService;
  private readonly Lazy<IHIConnectionManager> hiConnectionManager;
  private readonly Lazy<IQueryConstantsModel> constantsModel;
  private readonly Lazy<IMediumConnectionStorage> mediumConnectionStorage;
  private readonly Lazy<IRemSystemManager> remSystemManager;
  private readonly Lazy<IRemSessionDataAccessor> remSessionDataAccessor;
  private readonly Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor;
  private readonly Lazy<IHearingInstrumentDataAccessor> hearingInstrumentDataAccessor;
  private readonly Lazy<ISessionLifeCycleDataAccessor> sessionLifeCycleDataAccessor;
  private readonly Lazy<ISessionStorage> sessionStorage;
  private readonly Lazy<ITargetSource> targetSource;
  private readonly Lazy<IPrintCore> printCore;
  private readonly Lazy<ICalibrationCore> calibrationCore;
  private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
  private readonly Lazy<ResponseHelper> responseHelper;
  /// <summary>
  /// Built once in the constructor by wrapping the injected callback with the action queue and REM
  /// connection storage; that same wrapper is handed to every REM session opened here.
  /// </summary>
  private readonly IRemSystemCallback remSystemCallback;

  public ILogging Logging { get; private set; }

  [ImportingConstructor]
  internal SessionCore(Lazy<IRealEarEngine> realEarEngine, 
   Lazy<IChipLockService> chipLockService,
   [Instance("ServiceWrapper")] Lazy<IHIConnectionManager> hiConnectionManager,
   Lazy<IQueryConstantsModel> constantsModel, Lazy<IMediumConnectionStorage> mediumConnectionStorage, Lazy<ISessionStorage> sessionStorage, Lazy<IRemSystemManager> remSystemManager, 
   [Instance("RemSystemCallbackImplementation")] Lazy<IRemSystemCallback> remSystemCallback,
   Lazy<IRemSessionDataAccessor> remSessionDataAccessor, Lazy<IRemDeviceStateDataAccessor> remDeviceStateDataAccessor, Lazy<IHearingInstrumentDataAccessor> hearingInstrumentDataAccessor, Lazy<ISessionLifeCycleDataAccessor> sessionLifeCycleDataAccessor, Lazy<ITargetSource> targetSource, Lazy<IPrintCore> printCore, Lazy<ICalibrationCore> calibrationCore, Lazy<IMeasurementDataAccessor> measurementDataAccessor, Lazy<ResponseHelper> responseHelper, Lazy<IActionQueue> actionQueue, Lazy<IRemConnectionStorage> remConnectionStorage,
   [Instance(IsOptional = true)] ILogging<SessionCore> logging = null)
  {
   this.realEarEngine = realEarEngine;
   this.chipLockService = chipLockService;
   this.hiConnectionManager = hiConnectionManager;
   this.constantsModel = constantsModel;
   this.mediumConnectionStorage = mediumConnectionStorage;
   this.remSystemManager = remSystemManager;
   this.remSystemCallback = new RemSystemCallbackWrapper(remSystemCallback, actionQueue, remConnectionStorage);
   this.remSessionDataAccessor = remSessionDataAccessor;
   this.remDeviceStateDataAccessor = remDeviceStateDataAccessor;
   this.hearingInstrumentDataAccessor = hearingInstrumentDataAccessor;
   this.sessionLifeCycleDataAccessor = sessionLifeCycleDataAccessor;
   this.sessionStorage = sessionStorage;
   this.targetSource = targetSource;
   this.printCore = printCore;
   this.calibrationCore = calibrationCore;
   this.measurementDataAccessor = measurementDataAccessor;
   this.responseHelper = responseHelper;
   Logging = logging;
  }

  /// <summary>
  /// Returns false without changing anything when either side already has any chip lock for this
  /// session, whoever holds it; otherwise it locks both sides under ChipLockKey and returns true.
  /// </summary>
  public bool OpenSession(string fittingSessionId, RemProcedure remProcedure)
  {
   StrictSide[] sides = {StrictSide.Left, StrictSide.Right};
   if (sides.Any(side => chipLockService.Value.HasLock(fittingSessionId, side)))
   {
    this.Log().Warn("Specified sessionId='" + fittingSessionId + "' couldn't acquire the ChipLock.");
    return false;
   }

   using (ISessionDataTransaction transaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
   {
    SessionData sessionData = transaction.Session;
    foreach (StrictSide side in sides)
    {
     chipLockService.Value.AcquireLock(fittingSessionId, ChipLockKey, side);
     measurementDataAccessor.Value.AddSideToReprescribeForSpeechmapping(sessionData, side);
    }
    // The procedure must be stored before SetInitialData, which reads it back to choose the
    // AutoFit procedure whose measurements it clears.
    remDeviceStateDataAccessor.Value.SetRemProcedure(sessionData, remProcedure);

    // These snapshots keep the real-ear and print data from before the session, so ApplyResults
    // can restore them for a side whose results are discarded.
    hearingInstrumentDataAccessor.Value.CreateRealEarDataSnapshot(sessionData);
    printCore.Value.CreateInitialPrintDataSnapshot(sessionData);

    string remSessionId = Guid.NewGuid().ToString();
    remSessionDataAccessor.Value.AddRemSession(remSessionId, fittingSessionId);
    remSessionDataAccessor.Value.SetInitialDataInRemSession(sessionData);
    SetInitialData(sessionData);

    // Taken after the reset above; ApplyResults restores a side's instruments from this
    // AutoFitInit snapshot when nothing is saved, and Connect replaces it with a fresh one.
    hearingInstrumentDataAccessor.Value.CreateInstrumentsSnapshot(sessionData, SnapshotType.AutoFitInit);

    // Disconnect checks this flag to decide whether data is stored in the REM system.
    sessionLifeCycleDataAccessor.Value.SetWasAutoFitSessionDone(sessionData, true);

    targetSource.Value.SetDefaultRationale(transaction.Session, false);
    // The REM session is opened only after commit; if any earlier step throws, neither Commit nor
    // the REM open is reached.
    transaction.Commit();

    remSystemManager.Value.OpenSession(remSessionId, remSystemCallback);
   }
   return true;
  }

  /// <summary>
  /// Undoes OpenSession and Connect. Callbacks are unsubscribed only when a medium connection is
  /// still found for the session, and the REM session record is removed before the write
  /// transaction starts.
  /// </summary>
  public void CloseSession(string fittingSessionId, string remSessionId, IHIConnectionCallbacks connectionCallbacks)
  { 
   if (mediumConnectionStorage.Value.TryFindMediumConnectionId(fittingSessionId, out string mediumConnectionId))
   {
    hiConnectionManager.Value.Unsubscribe(mediumConnectionId, connectionCallbacks);
   }

   remSessionDataAccessor.Value.RemoveRemSession(remSessionId);
   using (ISessionDataTransaction transaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
   {
    sessionLifeCycleDataAccessor.Value.ClearTemporaryData(transaction.Session);
    remSystemManager.Value.CloseSession(remSessionId);

    // A side's lock is released only when this tool holds it under ChipLockKey.
    foreach (StrictSide side in new[] { StrictSide.Left, StrictSide.Right })
    {
     if (chipLockService.Value.HasLockAcquiredByTool(fittingSessionId, side, ChipLockKey))
     {
      chipLockService.Value.ReleaseLock(fittingSessionId, ChipLockKey, side);
     }
    }
    transaction.Commit();
   }
  }

  public void Connect(string fittingSessionId, string remSessionId, RemModuleConfiguration remModuleConfiguration, RemProcedure procedure, IHIConnectionCallbacks connectionCallbacks)
  {
   // Committed before the session is reread, so the following read sees the new procedure and
   // module configuration.
   using (ISessionDataTransaction transaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
   {
    remDeviceStateDataAccessor.Value.SetRemProcedure(transaction.Session, procedure);
    remSessionDataAccessor.Value.UpdateInitialDataInRemSession(transaction.Session, remModuleConfiguration.ModuleName);
    remDeviceStateDataAccessor.Value.SetRemModuleConfiguration(transaction.Session, remModuleConfiguration);
    transaction.Commit();
   }

   SessionData sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
   RemLaunchConfiguration remLaunchConfiguration = new RemLaunchConfiguration
   {
    IsStandalone = remModuleConfiguration.IsStandalone,
    RemModuleId = remModuleConfiguration.ModuleId,
    MeasurementEnvironment = AutoFitConverter.ToMeasurementEnvironment(remDeviceStateDataAccessor.Value.GetMeasurementMethod(sessionData))
   };

   // Subscribing is skipped when no medium connection is stored for the session.
   if (mediumConnectionStorage.Value.TryFindMediumConnectionId(fittingSessionId, out string mediumConnectionId))
   {
    hiConnectionManager.Value.Subscribe(mediumConnectionId, connectionCallbacks);
   }

   using (ISessionDataTransaction transaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
   {
    // Retakes the AutoFitInit snapshot and replaces the one from OpenSession, so a later rollback
    // in ApplyResults returns the instruments to their state at connect time.
    hearingInstrumentDataAccessor.Value.CreateInstrumentsSnapshot(transaction.Session, SnapshotType.AutoFitInit);
    transaction.Commit();
   }

   // The max sound level comes from the instrument key of the first selected side only; First
   // throws InvalidOperationException when no side is selected. Only the selected sides are sent
   // to the REM system.
   Sideable<InstrumentSelectionData> instrumentSelection = sessionStorage.Value.GetSessionForRead(fittingSessionId).InstrumentSelection;
   List<StrictSide> sidesInSession = instrumentSelection.StrictSides().ToList();
   HipcConfiguration instrumentKey = instrumentSelection.Value(sidesInSession.First()).InstrumentKey;

   remLaunchConfiguration.MaxSoundLevel = GetMaxSoundLevel(instrumentKey, remModuleConfiguration.MaxSPL);
   remLaunchConfiguration.Sides = sidesInSession;

   remSystemManager.Value.Connect(remSessionId, remLaunchConfiguration);
  }

  /// <summary>
  /// Data is pushed to the REM system only when OpenSession's flag is set; the connected flag is
  /// cleared by session id, outside any transaction, before the REM disconnect.
  /// </summary>
  public void Disconnect(string fittingSessionId, string remSessionId)
  {
   SessionData sessionData = sessionStorage.Value.GetSessionForRead(fittingSessionId);
   if (sessionLifeCycleDataAccessor.Value.WasAutoFitSessionDone(sessionData))
   {
    remSystemManager.Value.StoreDataInRemSystem(remSessionId);
   }

   remDeviceStateDataAccessor.Value.SetIsConnectedToRem(fittingSessionId, false);
   remSystemManager.Value.Disconnect(remSessionId);
  }

  /// <summary>
  /// Every side present in closeInfo is handled in one write transaction, and the graph callback,
  /// when given, sees the updated session before commit.
  /// </summary>
  public ApplyResults ApplyResults(string fittingSessionId, Sideable<CloseStatus> closeInfo, Action<SessionData> updateGraphsCallback)
  {
   ApplyResults applyResults = new ApplyResults { WereInstrumentsAffected = false };
   using (ISessionDataTransaction transaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
   {
    SessionData sessionData = transaction.Session;
    RemProcedure procedure = remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData);
    foreach (StrictSide side in closeInfo.StrictSides())
    {
     CloseStatus sideCloseInfo = closeInfo.Value(side);
     // saveAuto needs both the apply flag and a completed aided measurement on that side.
     bool saveAuto = sideCloseInfo.ApplyMeasurement && measurementDataAccessor.Value.IsAidedMeasurementDone(sessionData).Value(side);
     // && binds tighter than ||, so this is true when a manual apply is requested and either
     // manual trimming is done on that side or the procedure is Speechmapping, where the request
     // alone is enough.
     bool saveManual = sideCloseInfo.ApplyManualMeasurement && measurementDataAccessor.Value.IsManualTrimmingDone(sessionData).Value(side) || (sideCloseInfo.ApplyManualMeasurement && procedure == RemProcedure.Speechmapping);

     SaveToClient(sessionData, sideCloseInfo, saveAuto, saveManual, side);

     // A side that has measurements but keeps nothing is rolled back: instruments, real-ear data
     // and print data return to their snapshots.
     if (!saveManual && !saveAuto && measurementDataAccessor.Value.IsAnyMeasurementDone(sessionData, side))
     {
      hearingInstrumentDataAccessor.Value.RestoreInstrumentFromSnapshot(sessionData, side, SnapshotType.AutoFitInit);
      hearingInstrumentDataAccessor.Value.RestoreRealEarData(sessionData, side);
      printCore.Value.RestorePrintData(sessionData, side);
     }

     // Combined with |= so one affected side marks the whole result as affected.
     applyResults.WereInstrumentsAffected |= WereInstrumentsAffected(saveAuto, saveManual, measurementDataAccessor.Value.IsAnyMeasurementDone(sessionData, side));
    }

    if (updateGraphsCallback != null)
    {
     updateGraphsCallback(sessionData);
    }

    transaction.Commit();
   }
   return applyResults;
  }

  private void SetInitialData(SessionData sessionData)
  {
   // Both sides are reset here no matter which instruments are selected.
   List<StrictSide> sides = new List<StrictSide> {StrictSide.Left, StrictSide.Right};

   remDeviceStateDataAccessor.Value.SetIsConnectedToRem(sessionData.SessionId, false);
   measurementDataAccessor.Value.SetDefaultIsUnaidedMeasurementDone(sessionData);
   measurementDataAccessor.Value.SetDefaultIsAidedMeasurementDone(sessionData);
   measurementDataAccessor.Value.SetDefaultSii(sessionData, sides);

   AutoFitProcedure autoFitProcedure = AutoFitConverter.ToAutoFitProcedure(remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData));
   List<int> standardInputLevels = measurementDataAccessor.Value.GetStandardInputLevels(sessionData).ToList();
   measurementDataAccessor.Value.ClearManualMeasurement(sessionData, sides, standardInputLevels);
   measurementDataAccessor.Value.ResetManualMeasurementFlagsAndDate(sessionData, sides);

   // Automatic measurements are cleared at the standard levels plus 90, while manual ones are
   // cleared at the standard levels only; standard levels 50, 65 and 80 give 50, 65, 80 and 90.
   List<int> inputLevels = standardInputLevels.Concat(new[] {90}).ToList();
   measurementDataAccessor.Value.ClearAutomaticMeasurement(sessionData, autoFitProcedure, sides, inputLevels, false);
   calibrationCore.Value.ResetCalibrationData(sessionData);

   // Runs over every StrictSide enum value, clearing unaided data and storing the initial REUG for
   // each.
   foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
   {
    measurementDataAccessor.Value.ClearUnaided(sessionData, side, autoFitProcedure);
    InstrumentSelectionData instrumentSelectionData = sessionData.InstrumentSelection.Value(side);
    ClinicalPatient clinicalPatient = sessionData.ClientData.ClinicalPatient;
    RealEarData realEarData = clinicalPatient.RealEarData?.Value(side);
    FreeFieldAngle? freeFieldAngle = realEarData?.FreeFieldAngle;
    Spectrum measuredReug = realEarData?.MeasuredREUG;

    // The measured REUG is converted to 0° free field only when the side has an instrument
    // selection, a free-field angle of -90° or +90°, and at least one frequency. Otherwise it is
    // stored as measured, which is null when the patient has no real-ear data for that side.
    if (instrumentSelectionData != null)
    {
     if (freeFieldAngle == FreeFieldAngle.Minus90Degree || freeFieldAngle == FreeFieldAngle.Plus90Degree)
     {
      if (measuredReug != null && measuredReug.Frequencies.Any())
      {
       int ageInMonths = clinicalPatient.AgeInMonths;
       HipcConfiguration instrumentKey = instrumentSelectionData.InstrumentKey;
       // Program1's rationale is the one used for the conversion.
       string rationaleName = instrumentSelectionData.Programs[ProgramId.Program1].RationaleName;
       measuredReug = ConvertReugToFreeField0(realEarData, ageInMonths, instrumentKey, rationaleName);
      }
     }
    }

    measurementDataAccessor.Value.SetInitialReug(sessionData, measuredReug, side);
    measurementDataAccessor.Value.SetInitialReugDate(sessionData, side);
   }
  }

  private Spectrum GetMaxSoundLevel(HipcConfiguration instrumentKey, int maxSpl)
  {
   // Builds a flat spectrum, one value per one-third-octave center frequency for this instrument;
   // with maxSpl 115 and twelve frequencies it holds twelve values of 115.0.
   double[] frequencies = constantsModel.Value.GetConstant<double[]>("ASTHI.OneThirdOctaveCenterFreq", instrumentKey.ToHearingDeviceConfiguration());
   double[] values = Enumerable.Repeat((double)maxSpl, frequencies.Length).ToArray();

   return new Spectrum
   {
    Frequencies = frequencies,
    Values = values
   };
  }

  private bool WereInstrumentsAffected(bool saveAuto, bool saveManual, bool isAnyMeasurementDone)
  {
   // Reduces to saveAuto || saveManual || isAnyMeasurementDone. When nothing is saved but a
   // measurement was done, it gives true, because that side was rolled back; when nothing is saved
   // and nothing was measured, it gives false.
   return saveAuto && !saveManual || saveManual || isAnyMeasurementDone;
  }

  private void SaveToClient(SessionData sessionData, CloseStatus sideCloseInfo, bool saveAuto, bool saveManual, StrictSide side)
  {
   // Nothing is written unless at least one kind of result is kept for this side.
   if (!saveAuto && !saveManual)
    return;

   RemProcedure procedure = remDeviceStateDataAccessor.Value.GetRemProcedure(sessionData);
   // InsertionGain and Speechmapping each clear the other procedure's print data and the Verifit print
   // data before writing their own, so only the current procedure's print data remains.
   if (procedure == RemProcedure.InsertionGain)
   {
    ClearSpeechmappingPrintData(sessionData);
    ClearVerifitPrintData(sessionData);
    Dictionary<int, Spectrum> igTargets = responseHelper.Value.GetIGTargets(sessionData, side);
    Dictionary<int, Spectrum> insituTargets = responseHelper.Value.GetInSituTargets(sessionData, side);
    printCore.Value.SaveReagToPrintData(sessionData, side, igTargets, insituTargets, saveAuto, saveManual, sideCloseInfo.ApplyManualMeasurement);

    measurementDataAccessor.Value.SaveReagToRealEarData(sessionData, side, saveAuto, saveManual, sideCloseInfo.ApplyManualMeasurement);
   }

   if (procedure == RemProcedure.Speechmapping)
   {
    ClearAutofitPrintData(sessionData);
    ClearVerifitPrintData(sessionData);
    Spectrum htl = responseHelper.Value.GetHtl(sessionData, side);
    Spectrum ucl = responseHelper.Value.GetUcl(sessionData, side);
    printCore.Value.SaveSpeechmappingToPrintData(sessionData, side, htl, ucl);
   }

   // Manual results take precedence: when both apply, the instruments come from the manual
   // snapshot and the automatic branch below is skipped.
   if (saveManual)
   {
    hearingInstrumentDataAccessor.Value.RestoreInstrumentFromSnapshot(sessionData, side, SnapshotType.AfterManualMeasurement);
    // Unaided data is written only for InsertionGain.
    if(procedure == RemProcedure.InsertionGain)
     SaveUnaidedToClient(sessionData, side);
   }

   if (saveAuto && !saveManual)
   {
    hearingInstrumentDataAccessor.Value.RestoreInstrumentFromSnapshot(sessionData, side, SnapshotType.AfterAutomaticMeasurement);
    if (procedure == RemProcedure.InsertionGain)
     SaveUnaidedToClient(sessionData, side);
   }
  }
  /// <summary>
  /// When the side's unaided measurement is done, its input and output spectra are placed in a
  /// Sideable that holds only this side and written to print and real-ear data; otherwise only
  /// SetReugForPrint is called for that side.
  /// </summary>
  private void SaveUnaidedToClient(SessionData sessionData, StrictSide side)
  {
   bool unaidedMeasurementDone = measurementDataAccessor.Value.IsUnaidedMeasurementDone(sessionData).Value(side);

   if (unaidedMeasurementDone)
   {
    Sideable<RemData> remData = new Sideable<RemData>();
    MeasurementSpectrums unaided = measurementDataAccessor.Value.GetUnaided(sessionData, side, AutoFitConverter.ToAutoFitProcedure(RemProcedure.InsertionGain));
    remData.Assign(side, new RemData()
    {
     InputSpectrum = unaided.Input.Spectrum,
     OutputSpectrum = unaided.Output.Spectrum
    });
    printCore.Value.SaveReugToPrintData(sessionData, remData);
    measurementDataAccessor.Value.SaveReugToRealEarData(sessionData, remData);
   }
   else
   {
    printCore.Value.SetReugForPrint(sessionData, new[] { side });
   }
  }

  /// <summary>
  /// The result is the predicted REUG at FreeField0 after Add with the REUGD computed from the
  /// measured real-ear data; the predicted spectrum object itself is returned.
  /// </summary>
  private Spectrum ConvertReugToFreeField0(RealEarData realEarData, int ageInMonths, HipcConfiguration hipcConfiguration, string rationaleName)
  {
   Spectrum freeField0Reug = realEarEngine.Value.GetPredictedREUG(hipcConfiguration, 1080, rationaleName, FreeFieldAngle.FreeField0);
   Spectrum reugd = realEarEngine.Value.GetREUGD(hipcConfiguration, realEarData, ageInMonths, rationaleName);
   freeField0Reug.Add(reugd);
   return freeField0Reug;
  }

  /// <summary>
  /// Each clear helper sets one print-data property of the clinical patient to null.
  /// </summary>
  private void ClearSpeechmappingPrintData(SessionData sessionData)
  {
   sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData = null;
  }

  private void ClearAutofitPrintData(SessionData sessionData)
  {
   sessionData.ClientData.ClinicalPatient.AutoFitPrintData = null;
  }

  private void ClearVerifitPrintData(SessionData sessionData)
  {
   sessionData.ClientData.ClinicalPatient.VerifitPrintData = null;
  }
 }
}
