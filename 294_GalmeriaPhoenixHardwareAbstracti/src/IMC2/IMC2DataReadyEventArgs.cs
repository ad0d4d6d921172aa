namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using System;
using System.Collections.Generic;
using Himsa.IMC2.DataDefinitions;

/// <summary>
/// Class containing event args for 'DataReady' emitted by IMC2.
/// </summary>
public class IMC2DataReadyEventArgs : EventArgs
{
  /// <summary>
  /// Initializes a new instance of the <see cref="IMC2DataReadyEventArgs"/> class from the <see cref="DataReady"/> instance.
  /// </summary>
  /// <param name="data">The instance to initialize the event args with.</param>
  public IMC2DataReadyEventArgs(DataReady data)
  {
    this.Message = data.StatusText;
    this.DataType = data.Status;
    // May be null; the calibration service raises progress only when points are present.
    this.MeasurementPoints = data.Data;
    this.Side = data.Side;
    // Every new instance starts with Context Start and Status Ok; handlers change these
    // afterwards, for example to Aborted.
    this.Context = IMC2ActivityContext.Start;
    this.Status = IMC2RetParam.Ok;
  }

  /// <summary>
  /// Gets the message.
  /// </summary>
  public string Message { get; private set; }

  /// <summary>
  /// Gets the DataReadyType.
  /// </summary>
  public DataReadyType DataType { get; private set; }

  /// <summary>
  /// Gets the measurement points.
  /// </summary>
  public IEnumerable<MeasurementPoint>? MeasurementPoints { get; private set; }

  /// <summary>
  /// Gets the TSide.
  /// </summary>
  public TSide Side { get; private set; }

  /// <summary>
  /// Gets or sets the IMC2ActivityContext.
  /// </summary>
  public IMC2ActivityContext Context { get; set; }

  /// <summary>
  /// Gets or sets the IMC2RetParam.
  /// </summary>
  public IMC2RetParam Status { get; set; }
}
