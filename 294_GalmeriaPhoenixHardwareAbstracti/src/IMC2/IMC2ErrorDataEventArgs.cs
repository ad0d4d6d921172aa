namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

using System;
using Himsa.IMC2.DataDefinitions;

/// <summary>
/// Class containing event args for 'ErrorData' emitted by IMC2.
/// </summary>
public class IMC2ErrorDataEventArgs : EventArgs
{
  /// <summary>
  /// Initializes a new instance of the <see cref="IMC2ErrorDataEventArgs"/> class from the <see cref="ErrorInfo"/> instance.
  /// </summary>
  /// <param name="data">The instance to initialize the event args with.</param>
  public IMC2ErrorDataEventArgs(ErrorInfo data)
  {
    // Copies the error type and text so handlers do not hold on to the ErrorInfo.
    this.ErrorType = data.ErrorType;
    this.Message = data.StatusText;
  }

  /// <summary>
  /// Gets the type of the error.
  /// </summary>
  public IMCErrorType ErrorType { get; }

  /// <summary>
  /// Gets the message.
  /// </summary>
  public string Message { get; }
}
