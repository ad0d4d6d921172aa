/*
 * Contract for per-side communication state: it receives the measurement delegate through
 * Initialize, tracks pause and stop flags per side, runs measurements, persists risk and raises
 * Disconnected.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

// ReSharper disable once CheckNamespace

namespace Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;

#region

#endregion

internal interface ICommunicationState : IHIConnectionCallbacks
{
	void Initialize(Sideable<Action<string,StrictSide>> executeMeasurement);
	event EventHandler<SideEventArgs> Disconnected;
	Sideable<bool> IsPaused { get; set; }
	Sideable<bool> IsStopped { get; set; }
	void ExecuteMeasurement(string fittingSessionId, StrictSide side);
	void PersistRisk(string fittingSessionId, StrictSide side, string risk);
}
