/*
 * Runs feedback path measurements on hearing instrument sides and turns their progress
 * notifications into status, remaining-time and result callbacks. StartMeasurement checks the
 * requested sides, stores the callback facade, resets the shared record storage with one
 * NotStarted record per port, and starts measuring on every side. MeasurementReceived queues each
 * notification, and the handler updates that port's record and derives a status from the remaining
 * time. When a port reaches Success, the handler fetches its FIR coefficients, converts them to dB
 * frequency responses and reports the result. StartMeasurement must run first, because the other
 * entry points use the facade it stores.
 */
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Syrora.AudiologyService.TransformationEngine;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.SoundEnvironmentUtlService;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
/// <summary>
/// Exported as a singleton under both interfaces, so the engine and callback roles share one
/// instance, one BlCallbackFacade and one record storage.
/// </summary>
[Export(typeof(IFeedbackPathAnalyzerMeasurementEngine), IsSingleton = true)]
[Export(typeof(IFeedbackPathAnalyzerMeasurementEngineCallbacks), IsSingleton = true)]
public sealed class FeedbackPathAnalyzerMeasurementEngine : IFeedbackPathAnalyzerMeasurementEngine,
IFeedbackPathAnalyzerMeasurementEngineCallbacks, ILoggable
{
private readonly IMediumConnectionStorage mediumConnectionStorage;
private readonly ITransformationEngine transformationEngine;
private readonly ISoundEnvironmentUtlService soundEnvironmentUtlService;
private readonly IGenericActionManager genericActionManager;
private readonly IVentCompensationHelper ventCompensationHelper;
/// <summary>
/// Null until StartMeasurement assigns it, so StopMeasurement and queued notifications depend on a
/// start having happened first.
/// </summary>
internal IFeedbackPathAnalyzerCallbackFacade BlCallbackFacade;
private readonly Lazy<IActionQueue> actionQueue;
/// <summary>
/// New records start at int.MaxValue so that they dominate the Max taken in
/// MeasurementReceivedCoreAsync until their port reports a real time.
/// </summary>
private const int InitialTimeLeft = int.MaxValue;
private readonly IMeasurementRecordStorage activeMeasurementsData;
public ILogging Logging {
 get; }
[ImportingConstructor]
internal FeedbackPathAnalyzerMeasurementEngine(
 Lazy<IActionQueue> actionQueue,
 IMediumConnectionStorage mediumConnectionStorage,
 ITransformationEngine transformationEngine,
 IMeasurementRecordStorage activeMeasurementsData,
 ISoundEnvironmentUtlService soundEnvironmentUtlService,
 IVentCompensationHelper ventCompensationHelper,
 [Instance("ServiceWrapper")] IGenericActionManager genericActionManager,
 [Instance(IsOptional = true)] ILogging<FeedbackPathAnalyzerMeasurementEngine> logging = null)
{
 this.actionQueue = actionQueue;
 this.mediumConnectionStorage = mediumConnectionStorage;
 this.transformationEngine = transformationEngine;
 this.soundEnvironmentUtlService = soundEnvironmentUtlService;
 this.ventCompensationHelper = ventCompensationHelper;
 this.genericActionManager = genericActionManager;
 this.activeMeasurementsData = activeMeasurementsData;
 Logging = logging;
}
/// <summary>
/// Returns without waiting; the update runs later through the action queue, keyed by the session
/// id.
/// </summary>
public void MeasurementReceived(string mediumSessionId, string port, MeasurementNoiseLevel measurementNoiseLevel, int remainingTime)
{
 actionQueue.Value.QueueAsyncAction(mediumSessionId, () => MeasurementReceivedCoreAsync(mediumSessionId, port, measurementNoiseLevel, remainingTime), nameof(MeasurementReceived));
}
public void StartMeasurement(ExportSideableDeviceDataParameters sideableDeviceData, StrictSide[] sides, MediumConnectionSession mediumSession, IFeedbackPathAnalyzerCallbackFacade callbacks)
{
 Sideable<HalDataTypes.DeviceData> sideableDeviceDataFromParameters = transformationEngine.ExportSideableDeviceData(sideableDeviceData);
 // Every side is validated before any state changes, so a missing side logs and returns with the
 // old records and facade left intact.
 foreach (StrictSide side in sides)
 {
   if (!sideableDeviceDataFromParameters.HasSide(side))
   {
     this.Log().Error(nameof(StartMeasurement)+ ": Invalid side: {0}", side);
     return;
   }
 }
 // Clears records from any earlier session; all later All and Max checks run over the whole
 // storage.
 activeMeasurementsData.ClearMeasurements();
 BlCallbackFacade = callbacks;
 FPALogging.LogSessionData(Logging, sideableDeviceData, sides);
 Sideable<string> commPorts = mediumSession.ConnectionState.Select(cs => cs.CommunicationPort);
 foreach (StrictSide side in sides)
 {
   Galmeria.Phoenix.HalDataTypes.DeviceData deviceData = sideableDeviceDataFromParameters.Value(side);
   // Used only for logging; yields null when the unit or property is absent or not a
   // VectorDoubleProperty, and SingleOrDefault throws if either name appears twice.
   VectorDoubleProperty feedbackLimit = sideableDeviceDataFromParameters?.Value(side)
                                          .ProdRegs.Units?.SingleOrDefault(unit => string.CompareOrdinal(unit.Name, "FeedbackLimit") == 0)
                                          ?.Properties?.SingleOrDefault(property => property.Name == "GainLimitFor0dBLoopgain") as VectorDoubleProperty;
   FPALogging.LogFeedbackMeasurementResult(Logging, sideableDeviceData.Id, side, "FPALoggingPreMeasurement", feedbackLimit?.Value,
     ventCompensationHelper.GetVentCompensation(deviceData.ProdRegs.Units, "Full"), ventCompensationHelper.GetVentCompensation(deviceData.ProdRegs.Units, "AppliedNonLinear"), ventCompensationHelper.GetVentCompensation(deviceData.ProdRegs.Units, "AppliedLinear"));
   // One record per port, keyed by session id and the side's communication port.
   this.activeMeasurementsData.AddMeasurement(
     mediumSession.MediumConnectionId,
     commPorts.Value(side),
     new FeedbackMeasurementRecord(MeasurementStatus.NotStarted, MeasurementNoiseLevel.Quiet, InitialTimeLeft));
 }
 BlCallbackFacade.StatusChanged(mediumSession.MediumConnectionId, MeasurementStatus.NotStarted, InitialTimeLeft);
 // Starts every side concurrently and blocks until all have finished; a failure on any side
 // surfaces here as an exception.
 Task.WhenAll(sides.Select(async side => await soundEnvironmentUtlService.StartFpaMeasurementAsync(mediumSession, side).ConfigureAwait(false))).GetAwaiter().GetResult();
}
public void StopMeasurement(string mediumSessionId)
{
 MediumConnectionSession mediumSession = mediumConnectionStorage.GetMediumConnectionForRead(mediumSessionId);
 // Only sides whose connection state is non-null and Connected are stopped.
 IEnumerable<StrictSide> connectedSides = mediumSession.ConnectionState.SidesWhere(s => s?.ConnectionStatus == InstrumentConnectionStatus.Connected);
 // Stopping and then Success are reported with time 0 whatever the stored records hold.
 BlCallbackFacade.StatusChanged(mediumSession.MediumConnectionId, MeasurementStatus.Stopping, 0);
 Task.WhenAll(connectedSides.Select(async side => await soundEnvironmentUtlService.StopFpaMeasurementAsync(mediumSession, side).ConfigureAwait(false))).GetAwaiter().GetResult();
 BlCallbackFacade.StatusChanged(mediumSession.MediumConnectionId, MeasurementStatus.Success, 0);
}
private async Task MeasurementReceivedCoreAsync(string mediumSessionId, string port, MeasurementNoiseLevel measurementNoiseLevel, int remainingTime)
{
 // The previous record is read before it is overwritten, so the transition check below compares
 // the old status with the new one.
 FeedbackMeasurementRecord previousMeasurementRecord = activeMeasurementsData.GetMeasurement(mediumSessionId, port);
 // A negative time throws here, before the update, which leaves the stored record unchanged.
 MeasurementStatus measurementStatus = GetMeasurementStatusFromRemainingTime(remainingTime);
 FeedbackMeasurementRecord actualMeasurementRecord = new FeedbackMeasurementRecord(measurementStatus, measurementNoiseLevel, remainingTime);
 activeMeasurementsData.UpdateMeasurement(mediumSessionId, port, actualMeasurementRecord);
 // Repeated notifications with the same status, for example successive InProgress updates, skip
 // this block.
 if (previousMeasurementRecord.MeasurementStatus != measurementStatus)
 {
   if (measurementStatus == MeasurementStatus.Success)
   {
     // The result is reported before unsubscribing, while the port is still in the session.
     await ReportMeasurementResultAsync(mediumSessionId, port, actualMeasurementRecord).ConfigureAwait(false);
     MediumConnectionSession mediumSession = mediumConnectionStorage.GetMediumConnectionForRead(mediumSessionId);
     // Single throws unless exactly one side has this port.
     StrictSide side = mediumSession.ConnectionState.SidesWhere(cs => cs is not null && cs.CommunicationPort == port).Single();
     if (mediumSession.ConnectionState.Value(side).ConnectionStatus == InstrumentConnectionStatus.Connected)
     {
       await soundEnvironmentUtlService.UnsubscribeFromFpaEvents(mediumSession, side).ConfigureAwait(false);
     }
   }
   // A shared status is reported only once every stored record agrees. For example, with left at
   // Success and right still InProgress, nothing is raised until right reaches 0.
   if (measurementStatus == MeasurementStatus.Failed || activeMeasurementsData.All(mRecord => mRecord.MeasurementStatus == measurementStatus))
   {
     BlCallbackFacade.StatusChanged(mediumSessionId, measurementStatus, remainingTime);
   }
 }
 // Only the largest remaining time is forwarded. For example, if one port reports 30 while the
 // other still holds int.MaxValue, nothing is sent until both ports have reported.
 if (remainingTime == activeMeasurementsData.Max(mRecord => mRecord.RemainingTime))
 {
   BlCallbackFacade.RemainingTimeChanged(mediumSessionId, remainingTime);
 }
}
private async Task ReportMeasurementResultAsync(string mediumSessionId, string port, FeedbackMeasurementRecord measurementRecord)
{
 MeasurementResult measurementResult = await GetMeasurementResultAsync(mediumSessionId, port).ConfigureAwait(false);
 measurementResult.IsFinalResult = true;
 // A Quiet noise level maps to Accepted; any other level maps to Warning.
 measurementResult.MeasurementQuality = measurementRecord.NoiseLevel == MeasurementNoiseLevel.Quiet ? MeasurementQuality.Accepted : MeasurementQuality.Warning;
 BlCallbackFacade.FeedbackPathMeasured(
   mediumSessionId,
   port,
   measurementResult,
   measurementRecord.RemainingTime);
}
private async Task<MeasurementResult> GetMeasurementResultAsync(string mediumSessionId, string port)
{
 // Asks the device at this port for its anti-feedback coefficients through the generic action
 // manager.
 IGenericActionResponse response = await genericActionManager
   .InvokeActionAsync(mediumSessionId, port, new GetAntiFeedbackCoefficientsAction()).ConfigureAwait(false);
 if (response is GetAntiFeedbackCoefficientsActionResponse getAntiFeedbackCoefficientsActionResponse)
 {
   try
   {
     return GetMeasurementResultFromFirCoefficients(getAntiFeedbackCoefficientsActionResponse.FirCoefficients);
   }
   catch (Exception exception)
   {
     // Conversion errors are logged and rethrown unchanged, so the caller sees the original
     // exception.
     this.Log().Error("GetMeasurementResultAsync: Extracting measurement result from anti feedback coefficients failed - "+exception.Message);
     throw;
   }
 }
 // Reached for any other response type, including a null response.
 throw new NotSupportedException("GetMeasurementResultAsync: Result of GetAntiFeedbackCoefficientsAction does not match the expected type of FirCoefficients");
}
/// <summary>
/// Front and rear are handled alike: each estimate is a two-row array, with the shared frequency
/// axis as row 0 and the dB response as row 1.
/// </summary>
private static MeasurementResult GetMeasurementResultFromFirCoefficients(IFirCoefficients firCoefficients)
{
 MeasurementResult measurementResult = new MeasurementResult();
 measurementResult.FirCoefficientsFront = firCoefficients.FirCoefficientsFront;
 measurementResult.FeedbackPathEstimateFront = new double[][] { FeedbackPathEstimateHelper.FastFourierTransformFrequencies, FeedbackPathEstimateHelper.CalculateFrequencyResponseDb(firCoefficients.FirCoefficientsFront) };
 measurementResult.FirCoefficientsRear = firCoefficients.FirCoefficientsRear;
 measurementResult.FeedbackPathEstimateRear = new double[][] { FeedbackPathEstimateHelper.FastFourierTransformFrequencies, FeedbackPathEstimateHelper.CalculateFrequencyResponseDb(firCoefficients.FirCoefficientsRear) };
 measurementResult.IsFinalResult = true;
 return measurementResult;
}
/// <summary>
/// Maps above 0 to InProgress and exactly 0 to Success; negative values throw.
/// </summary>
private static MeasurementStatus GetMeasurementStatusFromRemainingTime(int remainingTime)
{
 if (remainingTime > 0)
 {
   return MeasurementStatus.InProgress;
 }
 if (remainingTime == 0)
 {
   return MeasurementStatus.Success;
 }
 throw new ArgumentOutOfRangeException(nameof(remainingTime));
}
}
/// <summary>
/// Converts FIR coefficients into a magnitude response in decibels for plotting against a fixed
/// frequency axis.
/// </summary>
internal static class FeedbackPathEstimateHelper
{
public static double[] CalculateFrequencyResponseDb(double[] firCoefficients)
{
 // Applies 20·log10 to each magnitude, so 0.1 becomes -20 dB, 1 becomes 0 dB, and a zero magnitude
 // gives negative infinity.
 return CalculateFrequencyResponseLinear(firCoefficients).Select(v => Math.Log10(v) * 20).ToArray();
}
private static IEnumerable<double> CalculateFrequencyResponseLinear(double[] firCoefficients, int size = 256)
{
 // Requests a transform of length size*2 (512 by default), takes Abs of each bin and keeps the
 // first size values.
 return FeedbackPathEstimateMathLib.PaddedFastFourierTransform(firCoefficients, size * 2).Abs().Take(size).ToArray();
}
/// <summary>
/// This single static array is placed by reference into every MeasurementResult, so changing it
/// would change all results. Index i here pairs with index i of the dB row.
/// </summary>
public static readonly double[] FastFourierTransformFrequencies = { 0, 39.06, 78.13, 117.19, 156.25, 195.31, 234.38, 273.44, 312.5, 351.56, 390.63, 429.69, 468.75, 507.81, 546.88, 585.94, 625, 664.06, 703.13, 742.19, 781.25, 820.31, 859.38, 898.44, 937.5, 976.56, 1015.63, 1054.69, 1093.75, 1132.81, 1171.88, 1210.94, 1250, 1289.06, 1328.13, 1367.19, 1406.25, 1445.31, 1484.38, 1523.44, 1562.5, 1601.56, 1640.63, 1679.69, 1718.75, 1757.81, 1796.88, 1835.94, 1875, 1914.06, 1953.13, 1992.19, 2031.25, 2070.31, 2109.38, 2148.44, 2187.5, 2226.56, 2265.63, 2304.69, 2343.75, 2382.81, 2421.88, 2460.94, 2500, 2539.06, 2578.13, 2617.19, 2656.25, 2695.31, 2734.38, 2773.44, 2812.5, 2851.56, 2890.63, 2929.69, 2968.75, 3007.81, 3046.88, 3085.94, 3125, 3164.06, 3203.13, 3242.19, 3281.25, 3320.31, 3359.38, 3398.44, 3437.5, 3476.56, 3515.63, 3554.69, 3593.75, 3632.81, 3671.88, 3710.94, 3750, 3789.06, 3828.13, 3867.19, 3906.25, 3945.31, 3984.38, 4023.44, 4062.5, 4101.56, 4140.63, 4179.69, 4218.75, 4257.81, 4296.88, 4335.94, 4375, 4414.06, 4453.13, 4492.19, 4531.25, 4570.31, 4609.38, 4648.44, 4687.5, 4726.56, 4765.63, 4804.69, 4843.75, 4882.81, 4921.88, 4960.94, 5000, 5039.06, 5078.13, 5117.19, 5156.25, 5195.31, 5234.38, 5273.44, 5312.5, 5351.56, 5390.63, 5429.69, 5468.75, 5507.81, 5546.88, 5585.94, 5625, 5664.06, 5703.13, 5742.19, 5781.25, 5820.31, 5859.38, 5898.44, 5937.5, 5976.56, 6015.63, 6054.69, 6093.75, 6132.81, 6171.88, 6210.94, 6250, 6289.06, 6328.13, 6367.19, 6406.25, 6445.31, 6484.38, 6523.44, 6562.5, 6601.56, 6640.63, 6679.69, 6718.75, 6757.81, 6796.88, 6835.94, 6875, 6914.06, 6953.13, 6992.19, 7031.25, 7070.31, 7109.38, 7148.44, 7187.5, 7226.56, 7265.63, 7304.69, 7343.75, 7382.81, 7421.88, 7460.94, 7500, 7539.06, 7578.13, 7617.19, 7656.25, 7695.31, 7734.38, 7773.44, 7812.5, 7851.56, 7890.63, 7929.69, 7968.75, 8007.81, 8046.88, 8085.94, 8125, 8164.06, 8203.13, 8242.19, 8281.25, 8320.31, 8359.38, 8398.44, 8437.5, 8476.56, 8515.63, 8554.69, 8593.75, 8632.81, 8671.88, 8710.94, 8750, 8789.06, 8828.13, 8867.19, 8906.25, 8945.31, 8984.38, 9023.44, 9062.5, 9101.56, 9140.63, 9179.69, 9218.75, 9257.81, 9296.88, 9335.94, 9375, 9414.06, 9453.13, 9492.19, 9531.25, 9570.31, 9609.38, 9648.44, 9687.5, 9726.56, 9765.63, 9804.69, 9843.75, 9882.81, 9921.88, 9960.94 };
}
}
