/*
 * Event data with one immutable flag, set by the constructor, that tells whether any instrument is
 * connected.
 */
using System;

namespace Galmeria.Phoenix.GenieViews
{
  public class InstrumentConnectionStateChangedEventArgs : EventArgs
  {
    public bool IsAnyInstrumentConnected { get; }

    public InstrumentConnectionStateChangedEventArgs(bool isAnyInstrumentConnected) => this.IsAnyInstrumentConnected = isAnyInstrumentConnected;
  }
}
