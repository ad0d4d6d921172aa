/*
 * Starts and stops probe tube calibration through an IIMCControlClient and relays its end events
 * to the handlers given at construction. When a both-sides start is refused as Busy, it calibrates
 * the right side and then the left, swapping the client's end-event handler between a per-side
 * handler and the normal one. The isBothActive wrapper is shared state: StartTubeCalibration sets
 * it and StopTubeCalibration clears it, which tells the per-side handler whether to go on to the
 * left side.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using System;
using Himsa.IMC2.DataDefinitions;

/// <summary>
/// Encapsulates logic for tube calibration.
/// </summary>
public class IMC2CalibrationService
{
  private readonly IIMCControlClient imcClient;
  /// <summary>
  /// Held by reference with the caller and set only while a right-then-left sequence is running.
  /// </summary>
  private readonly ValueWrapper<bool> isBothActive;
  private readonly EventHandler<IMC2DataReadyEventArgs>? progressing;
  private readonly EventHandler<IMC2DataReadyEventArgs>? tubeCalibrationEnded;

  /// <summary>
  /// Initializes a new instance of the <see cref="IMC2CalibrationService"/> class.
  /// </summary>
  /// <param name="client"><see cref="IIMCControlClient"/></param>
  /// <param name="isBothActive"><see cref="ValueWrapper{T}"/>bool value.</param>
  /// <param name="tubeCalibrationEnded"><see cref="EventHandler{TEventArgs}"/> of type <see cref="IMC2DataReadyEventArgs"/>.</param>
  /// <param name="progressing"><see cref="EventHandler{TEventArgs}"/> of type <see cref="IMC2DataReadyEventArgs"/>.</param>
  public IMC2CalibrationService(IIMCControlClient client, ValueWrapper<bool> isBothActive, EventHandler<IMC2DataReadyEventArgs>? tubeCalibrationEnded, EventHandler<IMC2DataReadyEventArgs>? progressing)
  {
    this.imcClient = client;
    this.isBothActive = isBothActive;
    this.tubeCalibrationEnded = tubeCalibrationEnded;
    this.progressing = progressing;
  }

  /// <summary>
  /// Starts tube calibration.
  /// </summary>
  /// <param name="side">Tube <see cref="TSide"/>.</param>
  /// <returns>IMC2Ret parameter.</returns>
  public IMC2RetParam StartTubeCalibration(TSide side)
  {
    // Removing both handlers before adding one leaves exactly one subscription, so neither
    // repeated starts nor an earlier split sequence can double the end event. Removing a handler
    // that isn't attached does nothing.
    this.imcClient.TubeCalibrationEnded -= this.OnSideTubeCalibrationEnded;
    this.imcClient.TubeCalibrationEnded -= this.OnTubeCalibrationEnded;
    this.imcClient.TubeCalibrationEnded += this.OnTubeCalibrationEnded;

    ProbeCalibration par = default;
    par.Side = side;
    par.UIStatus = ShowMode.ShowNothing;

    var result = this.imcClient.StartTubeCalibration(par);

    if (result != IMC2RetParam.Busy)
    {
      return result;
    }

    // Only a Busy reply to a both-sides request falls through to the split sequence; for example,
    // Busy for rlLeft is returned as it is.
    if (side != TSide.rlLR)
    {
      return result;
    }

    // The right side runs first, and its end event goes to OnSideTubeCalibrationEnded, which then
    // starts the left side.
    this.imcClient.TubeCalibrationEnded -= this.OnTubeCalibrationEnded;
    this.imcClient.TubeCalibrationEnded += this.OnSideTubeCalibrationEnded;
    this.isBothActive.Value = true;

    par.Side = TSide.rlRight;
    return this.imcClient.StartTubeCalibration(par);
  }

  /// <summary>
  /// Stops tube calibration.
  /// </summary>
  /// <returns>IMC2Ret parameter.</returns>
  public IMC2RetParam StopTubeCalibration()
  {
    this.isBothActive.Value = false;
    return this.imcClient.StopMeasurement(StopMeasurementParameter.StopTubeCalibration);
  }

  /// <summary>
  /// Subscribe to events.
  /// </summary>
  public void Subscribe()
  {
    this.imcClient.TubeCalibrationEnded += this.OnTubeCalibrationEnded;
  }

  /// <summary>
  /// Unsubscribe to events.
  /// </summary>
  public void Unsubscribe()
  {
    this.imcClient.TubeCalibrationEnded -= this.OnTubeCalibrationEnded;
    this.imcClient.TubeCalibrationEnded -= this.OnSideTubeCalibrationEnded;
  }

  private void OnTubeCalibrationEnded(object? sender, IMC2DataReadyEventArgs eventArgs)
  {
    this.SendPossibleProgressData(eventArgs);

    tubeCalibrationEnded?.Invoke(this, eventArgs);
  }

  /// <summary>
  /// Runs once per split sequence and swaps itself back out, so the left side's end goes to
  /// OnTubeCalibrationEnded. If the sequence was stopped, the right side's end is reported;
  /// otherwise the left side is started, and a start that isn't Ok is reported as Aborted in the
  /// same event args.
  /// </summary>
  private void OnSideTubeCalibrationEnded(object? sender, IMC2DataReadyEventArgs eventArgs)
  {
    this.imcClient.TubeCalibrationEnded -= this.OnSideTubeCalibrationEnded;
    this.imcClient.TubeCalibrationEnded += this.OnTubeCalibrationEnded;

    if (!this.isBothActive.Value && this.tubeCalibrationEnded != null)
    {
      this.tubeCalibrationEnded(this, eventArgs);
    }
    else
    {
      ProbeCalibration par = default;
      par.Side = TSide.rlLeft;
      par.UIStatus = ShowMode.ShowNothing;
      if (this.imcClient.StartTubeCalibration(par) != IMC2RetParam.Ok && this.tubeCalibrationEnded != null)
      {
        eventArgs.Status = IMC2RetParam.Aborted;
        this.tubeCalibrationEnded(this, eventArgs);
      }
    }
  }

  /// <summary>
  /// Progress is sent only when the end event carries measurement points.
  /// </summary>
  private void SendPossibleProgressData(IMC2DataReadyEventArgs eventArgs)
  {
    if (eventArgs.MeasurementPoints != null)
    {
      this.progressing?.Invoke(this, eventArgs);
    }
  }
}
