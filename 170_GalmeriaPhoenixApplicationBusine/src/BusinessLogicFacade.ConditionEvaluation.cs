/*
 * Decides yes/no hearing-instrument capability questions for the current fitting session, one
 * condition class per question, each exported as an ICondition with IsSingleton set. Each
 * condition reads the session id from Context, asks an injected manager (instrument selection,
 * trimmers, feedback measurement, session, CROS or the programmer manager) for data, and reduces
 * it to a bool in IsTrue or IsVariantValid. Most conditions also register, in
 * WhenToInvalidateThisCondition, the events after which a previously computed answer no longer
 * holds. Several conditions accept an optional payload that replaces the session's instrument
 * snapshot with caller-supplied instruments. Analyzer rule CA1822 (mark members as static) is
 * disabled for the whole file.
 */
#pragma warning disable CA1822

using System;
using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

#region Condition Definitions

/// <summary>
/// True when the feature toggle is on and at least one instrument in the payload or session
/// selection is generation 7.1 or later.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
public class IsFeedbackMeasurementInRemoteFittingSupportedCondition: ConditionBase
{
	private readonly IInstrumentSelectionManager instrumentSelectionManager;
	private readonly IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration;

	[ImportingConstructor]
	public IsFeedbackMeasurementInRemoteFittingSupportedCondition(
		ConditionSupport conditionSupport,
		IInstrumentSelectionManager instrumentSelectionManager,
		IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration)
		: base(conditionSupport)
	{
		this.instrumentSelectionManager = instrumentSelectionManager;
		this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
	}

	public override string Id => "IsFeedbackMeasurementInRemoteFittingSupported";

