/*
 * Declares a disposable source of separate left and right status-indicator mode streams, plus an
 * Initialize call.
 */
using System;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsStatus;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.HiIndicators;

public interface IHiIndicatorsManager : IDisposable
{
    IObservable<HIStatusIndicatorMode> LeftStatus { get; }
    IObservable<HIStatusIndicatorMode> RightStatus { get; }
    void Initialize();
}
