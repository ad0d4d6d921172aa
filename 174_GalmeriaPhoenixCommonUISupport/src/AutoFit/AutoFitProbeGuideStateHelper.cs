/*
 * Keeps the probe guide's per-side measurement display state and moves it through simulated,
 * ready, measuring, lag-detected and stopped states in response to lifecycle and measurement
 * callbacks. OnInitialize creates one ProbeGuideMeasurementData per session side. OnActivate later
 * supplies the connected sides, calibrated sides and distance threshold that the shared fields
 * hold for the later transitions. SideBeingMeasured marks the one side currently being measured.
 * Starting a measurement sets it and blocks the opposite side. Stopping logs the placement result,
 * re-enables both sides and clears it. Deactivation, REM state changes and REM errors clear it
 * too.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
	public class AutoFitProbeGuideStateHelper : NotifyPropertyChanged
	{
		private System.Lazy<IAutoFitUsageLogging> usageLogging;

		private IViewModelSupport viewModelSupport;

		/// <summary>
		/// Set by OnActivate and copied into each side's TresholdDistance.
		/// </summary>
		private double threshold;

		private StrictSide[] sidesConnected = Array.Empty<StrictSide>();

		private StrictSide[] calibratedSides = Array.Empty<StrictSide>();

		public Sideable<ProbeGuideMeasurementData> ProbeGuideMeasurementData
		{
			get
			{
				return GetBackingValue<Sideable<ProbeGuideMeasurementData>>("ProbeGuideMeasurementData");
			}
			set
			{
				SetBackingValue(value, "ProbeGuideMeasurementData");
			}
		}

		public StrictSide? SideBeingMeasured
		{
			get
			{
				return GetBackingValue<StrictSide?>("SideBeingMeasured");
			}
			private set
			{
				SetBackingValue(value, "SideBeingMeasured");
			}
		}

		/// <summary>
		/// Null when no side is being measured; otherwise the data for that side.
		/// </summary>
		private ProbeGuideMeasurementData SideBeingMeasuredData
		{
			get
			{
				if (!SideBeingMeasured.HasValue)
				{
					return null;
				}
				return ProbeGuideMeasurementData.Value(SideBeingMeasured.Value);
			}
		}

		public AutoFitProbeGuideStateHelper(System.Lazy<IAutoFitUsageLogging> autoFitUsageLogging, IViewModelSupport vmSupport)
		{
			viewModelSupport = vmSupport;
			usageLogging = autoFitUsageLogging;
		}

		public void OnInitialize(StrictSide[] sidesInSession, StrictSide[] calibrationAvailable)
		{
			calibratedSides = calibrationAvailable;
			CreateSidesData(sidesInSession);
		}

		/// <summary>
		/// Stores both sides' values before simulating them, so a later OnActivate, which restores
		/// values, can bring them back.
		/// </summary>
		public void OnProbeGuideOpen()
		{
			ToSimulation(Side.Both, storeValueToRestore: true);
		}

		/// <summary>
		/// Expects OnInitialize to have created the side data, since it iterates it to push the new
		/// threshold.
		/// </summary>
		public void OnActivate(StrictSide[] sidesConnected, StrictSide[] calibrationAvailable, double threshold)
		{
			this.sidesConnected = sidesConnected;
			calibratedSides = calibrationAvailable;
			this.threshold = threshold;
			foreach (ProbeGuideMeasurementData item in ProbeGuideMeasurementData.AsEnumerable())
			{
				item.TresholdDistance = this.threshold;
			}
			ToBeforeMeasurement(sidesConnected.ToSide(), restoreValue: true);
		}

		public void OnDeactivate()
		{
			SideBeingMeasured = null;
		}

		/// <summary>
		/// A lost connection simulates both sides without storing values. A reconnect re-evaluates
		/// the sides against the last known connected sides. In every case any measurement in
		/// progress is abandoned.
		/// </summary>
		public void OnRemStateChanged(ProbeGuideRemState state)
		{
			switch (state)
			{
			case ProbeGuideRemState.ConnectionLost:
				ToSimulation(Side.Both);
				break;
			case ProbeGuideRemState.Connected:
				ToBeforeMeasurement(sidesConnected.ToSide());
				break;
			}
			SideBeingMeasured = null;
		}

		public void OnRemError()
		{
			SideBeingMeasured = null;
		}

		/// <summary>
		/// Sides that drop out are simulated with their values stored. For example, going from Both
		/// to Left simulates Right, and going to None simulates Both, because Flip maps None to
		/// Both. If the new set is Both, nothing is simulated. The connected sides are updated
		/// before the optional return to the ready state.
		/// </summary>
		public void OnHiConnectionChanged(ConnectedSidesChangedEvent e, bool isProbeGuideReady)
		{
			Side Flip(Side side)
			{
				return side switch
				{
					Side.Both => Side.Both, 
					Side.None => Side.Both, 
					Side.Right => Side.Left, 
					_ => Side.Right, 
				};
			}
			Side arg = e.NewSides?.ToSide() ?? Side.None;
			Side self = sidesConnected?.ToSide() ?? Side.None;
			if (arg != self && arg != Side.Both)
			{
				ToSimulation(Flip(arg), storeValueToRestore: true);
			}
			sidesConnected = arg.ToStrictSides().ToArray();
			if (isProbeGuideReady && arg != Side.None)
			{
				ToBeforeMeasurement(arg, restoreValue: true);
			}
		}

		public void OnStartedMeasurement(StrictSide side)
		{
			ToMeasuring(side);
		}

		/// <summary>
		/// Readings that arrive when no side is being measured are ignored. A reading also clears
		/// any earlier lag flag.
		/// </summary>
		public void OnValueReceived(double? distance, bool isCorrect)
		{
			if (SideBeingMeasured.HasValue)
			{
				SideBeingMeasuredData.UpdateValue(distance, isCorrect);
				SideBeingMeasuredData.IsLagDetected = false;
				SideBeingMeasuredData.AnyMeasurementTaken = true;
			}
		}

		public void OnLagDetected()
		{
			ToLagDetected();
		}

		public void OnStoppedMeasurement(bool isFaulted)
		{
			ToStopped(isFaulted);
		}

		/// <summary>
		/// A side is simulated if it is not connected or not calibrated. For example, with Both
		/// connected and only Left calibrated, Right is simulated and cannot be measured. Only
		/// non-simulated sides may restore a stored value. AnyMeasurementTaken then reflects
		/// whether a real value remains.
		/// </summary>
		private void ToBeforeMeasurement(Side connectedSides, bool restoreValue = false)
		{
			foreach (ProbeGuideMeasurementData probeGuideMeasurementData in ProbeGuideMeasurementData.AsEnumerable())
			{
				bool isSimulated = !connectedSides.ToStrictSides().Contains(probeGuideMeasurementData.Side) || !calibratedSides.Contains(probeGuideMeasurementData.Side);
				probeGuideMeasurementData.IsSimulated = isSimulated;
				probeGuideMeasurementData.CanBeMeasured = !isSimulated;
				if (restoreValue && !isSimulated)
				{
					probeGuideMeasurementData.RestoreIfPossible();
				}
				else
				{
					probeGuideMeasurementData.UpdateValue(null, isPlacementCorrect: false); // a cleared reading (ProbeGuideMeasurementData takes no forceUpdate)
				}
				probeGuideMeasurementData.AnyMeasurementTaken = probeGuideMeasurementData.RealValue.HasValue;
				probeGuideMeasurementData.IsBeingMeasured = false;
			}
		}

		/// <summary>
		/// With storeValueToRestore set, the current value is kept before it is cleared, so
		/// ToBeforeMeasurement can restore it later.
		/// </summary>
		private void ToSimulation(Side sides, bool storeValueToRestore = false)
		{
			foreach (StrictSide strictSide in sides.ToStrictSides().AsEnumerable())
			{
				ProbeGuideMeasurementData result = ProbeGuideMeasurementData.Value(strictSide);
				if (result != null)
				{
					if (storeValueToRestore)
					{
						result.KeepToRestore();
					}
					result.IsBeingMeasured = false;
					result.UpdateValue(null, isPlacementCorrect: false); // a cleared reading
					result.AnyMeasurementTaken = false;
					result.IsLagDetected = false;
					result.IsSimulated = true;
				}
			}
		}

		/// <summary>
		/// The side must have data in the session, because its data is dereferenced without a null
		/// check. The opposite side is also blocked until the measurement stops.
		/// </summary>
		private void ToMeasuring(StrictSide side)
		{
			SideBeingMeasured = side;
			ProbeGuideMeasurementData probeGuideMeasurementData = SideBeingMeasuredData;
			probeGuideMeasurementData.IsBeingMeasured = true;
			probeGuideMeasurementData.CanBeMeasured = false;
			probeGuideMeasurementData.UpdateValue(null, isPlacementCorrect: false); // a cleared reading
			StrictSide strictSide = SideBeingMeasured.Value.Flip();
			ProbeGuideMeasurementData other = ProbeGuideMeasurementData.Value(strictSide);
			if (other != null)
			{
				other.CanBeMeasured = false;
			}
		}

		/// <summary>
		/// Does nothing when no side is being measured. A reading with lag detected, or with no
		/// real value, is discarded. Both sides are re-enabled, and the result is logged before
		/// SideBeingMeasured is cleared, because LogResult uses this side's data.
		/// </summary>
		private void ToStopped(bool isFaulted)
		{
			ProbeGuideMeasurementData arg = SideBeingMeasuredData;
			if (arg != null)
			{
				if (arg.IsLagDetected || !arg.RealValue.HasValue)
				{
					arg.UpdateValue(null, isPlacementCorrect: false); // a cleared reading (ProbeGuideMeasurementData takes no forceUpdate)
					arg.AnyMeasurementTaken = false;
					arg.IsLagDetected = false;
				}
				arg.IsBeingMeasured = false;
				arg.CanBeMeasured = true;
				StrictSide strictSide = SideBeingMeasured.Value.Flip();
				ProbeGuideMeasurementData probeGuideMeasurementData = ProbeGuideMeasurementData.Value(strictSide);
				if (probeGuideMeasurementData != null)
				{
					probeGuideMeasurementData.CanBeMeasured = true;
				}
				LogResult(arg, isFaulted);
				SideBeingMeasured = null;
			}
		}

		/// <summary>
		/// Expects a side to be under measurement, because its data is dereferenced directly.
		/// </summary>
		private void ToLagDetected()
		{
			ProbeGuideMeasurementData probeGuideMeasurementData = SideBeingMeasuredData;
			probeGuideMeasurementData.UpdateValue(null, isPlacementCorrect: false); // a cleared reading (ProbeGuideMeasurementData takes no forceUpdate)
			probeGuideMeasurementData.IsLagDetected = true;
		}

		/// <summary>
		/// Runs only once, because existing data is kept. Every side starts simulated. The setter
		/// fired while the Sideable was still empty, so a second notification is raised after it
		/// has been filled.
		/// </summary>
		private void CreateSidesData(StrictSide[] sidesInSession)
		{
			if (ProbeGuideMeasurementData != null)
			{
				return;
			}
			ProbeGuideMeasurementData = new Sideable<ProbeGuideMeasurementData>();
			foreach (StrictSide strictSide in sidesInSession)
			{
				ProbeGuideMeasurementData value = CreateInitialSideState(strictSide);
				value.IsSimulated = true;
				ProbeGuideMeasurementData.Assign(strictSide, value);
			}
			RaisePropertyChanged("ProbeGuideMeasurementData", "CreateSidesData");
		}

		private ProbeGuideMeasurementData CreateInitialSideState(StrictSide side)
		{
			return new ProbeGuideMeasurementData(viewModelSupport)
			{
				TresholdDistance = threshold,
				CanBeMeasured = true,
				Side = side
			};
		}

		/// <summary>
		/// Error takes priority over everything else, then a missing real value gives
		/// ProbePositionUnknown; otherwise the placement flag decides between correct and
		/// incorrect.
		/// </summary>
		private void LogResult(ProbeGuideMeasurementData measurementData, bool isFaulted)
		{
			ProbeTubePlacementResult result;
			if (isFaulted)
			{
				result = ProbeTubePlacementResult.Error;
			}
			else if (!measurementData.RealValue.HasValue)
			{
				result = ProbeTubePlacementResult.ProbePositionUnknown;
			}
			else
			{
				result = (measurementData.IsPlacementCorrect ? ProbeTubePlacementResult.CorrectPlacement : ProbeTubePlacementResult.IncorrectPlacement);
			}
			usageLogging.Value.LogAutoFitProbeTubePlacement(result, measurementData.Side);
		}
	}
}