	protected override bool IsTrue(object? payload)
	{
		// The toggle is checked before any session or instrument lookup, so a disabled feature
		// returns false even with no session open.
		if (!queryFeatureTogglesConfiguration.IsEnabled(FeatureName.UseFeedbackMeasurementInRemoteFitting))
		{
			// Then we don't want to show feedback measurements in the FittingWizard, no matter the instrument generation in question.
			return false;
		}

		var fittingSessionId = this.Context.Invoke().FittingSessionId;

		if (string.IsNullOrEmpty(fittingSessionId))
		{
			return false;
		}

		// A Sideable payload lets a caller evaluate instruments that are not yet the session's
		// selection; any other payload type, including null, falls back to the stored snapshot.
		var instruments = payload as Sideable<InstrumentKey> ?? instrumentSelectionManager.GetInstrumentSelectionSnapshot(fittingSessionId);

		// Any() means one qualifying side is enough; for example, left generation 7.0 and right
		// 7.1 gives true.
		return instruments is not null
			&& instruments.AsEnumerable().Any(instr => instr.IsGenerationOrLater(new Version(7, 1)));
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		// The context is read inside the lambda, so the event's session id is compared with the
		// session that is current when the event fires, not when the trigger was registered.
		IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

/// <summary>
/// True when the instruments expose a usable call-control switch, either the local-control one or
/// the end-user tap one.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class IsCallControlSupportedCondition : ConditionBase
{
	public ITrimmerManager TrimmerManager { get; }

	/// <summary>
	/// Both paths use a wildcard for Side, so the query may return one path per side.
	/// </summary>
	private const string TrimmerPathCallControlEnable = "SystemPart=HearingInstrument\\Side=*\\Unit=LocalControl\\Name=CallControlOnOff";
	private const string TrimmerPathTapCallControlEnable = "SystemPart=HearingInstrument\\Side=*\\Unit=EndUserSettings\\Name=TapCallControlOnOff";

	[ImportingConstructor]
	public IsCallControlSupportedCondition(
		ConditionSupport conditionSupport,
		ITrimmerManager trimmerManager)
		: base(conditionSupport)
	{
		TrimmerManager = trimmerManager;
	}

	public override string Id => "IsCallControlSupported";

	protected override bool IsTrue(object? payload)
	{
		// Without a session id neither trimmer query runs and the result is false.
		var fittingSessionId = Context.Invoke().FittingSessionId;

		if (!string.IsNullOrEmpty(fittingSessionId))
		{
			var trimmerPathsCallEnableOnOff = TrimmerManager.QueryTrimmerPaths(fittingSessionId, TrimmerPathCallControlEnable);
			// GetTrimmers is only called when the query found paths; otherwise null is passed on,
			// which HasAnyValidTrimmer treats as not supported.
			var callControlTrimmers = trimmerPathsCallEnableOnOff.Any() ? TrimmerManager.GetTrimmers(fittingSessionId, trimmerPathsCallEnableOnOff) : null;

			if (HasAnyValidTrimmer(callControlTrimmers))
			{
				return true;
			}

			// The tap-control trimmer is only queried when the local-control trimmer is absent or
			// not selectable.
			var trimmerPathsTapCallEnableOnOff = TrimmerManager.QueryTrimmerPaths(fittingSessionId, TrimmerPathTapCallControlEnable);
			var tapControlTrimmers = trimmerPathsTapCallEnableOnOff.Any() ? TrimmerManager.GetTrimmers(fittingSessionId, trimmerPathsTapCallEnableOnOff) : null;

			return HasAnyValidTrimmer(tapControlTrimmers);
		}

		return false;
	}

	/// <summary>
	/// Only the first trimmer is inspected, and it must offer at least two possible values; for
	/// example, an on/off switch with 2 values counts, while a trimmer with 1 value or no
	/// PossibleValues (treated as 0) does not.
	/// </summary>
	private static bool HasAnyValidTrimmer(Trimmer[]? callControlTrimmers)
	{
		return callControlTrimmers is not null &&
			callControlTrimmers.Any() &&
			(callControlTrimmers[0].PossibleValues?.Length ?? 0) >= 2;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

/// <summary>
/// True when the Program1 anti-feedback switch trimmer offers more than two possible values;
/// HasSmartFeedbackCanceller derives from this class and reuses its IsTrue and invalidation
/// triggers.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal class HasHybridFeedbackCanceller : ConditionBase
{
	public ITrimmerManager TrimmerManager { get; }

	private const string TrimmerPathSmartMeasureEnable = "SystemPart=HearingInstrument\\Side=*\\ProgramSlot=Program1\\Unit=AntiFeedback\\Name=AntiFeedbackFMSwitch";

	[ImportingConstructor]
	public HasHybridFeedbackCanceller(
		ConditionSupport conditionSupport,
		ITrimmerManager trimmerManager)
		: base(conditionSupport)
	{
		TrimmerManager = trimmerManager;
	}

	/// <summary>
	/// The Id is built with nameof, so renaming the class also changes this Id.
	/// </summary>
	public override string Id => nameof(HasHybridFeedbackCanceller);

	protected override bool IsTrue(object? payload)
	{
		var fittingSessionId = Context.Invoke().FittingSessionId;

		if (!string.IsNullOrEmpty(fittingSessionId))
		{
			var trimmerPathsSmartMeasureOnOff = TrimmerManager.QueryTrimmerPaths(fittingSessionId, TrimmerPathSmartMeasureEnable);
			var smartMeasureTrimmers = trimmerPathsSmartMeasureOnOff.Any() ? TrimmerManager.GetTrimmers(fittingSessionId, trimmerPathsSmartMeasureOnOff) : null;

			// The threshold is strictly greater than two: a trimmer with 2 possible values gives
			// false and one with 3 gives true; a null first element or null PossibleValues makes
			// the lifted comparison false.
			return smartMeasureTrimmers is not null && smartMeasureTrimmers.Any() && smartMeasureTrimmers[0]?.PossibleValues?.Length > 2;
		}

		return false;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

/// <summary>
/// Adds a generation requirement to the inherited switch check and keeps the base class's
/// invalidation triggers, since it does not override WhenToInvalidateThisCondition.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class HasSmartFeedbackCanceller : HasHybridFeedbackCanceller
{
	private readonly IInstrumentSelectionManager instrumentSelectionManager;

	[ImportingConstructor]
	public HasSmartFeedbackCanceller(
		ConditionSupport conditionSupport,
		ITrimmerManager trimmerManager,
		IInstrumentSelectionManager instrumentSelectionManager)
		: base(conditionSupport, trimmerManager)
	{
		this.instrumentSelectionManager = instrumentSelectionManager;
	}

	public override string Id => nameof(HasSmartFeedbackCanceller);

	protected override bool IsTrue(object? payload)
	{
		var fittingSessionId = Context.Invoke().FittingSessionId;
		var instrumentSelection = instrumentSelectionManager.GetInstrumentSelectionSnapshot(fittingSessionId);

		// An empty selection returns false before the base trimmer check runs.
		if (instrumentSelection.Any())
		{
			// Only the first instrument yielded by the selection is checked for generation; the
			// other side is not examined.
			var leftOrRight = instrumentSelection.AsEnumerable().First();

			var isCorrectGeneration = leftOrRight.IsGenerationOrLater(new Version(7, 0));

			// The non-short-circuit & evaluates base.IsTrue even when the generation check has
			// already failed; the result is true only when both are true.
			return base.IsTrue(payload) & isCorrectGeneration;
		}

		return false;
	}
}

/// <summary>
/// True when fitting in the charger is supported, meaning rechargeable and generation 7 or later,
/// for the instrument(s) named by the payload or, without a usable payload, for every instrument in
/// the session selection.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class FittingInTheChargerSupportedCondition: ConditionBase
{
	private readonly IInstrumentSelectionManager instrumentSelectionManager;
	private readonly IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration;

	[ImportingConstructor]
	public FittingInTheChargerSupportedCondition(
		ConditionSupport conditionSupport,
		IInstrumentSelectionManager instrumentSelectionManager,
		IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration)
		: base(conditionSupport)
	{
		this.instrumentSelectionManager = instrumentSelectionManager;
		this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
	}

	public override string Id => "IsFittingInTheChargerSupported";

	protected override bool IsTrue(object? payload)
	{
		var fittingSessionId = Context.Invoke().FittingSessionId;

		if (string.IsNullOrEmpty(fittingSessionId))
		{
			return false;
		}

		// Payload dispatch order matters: a single InstrumentKey is checked first, then a
		// (generation, isRechargeable) tuple, and only then a Sideable or the stored snapshot.
		if (payload is InstrumentKey instrument)
		{
			return IsFittingInTheChargerSupportedForInstrument(instrument);
		}

		if (payload is Tuple<Version, bool> generationAndIsRechargeable)
		{
			return IsFittingInTheChargerSupportedForInstrument(generationAndIsRechargeable.Item1, generationAndIsRechargeable.Item2);
		}

		var instrumentSelections = payload as Sideable<InstrumentKey> ?? instrumentSelectionManager.GetInstrumentSelectionSnapshot(fittingSessionId);

		// All() requires every side to qualify, unlike the Any() used by the other conditions; for
		// example, a rechargeable generation 7 left side with a non-rechargeable right side gives
		// false. If the enumeration yields no instruments, All returns true.
		return instrumentSelections is not null && instrumentSelections.AsEnumerable().All(IsFittingInTheChargerSupportedForInstrument);
	}

	private bool IsFittingInTheChargerSupportedForInstrument(InstrumentKey instrument)
	{
		return instrument.IsRechargeable() && instrument.IsGenerationOrLater(new Version(7, 0));
	}

	/// <summary>
	/// Only the major version is compared, so 7.0 and 7.5 pass while 6.9 fails; a null generation
	/// makes the lifted comparison false.
	/// </summary>
	private bool IsFittingInTheChargerSupportedForInstrument(Version? generation, bool isRechargeable)
	{
		return isRechargeable && generation?.Major >= 7;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

/// <summary>
/// True when the instruments expose either the streaming loudness trimmer or the auxiliary
/// auto-phone-program trimmer; only the existence of matching paths is checked, and no trimmer
/// values are read.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class HasAnyWirelessRfOrMagnetDetectorCondition : ConditionBase
{
	private readonly ITrimmerManager trimmerManager;

	[ImportingConstructor]
	public HasAnyWirelessRfOrMagnetDetectorCondition(
		ConditionSupport conditionSupport,
		ITrimmerManager trimmerManager)
		: base(conditionSupport)
	{
		this.trimmerManager = trimmerManager;
	}

	public override string Id => "HasAnyWirelessRfOrMagnetDetector";

	protected override bool IsTrue(object? payload)
	{
		var fittingSessionId = Context.Invoke().FittingSessionId;

		if (!string.IsNullOrEmpty(fittingSessionId))
		{
			var wirelessControlTrimmers = trimmerManager.QueryTrimmerPaths(fittingSessionId, "SystemPart=HearingInstrument\\Side=*\\Unit=IPhoneStream\\Name=GeneralLoudness");
			var magnetDetectorTrimmers = trimmerManager.QueryTrimmerPaths(fittingSessionId, "SystemPart=HearingInstrument\\Side=*\\Unit=AuxDetection\\Name=AutoPhoneProgram");
			if (wirelessControlTrimmers.Length > 0 || magnetDetectorTrimmers.Length > 0)
			{
				return true;
			}
		}

		return false;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

/// <summary>
/// Answers through the variability model instead of trimmers: the condition holds when the selected
/// instrument's variant for the anti-feedback enhancement feature is one of two available values.
/// It overrides IsVariantValid and registers no invalidation triggers of its own.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal class FeedbackIndicatorAvailableCondition : VariabilityBasedCondition
{
	private readonly IInstrumentSelectionManager instrumentSelectionManager;

	[ImportingConstructor]
	public FeedbackIndicatorAvailableCondition(
		ConditionSupport conditionSupport,
		IInstrumentSelectionManager instrumentSelectionManager)
		: base(conditionSupport)
	{
		this.instrumentSelectionManager = instrumentSelectionManager;
	}

	public override string Id => "IsFeedbackIndicatorAvailable";

	protected override bool IsVariantValid()
	{
		var fittingSessionId = Context.Invoke().FittingSessionId;

		if (!string.IsNullOrEmpty(fittingSessionId))
		{
			var instrumentSelection = instrumentSelectionManager.GetInstrumentSelectionSnapshot(fittingSessionId);

			if (instrumentSelection is Sideable<InstrumentKey> instrumentKey)
			{
				// The left side is preferred; the right side is used only when no left instrument
				// is selected, so a two-sided fitting is judged by the left instrument alone.
				var selection = instrumentKey.Left ?? instrumentKey.Right;   // for active or defined side
				if (selection != null)
				{
					var instrumentSelectionVariability = VariabilityModel.GetVariant(selection.InstrumentId.ToHearingDeviceConfiguration(), "FVM.AntiFeedbackBeeEnhancement");
					// Only the exact variant strings "Available" and "AvailableLowGain" count; any
					// other variant, or none, gives false.
					return instrumentSelectionVariability == "FVM.AntiFeedbackBeeEnhancement.Available" ||
						instrumentSelectionVariability == "FVM.AntiFeedbackBeeEnhancement.AvailableLowGain";
				}
			}
		}

		return false;
	}
}

/// <summary>
/// Delegates availability entirely to the feedback measurement manager for the current session.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class FeedbackManagerAvailableCondition : ConditionBase
{
	private readonly IFeedbackMeasurementManager feedbackMeasurementManager;

	[ImportingConstructor]
	public FeedbackManagerAvailableCondition(
		ConditionSupport conditionSupport,
		IFeedbackMeasurementManager feedbackMeasurementManager)
		: base(conditionSupport)
	{
		this.feedbackMeasurementManager = feedbackMeasurementManager;
	}

	public override string Id => "IsFeedbackManagerAvailable";

	protected override bool IsTrue(object? payload)
	{
		return feedbackMeasurementManager.IsAvailable(Context.Invoke().FittingSessionId);
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		// This trigger has no session filter, so a tinnitus mute-microphone trimmer change in any
		// session invalidates the condition.
		IsInvalidatedBy<TrimmerChangedEvent>(e => TinnitusMicTrimmerChanged(e.TrimmerPath));
		IsInvalidatedBy<ProgramManagerStateChangedEvent>(e =>
			e.FittingSessionId == fittingContext().FittingSessionId
		);
	}

	/// <summary>
	/// Each changed path is split into its Unit and Name parts, and the result is true if any
	/// single path matches both; for example, a path with Unit=Tinnitus and Name=MuteMicrophone
	/// matches, while Unit=Tinnitus with a different Name does not.
	/// </summary>
	private static bool TinnitusMicTrimmerChanged(string[] trimmerPaths)
	{
		return trimmerPaths.Any(path =>
			TrimmerPathHelper.GetPart(path, "Unit") == "Tinnitus" &&
			TrimmerPathHelper.GetPart(path, "Name") == "MuteMicrophone");
	}
}

/// <summary>
/// True when at least one selected instrument has a push button, a control wheel or wireless RF.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class ControlsSupportedCondition : ConditionBase
{
	private readonly Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionManager instrumentSelectionManager;

	[ImportingConstructor]
	public ControlsSupportedCondition(
		ConditionSupport conditionSupport,
		IInstrumentSelectionManager instrumentSelectionManager)
		: base(conditionSupport)
	{
		this.instrumentSelectionManager = instrumentSelectionManager;
	}

	public override string Id => "IsControlsSupported";

	protected override bool IsTrue(object? payload)
	{
		var fittingSessionId = this.Context.Invoke().FittingSessionId;

		if (string.IsNullOrEmpty(fittingSessionId))
		{
			return false;
		}

		var instruments = instrumentSelectionManager.GetInstrumentSelectionSnapshot(fittingSessionId);

		// The property pattern catches a selection with neither side set and returns false before
		// enumerating it.
		if (instruments is { Left: null, Right: null })
		{
			return false;
		}

		return instruments
			.AsEnumerable()
			.Any(instrument =>
				instrument.HasAnyPushButton() ||
				instrument.HasControlWheel() ||
				instrument.HasWirelessRF());
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}


/// <summary>
/// Reports whether the programmer manager is remote, independent of any fitting session or payload.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
public class IsTelririaProgrammerInOffsiteSessionCondition : ConditionBase
{
	private readonly ITelririaProgrammerManager telririaProgrammerManager;

	[ImportingConstructor]
	public IsTelririaProgrammerInOffsiteSessionCondition(
		ITelririaProgrammerManager telririaProgrammerManager,
		ConditionSupport conditionSupport
		)
		: base(conditionSupport)
	{
		this.telririaProgrammerManager = telririaProgrammerManager;
	}

	public override string Id => "IsTelririaProgrammerInOffsiteSession";

	protected override bool IsTrue(object? payload)
	{
		return telririaProgrammerManager.IsRemote();
	}

	/// <summary>
	/// No triggers are registered, so nothing in this class ever invalidates the computed answer.
	/// </summary>
	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
	}
}

/// <summary>
/// True when the session summary for the current fitting session reports selection data.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class InstrumentSelectedCondition : ConditionBase
{
	private readonly ISessionManager sessionManager;

	[ImportingConstructor]
	public InstrumentSelectedCondition(
		ConditionSupport conditionSupport, ISessionManager sessionManager)
		: base(conditionSupport)
	{
		this.sessionManager = sessionManager;
	}

	public override string Id => "InstrumentSelected";

	protected override bool IsTrue(object? payload)
	{
		return sessionManager.GetSessionSummary(Context.Invoke().FittingSessionId).HasSelectionData;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}


/// <summary>
/// True when at least one FrequencyLoweringEnable trimmer path exists for any side and any program
/// slot; the trimmer's value is never read.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class FrequencyLoweringSupportedCondition : ConditionBase
{
	private readonly ITrimmerManager trimmerManager;

	[ImportingConstructor]
	public FrequencyLoweringSupportedCondition(
		ConditionSupport conditionSupport,
		ITrimmerManager trimmerManager)
		: base(conditionSupport)
	{
		this.trimmerManager = trimmerManager;
	}

	public override string Id => "IsFrequencyLoweringSupported";

	protected override bool IsTrue(object? payload)
	{
		var fittingSessionId = Context.Invoke().FittingSessionId;

		if (string.IsNullOrEmpty(fittingSessionId))
		{
			return false;
		}

		var trimmerPaths = trimmerManager.QueryTrimmerPaths(fittingSessionId,
			"SystemPart=HearingInstrument\\Side=*\\ProgramSlot=*\\Unit=FrequencyLowering\\Name=FrequencyLoweringEnable");

		return trimmerPaths.Length >= 1;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

/// <summary>
/// True when either selected side is a demo flex instrument.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
public class DemoFlexInstrumentsSelectedCondition : ConditionBase
{
	private readonly IInstrumentSelectionManager instrumentSelectionManager;

	[ImportingConstructor]
	public DemoFlexInstrumentsSelectedCondition(
		ConditionSupport conditionSupport,
		IInstrumentSelectionManager instrumentSelectionManager
	)
		: base(conditionSupport)
	{
		this.instrumentSelectionManager = instrumentSelectionManager;
	}

	public override string Id => "IsDemoFlexInstrumentsSelected";

	protected override bool IsTrue(object? payload)
	{
		var selections = instrumentSelectionManager.GetInstrumentSelectionSnapshot(this.Context.Invoke().FittingSessionId);

		if (!selections.Any())
		{
			return false;
		}

		// Comparing with == true turns a missing side (null) into false, so a one-sided fitting is
		// judged by the side that is present.
		return
			selections.Left?.IsDemoFlexInstrument == true ||
			selections.Right?.IsDemoFlexInstrument == true;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		// Unlike most conditions here, this one is also invalidated when a connect completes for
		// the current session.
		IsInvalidatedBy<ConnectCompletedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

/// <summary>
/// Mirrors the CROS manager's reception flag for the current session.
/// </summary>
[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class CrosEnabledCondition : ConditionBase
{
	private readonly Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros.ICROSManager crosManager;

	[ImportingConstructor]
	public CrosEnabledCondition(
		ConditionSupport conditionSupport,
		Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros.ICROSManager crosManager
	)
		: base(conditionSupport)
	{
		this.crosManager = crosManager;
	}

	public override string Id => "IsCrosEnabled";

	protected override bool IsTrue(object? payload)
	{
		var fittingSessionId = Context.Invoke().FittingSessionId;
		var isCrosOn = crosManager.GetCROSReception(fittingSessionId);
		return isCrosOn;
	}

	protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
	{
		// Reception changes, settings requery suggestions and instrument data changes each
		// invalidate the flag, provided the event concerns the current session.
		IsInvalidatedBy<CrosReceptionChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
		IsInvalidatedWhenInstrumentDataChanges(fittingContext);
	}
}

#endregion
