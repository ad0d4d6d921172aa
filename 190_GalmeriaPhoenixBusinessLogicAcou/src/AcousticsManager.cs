/*
 * Reads and changes the acoustic parts of each side's instrument key in a fitting session: hook,
 * earpiece, tubing, vent, attachment method/receiver and fitting level. Reads go through
 * GetAcousticsSetup, which combines the key's current options, the options reachable in the option
 * setup list built from the hipc model, the allowed fitting levels and a fresh acoustics
 * prescription. Writes go through SetAcousticOption (one option on one side) or SetAcousticOptions
 * (a whole configuration per side). Both update the key, mark the session unsaved, reset indicator
 * frequency on open-dome sides and, in Power mode, the feedback limit, then raise events through
 * the event broker. Apart from the injected services set in the constructor, no state is kept
 * between calls; each call works on the SessionData passed in.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.CROSEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager
{
	/// <summary>
	/// Exported to the composition service with IsSingleton set to false; every field is assigned
	/// once in the constructor and never changed.
	/// </summary>
	[Export(new[] { typeof(AcousticsManager) }, IsSingleton = false)]
	public sealed class AcousticsManager : IAcousticsManagerBase<SessionData>,
		IRemappableService,
		ILoggable
	{
		// Source of option setup lists, fitting levels and model versions, and the model passed to
		// InstrumentSelectionData.SetAcoustics when new acoustics are written to a key.
		private readonly IQueryHipcModel hipcModel;
		// Used for two prescriptions: acoustics (when an option changes and when building
		// PrescribedAcoustics) and production registers (for the feedback limit in Power mode).
		private readonly IPrescriptionEngine prescriptionEngine;
		// Used only in HandleAcousticsChange, to remove the REAG correction of a side whose
		// acoustics changed.
		private readonly IAutoFitEngine autoFitEngine;
		// Runs trimmer actions (feedback measurement reset, indicator frequency) and resolves
		// trimmer locator strings into locators.
		private readonly ITrimmerEngine trimmerEngine;
		// Used only in HandleAcousticsChange, to remove the in-situ audiogram of a side whose
		// acoustics changed.
		private readonly IInSituAudiometryEngine inSituAudiometryEngine;
		private readonly IQueryConstantsModel constantsModel;
		// Used only by AreAcousticsVerified to treat all-custom-style selections as verified.
		private readonly ICustomStyleSelectionEngine customStyleSelectionEngine;
		private readonly ICROSEngine crosEngine;
		// Receiver of every outgoing event. Several helpers return early when it is null; in
		// HandleAcousticsChange that also skips removing the in-situ audiogram and REAG
		// correction, not only the events.
		private readonly IFittingEngineEventBroker callback;

		/// <summary>
		/// Logging à la <see cref="Galmeria.Phoenix.ApplicationService.LoggingService"/>.
		/// The instance will be set by the composition service if the <see cref="ILogging{AcousticsManager}"/> is available.
		/// </summary>
		public ILogging Logging { get; private set; }

		// Every dependency except logging must be supplied by the composition; logging defaults to
		// null when no ILogging<AcousticsManager> instance is available.
		[ImportingConstructor]
		public AcousticsManager(IQueryHipcModel hipcModel,
			IPrescriptionEngine prescriptionEngine,
			IAutoFitEngine autoFitEngine,
			ITrimmerEngine trimmerEngine,
			IInSituAudiometryEngine inSituAudiometryEngine,
			IQueryConstantsModel constantsModel,
			ICustomStyleSelectionEngine customStyleSelectionEngine,
			ICROSEngine crosEngine,
			IFittingEngineEventBroker callback,
			[Instance(IsOptional = true)] ILogging<AcousticsManager> logging = null)
		{
			this.hipcModel = hipcModel;
			this.prescriptionEngine = prescriptionEngine;
			this.autoFitEngine = autoFitEngine;
			this.trimmerEngine = trimmerEngine;
			this.inSituAudiometryEngine = inSituAudiometryEngine;
			this.constantsModel = constantsModel;
			this.customStyleSelectionEngine = customStyleSelectionEngine;
			this.crosEngine = crosEngine;
			this.callback = callback;
			Logging = logging;
		}

		// Builds each side on its own through the per-side overload. Either side can be null when
		// that side has no instrument or no usable acoustic options, so callers such as
		// GetAcousticsChange must check each side.
		public Sideable<AcousticsSetup> GetAcousticsSetup(SessionData session)
		{
			// Get acoustics For left side
			var leftAcoustics = GetAcousticsSetup(session, StrictSide.Left);
			// Get acoustics For right Side
			var rightAcoustics = GetAcousticsSetup(session, StrictSide.Right);

			var result = new Sideable<AcousticsSetup>
			{
				Left = leftAcoustics,
				Right = rightAcoustics
			};

			return result;
		}

		// Returns null when the session, its instrument selection or the requested side is
		// missing, or when the key's acoustic option list is null. Otherwise it builds the option
		// setup list once and uses it both for the available options and, after fitting-level
		// filtering, for the possible options. It also runs a prescription to fill
		// PrescribedAcoustics.
		public AcousticsSetup GetAcousticsSetup(SessionData session, StrictSide side)
		{
			var instrumentSelection = session?.InstrumentSelection;
			if (instrumentSelection == null || !instrumentSelection.HasSide(side))
			{
				return null;
			}

			var instrument = instrumentSelection.Value(side);
			var acousticOptions = instrument.InstrumentKey.GetAcousticOptions();
			if (acousticOptions == null)
			{
				return null;
			}

			// ReSharper disable once UseCollectionExpression - because it does not work with netstandart2.1 or x86
			if (acousticOptions.Length == 0 && instrument.InstrumentKey.RemovableSpeaker() == "HIPC.RemovableSpeaker.No")
			{
				// An empty option list stops here only when the key reports no removable speaker;
				// an empty list on a key with a removable speaker still goes on to build a setup,
				// whose options then come from the option setup list alone.
				return null;
			}

			var instrumentKey = instrument.InstrumentKey;

			// The last argument is true on every read path in this class; only GetAcousticsChange
			// passes false.
			var optionSetup = Utilities.BuildOptionsList(instrumentKey, hipcModel, true);

			// The filtered fitting levels are used only below, to drop FittingLevel options whose
			// value is not in this list.
			var fittingLevels = Utilities.GetFilteredFittingLevels(instrumentKey, hipcModel);
			var availableAcousticOptions = AvailableAcousticOptions(instrumentKey, optionSetup);

			// Runs a full acoustics prescription for both sides on every call and keeps only this
			// side; it yields an empty list rather than null when the prescription has nothing, so
			// ToArray below cannot fail on it.
			var prescribedAcoustics = GetCurrentAcousticsPrescription(session, side);
			// Acoustics holds what is selected now (key options plus a defined fitting level);
			// AcousticOptions holds all sorted, distinct choices; PossibleAcousticOptions is the
			// same set without FittingLevel values outside the filtered fitting levels.
			var acousticsSetup = new AcousticsSetup
			{
				Acoustics = GetAcousticsConfiguration(instrumentKey),
				PrescribedAcoustics = new AcousticsConfiguration { Acoustics = prescribedAcoustics.ToArray() },
				AcousticOptions = availableAcousticOptions,
				PossibleAcousticOptions = PossibleAcousticOptions(availableAcousticOptions, fittingLevels)
			};
			return acousticsSetup;
		}

		// Gives the same result as PossibleAcousticOptions of GetAcousticsSetup, but from a bare
		// key with no session or prescription. It returns an empty array instead of null on each
		// early exit.
		public AcousticOption[] GetPossibleAcoustics(HipcConfiguration instrumentKey)
		{
			var acousticOptions = instrumentKey.GetAcousticOptions();
			if (acousticOptions == null)
			{
				return Array.Empty<AcousticOption>();
			}

			// ReSharper disable once UseCollectionExpression - because it does not work with netstandart2.1 or x86
			if (acousticOptions.Length == 0 && instrumentKey.RemovableSpeaker() == "HIPC.RemovableSpeaker.No")
			{
				return Array.Empty<AcousticOption>();
			}

			// The latest model version and its instrument list only act as a gate: a null
			// instrument list gives an empty result, and the list's contents are not used further.
			var modelVersion = hipcModel.GetLatestModelVersion(instrumentKey.ToHearingDeviceConfiguration());
			var instruments = hipcModel.GetAvailableInstruments(modelVersion);
			if (instruments == null)
			{
				return Array.Empty<AcousticOption>();
			}

			var optionSetup = Utilities.BuildOptionsList(instrumentKey, hipcModel, true);
			var fittingLevels = Utilities.GetFilteredFittingLevels(instrumentKey, hipcModel);
			var availableAcousticOptions = AvailableAcousticOptions(instrumentKey, optionSetup);
			var possibleAcousticOptions = PossibleAcousticOptions(availableAcousticOptions, fittingLevels);
			return possibleAcousticOptions;
		}

		// Returns the key's options converted to this layer's type, plus the fitting level when it
		// is defined. Example: key options [Hook H, Earpiece E] and a defined fitting level F give
		// [H, E, F]; when GetAcousticOption returns Constants.UndefinedReceiver the result is [H,
		// E].
		public AcousticOption[] GetSelectedAcoustics(HipcConfiguration instrumentKey)
		{
			var acoustics = new List<AcousticOption>();
			var acousticOptions = instrumentKey.GetAcousticOptions();

			if (acousticOptions == null)
			{
				return Array.Empty<AcousticOption>();
			}
			acoustics.AddRange(acousticOptions.Select(Utilities.Convert));

			// The fitting level is stored as a key property rather than in the option list, so it
			// is read and appended on its own.
			var fittingLevel = instrumentKey.GetAcousticOption(AcousticType.FittingLevel);
			if (fittingLevel != Constants.UndefinedReceiver)
			{
				acoustics.Add(fittingLevel);
			}

			return acoustics.ToArray();
		}

		// Changes one option on one side. The call is logged and ignored without any change when
		// the session, selection or side is missing, when the option is not among the available
		// options, or when it equals the current one. Otherwise it builds a partial configuration,
		// re-prescribes the full acoustics around it, writes the result to the key and then raises
		// events. The events come last, so listeners see the updated key.
		public void SetAcousticOption(SessionData session, StrictSide side, AcousticOption newOption)
		{
			if (session == null)
			{
				this.Log().Error($"{nameof(SetAcousticOption)}: session is null. Call ignored");
				return;
			}

			var instrumentSelection = session.InstrumentSelection;
			if (instrumentSelection == null || !instrumentSelection.HasSide(side))
			{
				this.Log().Error($"{nameof(SetAcousticOption)}: no instrument selection for session: {session.SessionId}");
				return;
			}

			HipcConfiguration instrumentKey = instrumentSelection.Value(side).InstrumentKey;
			var optionSetup = Utilities.BuildOptionsList(instrumentKey, hipcModel, true);
			var availableAcousticOptions = AvailableAcousticOptions(instrumentKey, optionSetup);

			// Availability is checked against the sorted, distinct options computed from the key
			// before any change; FittingLevel values are accepted here even if they would be
			// filtered out of PossibleAcousticOptions.
			if (!availableAcousticOptions.Contains(newOption))
			{
				this.Log().Error($"{nameof(SetAcousticOption)}: the option {newOption.AcousticType} {newOption.Value} is not allowed");
				return;
			}

			// For FittingLevel this compares with the key's fitting level property; for other
			// types it matches any current option equal to newOption.
			if (IsAcousticOptionTheSame(instrumentKey, newOption))
			{
				this.Log().Info($"{nameof(SetAcousticOption)}: the same acoustic is set. Call ignored");
				return;
			}

			// Built from the key before the fitting level property is set below. For a
			// FittingLevel change it is an empty Sideable, so the prescription below gets no
			// partial acoustics for that side.
			var partialAcoustics = BuildPartialAcoustics(side, newOption, instrumentSelection, optionSetup);

			// The fitting level must be on the key before PrescribeAcoustics runs, so the
			// prescription uses the new level.
			if (newOption.AcousticType == AcousticType.FittingLevel)
			{
				instrumentKey.SetProperty(new StringProperty
				{
					Name = "HIPC.FittingLevel",
					Value = newOption.Value
				});
			}

			// The prescription fills in the types not fixed by the partial configuration; only the
			// changed side's result is used.
			var prescribedAcoustics = prescriptionEngine.PrescribeAcoustics(session.ClientData?.ClinicalPatient.ToClinicalPatientData(), instrumentSelection, partialAcoustics, session.HcpPreferences)
				.Value(side);
			// Hook down to the changed type are forced to the values of the partial configuration,
			// so the prescription cannot overwrite the user's choice or the options that stay
			// compatible with it.
			OverwritePrescribedAcousticsFromTopToNewOptionType(newOption, prescribedAcoustics, partialAcoustics.Value(side));

			// Acoustics have been prescribed at algorithm level, overwrite it with the selected value from UI. TA-38303
			if (newOption.AcousticType != AcousticType.FittingLevel && !prescribedAcoustics.AcousticOptions.Any(option => option.Equals(newOption)))
			{
				// This replaces the value of the first prescribed option of the same type; when
				// the prescription holds no option of that type, nothing changes.
				OverwriteWithSelectedAcoustic(newOption, prescribedAcoustics);
			}

			// From here on the key carries the new acoustics; the steps that follow read the key
			// and need this order.
			instrumentSelection.Value(side).SetAcoustics(hipcModel, prescribedAcoustics);

			// Only the changed side is true; the same flags drive the feedback limit reset and the
			// represcription suggestion.
			var sidesThatHaveChanged = new Sideable<bool>
			{
				Left = false,
				Right = false
			};

			sidesThatHaveChanged.Assign(side, true);

			// Feedback limit reset happens only in Power fitting mode.
			if (session.FittingControlState.FittingMode == FittingMode.Power)
			{
				SetToPrescribedFeedbackLimit(session, sidesThatHaveChanged);
			}

			// Order: mark unsaved, fix indicator frequency, drop side-specific measurement results
			// and notify, report response curves for this side.
			session.IsSaved = false;
			ValidateIndicatorFrequency(new []{ side }, session);
			HandleAcousticsChange(session, side);
			OnResponseChanged(session.SessionId, new []{ side }, instrumentSelection);
			// The available options are computed again from the updated key with the same option
			// setup list and compared with the list from before the change; a BTE change never
			// raises PossibleAcousticOptionsChanged.
			var types = GetAvailableAcousticsOptions(instrumentKey, optionSetup).ToArray();
			if (newOption.AcousticType != AcousticType.BTE && !Utilities.AreEqual(types, availableAcousticOptions))
			{
				OnPossibleAcousticOptionsChanged(session.SessionId, side);
			}

			// Represcription is suggested for all user programs of the changed side, and the
			// reserve gain trimmer of the active program is reported last.
			OnReprescriptionSuggested(session, sidesThatHaveChanged);
			OnReserveGainTrimmerChanged(session, side);
		}

		// Applies a full acoustics configuration per side, fitting level included. The change
		// detection runs before anything is written, because it compares the new configuration
		// with the setup read from the unchanged keys. Writes happen for every side that has a
		// non-null Acoustics, even when that side is not flagged as changed; the events and the
		// feedback and indicator steps follow only when at least one side changed.
		public void SetAcousticOptions(SessionData session, Sideable<AcousticsConfiguration> newAcoustics)
		{
			if (session == null)
			{
				this.Log().Error($"{nameof(SetAcousticOptions)}: session is null. Call ignored");
				return;
			}

			var instrumentSelection = session.InstrumentSelection;
			if (instrumentSelection == null)
			{
				this.Log().Error($"{nameof(SetAcousticOptions)}: no instrument selection found for the session id {session.SessionId}");
				return;
			}

			// Nothing is done when the Sideable is null or every configuration it enumerates has
			// null Acoustics.
			if (newAcoustics == null || newAcoustics.All(configuration => configuration.Acoustics == null))
			{
				this.Log().Warn($"{nameof(SetAcousticOptions)}: new acoustic configuration is null. Call ignored.");
				return;
			}

			// Returns early only if every side of the selection is present in newAcoustics and
			// matches the key's options plus fitting level.
			if (AreAcousticsTheSame(instrumentSelection, newAcoustics))
			{
				return;
			}

			// Must come before the write loop: it reads the original setup from the keys and
			// records which sides differ.
			var acousticsChange = GetAcousticsChange(session, instrumentSelection, newAcoustics);

			// Only affects HI but not PC. Therefore it is done separately.
			foreach (var side in instrumentSelection.StrictSides())
			{
				// A side whose configuration exists but has null Acoustics is left as it is; a
				// side with no configuration reaches SetAcoustics with null.
				if (newAcoustics.Value(side) != null && newAcoustics.Value(side).Acoustics == null)
				{
					continue;
				}

				SetAcoustics(instrumentSelection.Value(side), newAcoustics.Value(side));
			}

			// The keys have already been written at this point, so even an early return here
			// leaves the new values on the keys.
			if (!acousticsChange.AcousticsHaveChanged.Left && !acousticsChange.AcousticsHaveChanged.Right)
			{
				return;
			}

			if (session.FittingControlState.FittingMode == FittingMode.Power)
			{
				SetToPrescribedFeedbackLimit(session, acousticsChange.AcousticsHaveChanged);
			}

			session.IsSaved = false;
			// Indicator frequency is checked on every side of the selection, not only on the
			// changed ones.
			ValidateIndicatorFrequency(instrumentSelection.StrictSides(), session);
			// Runs HandleAcousticsChange and the possible-options event per side as a side effect;
			// the response curve and represcription events follow only if at least one side was
			// handled.
			var sidesThatHaveChanged = HandleSidesWhereAcousticsChanged(session, newAcoustics, acousticsChange).ToArray();
			if (sidesThatHaveChanged.Any())
			{
				OnResponseChanged(session.SessionId, instrumentSelection.StrictSides(), instrumentSelection);
				OnReprescriptionSuggested(session, acousticsChange.AcousticsHaveChanged);
			}
		}

		// Returns a copy of the key whose option list merges the previous options with the given
		// ones, new values winning per type. The copy is first emptied of options and then
		// refilled in the fixed order below. Types outside that order are not carried over. When a
		// FittingLevel is among the arguments, the previous options are dropped and the level is
		// set as a property on the copy.
		public HipcConfiguration GetUpdatedInstrumentKey(HipcConfiguration instrumentKey, params AcousticOption[] acousticOptions)
		{
			if (instrumentKey == null)
			{
				this.Log().Error($"{nameof(GetUpdatedInstrumentKey)}: instrumentKey is null. Call ignored");
				return null;
			}

			// Options are set on the copy; the instrumentKey argument is only read.
			var newInstrumentKey = instrumentKey.Copy();
			newInstrumentKey.SetAcousticOptions(Array.Empty<BusinessLogic.AcousticOption>());
			// This order fixes both which types are kept and their sequence in the resulting
			// option list.
			var acousticTypePriorityOrder = new List<BusinessLogic.AcousticType> { BusinessLogic.AcousticType.Hook, BusinessLogic.AcousticType.Earpiece, BusinessLogic.AcousticType.Tubing, BusinessLogic.AcousticType.Vent, BusinessLogic.AcousticType.Receiver };

			var previousAcousticOptions = instrumentKey.GetAcousticOptions();
			// Example: previous [Hook A, Earpiece B] with arguments [Earpiece C] give [Hook A,
			// Earpiece C]; with arguments [Earpiece C, FittingLevel F] the result is [Earpiece C]
			// and the fitting level property is F.
			var newFittingLevel = acousticOptions.FirstOrDefault(ao => ao.AcousticType == AcousticType.FittingLevel);
			if (newFittingLevel != null)
			{
				previousAcousticOptions = Array.Empty<BusinessLogic.AcousticOption>();
				acousticOptions = acousticOptions.Except(new[] { newFittingLevel }).ToArray();
				newInstrumentKey.SetProperty(new StringProperty
				{
					Name = "HIPC.FittingLevel",
					Value = newFittingLevel.Value
				});
			}

			var newAcousticOptions = acousticOptions.Select(Utilities.Convert).ToList();

			var acousticOptionsInOrder = new List<BusinessLogic.AcousticOption>();
			foreach (var priorityOrderedType in acousticTypePriorityOrder)
			{
				// Only the first option of each type is taken, from both the previous and the new
				// lists.
				var previousAcousticOption = previousAcousticOptions.FirstOrDefault(ao => ao.AcousticType == priorityOrderedType);
				var newAcousticOption = newAcousticOptions.FirstOrDefault(ao => ao.AcousticType == priorityOrderedType);
				if (previousAcousticOption != null || newAcousticOption != null)
				{
					// New acoustics should always overwrite the previous ones
					acousticOptionsInOrder.Add(newAcousticOption ?? previousAcousticOption);
				}
			}
			newInstrumentKey.SetAcousticOptions(acousticOptionsInOrder.ToArray());
			return newInstrumentKey;
		}

		/// <inheritdoc />
		/*
		 *	Working on AcousticsSetup will result in saving the acoustics into the HearingDevice (it will overwrite
		 *	the acoustics from the prescription.) It seems like the acoustics present in AcousticsSetup is a combination
		 *	what is supported by the selected acoustics and what has been prescribed. This results in making it
		 *	possible to change Hook AND Fitting level in the same transaction. Therefor this method is safe to use on
		 *	changes to the feedback manager acoutics as TA-43404 describes.
		 */
		public AcousticOption[] GetTaggedAcousticOptions(SessionData session, StrictSide side, AcousticOptionTag tag)
		{
			// The Selected tag is answered from the key alone, without the prescription that
			// GetAcousticsSetup runs. It also differs in one case: an empty option list on a key
			// without a removable speaker still gives the defined fitting level here, where
			// GetAcousticsSetup would give null. The other tags go through GetAcousticsSetup.
			var acousticOptions = new List<AcousticOption>();

			if (tag == AcousticOptionTag.Selected)
			{
				var instrumentKey = session?.InstrumentSelection;
				if (instrumentKey == null || !instrumentKey.HasSide(side))
				{
					return acousticOptions.ToArray();
				}

				var selectedInstrumentAcoustics = instrumentKey.Value(side).InstrumentKey.GetAcousticOptions();
				// A missing acoustic options list gives an empty result, as in
				// GetSelectedAcoustics(HipcConfiguration).
				if (selectedInstrumentAcoustics == null)
				{
					return acousticOptions.ToArray();
				}

				acousticOptions.AddRange(selectedInstrumentAcoustics.Select(Utilities.Convert));

				var fittingLevel = instrumentKey.Value(side).InstrumentKey.GetAcousticOption(AcousticType.FittingLevel);
				if (fittingLevel != Constants.UndefinedReceiver)
				{
					acousticOptions.Add(fittingLevel);
				}

				return acousticOptions.ToArray();
			}

			// Possible, Prescribed and None all need a setup; when the side has none, an empty
			// array is returned after logging.
			var acousticsSetup = GetAcousticsSetup(session, side);
			if (acousticsSetup == null)
			{
				this.Log().Error($"{nameof(GetTaggedAcousticOptions)}: no acousticsSetup available");
				return acousticOptions.ToArray();
			}

			switch (tag)
			{
				case AcousticOptionTag.Possible:
					acousticOptions.AddRange(acousticsSetup.PossibleAcousticOptions);
					return acousticOptions.ToArray();

				case AcousticOptionTag.Prescribed:
					acousticOptions.AddRange(acousticsSetup.PrescribedAcoustics.Acoustics);
					return acousticOptions.ToArray();

				case AcousticOptionTag.Selected:
					acousticOptions.AddRange(acousticsSetup.Acoustics.Acoustics);
					return acousticOptions.ToArray();

				case AcousticOptionTag.None:
					return acousticOptions.ToArray();

				default:
					// Reached only for values outside the named AcousticOptionTag members.
					throw new ArgumentOutOfRangeException($"{nameof(GetTaggedAcousticOptions)}: Unknown {nameof(AcousticOptionTag)}: {tag}");
			}
		}

		// Sets the verified flag on every side of the selection. The session is marked unsaved
		// only if at least one side actually changed. The AcousticsVerified event is raised even
		// when nothing changed.
		public void SetAcousticsVerified(SessionData session, bool verified)
		{
			var instrumentSelection = session?.InstrumentSelection;
			if (instrumentSelection == null)
			{
				this.Log().Error($"VerifyAcoustics: {nameof(instrumentSelection)} is null");
				return;
			}

			bool unsavedChanges = false;
			foreach (var side in instrumentSelection.StrictSides())
			{
				if (instrumentSelection.Value(side).AcousticsVerified != verified)
				{
					instrumentSelection.Value(side).AcousticsVerified = verified;
					unsavedChanges = true;
				}
			}

			if (unsavedChanges)
			{
				session.IsSaved = false;
			}

			callback.AcousticsVerified(session.SessionId);
		}

		// True when every side is a custom style or every side is verified; false without a
		// selection. If StrictSides yields no side, both All calls are true, so the result is
		// true.
		public bool AreAcousticsVerified(SessionData session)
		{
			var instrumentSelection = session?.InstrumentSelection;
			if (instrumentSelection == null)
			{
				return false;
			}

			return instrumentSelection.StrictSides().All(side => customStyleSelectionEngine.IsCustomStyle(instrumentSelection.Value(side).InstrumentKey)) ||
				   instrumentSelection.StrictSides().All(side => instrumentSelection.Value(side).AcousticsVerified);
		}

		// Sorting first and then Distinct gives one entry per equal option in type-then-value
		// order. Example: [Vent V2, Hook H, Vent V1, Hook H] becomes [Hook H, Vent V1, Vent V2],
		// assuming the Hook type value is below Vent.
		private AcousticOption[] AvailableAcousticOptions(HipcConfiguration instrumentKey, IList<OptionSetup> optionSetup)
		{
			var availableAcousticsOptions = GetAvailableAcousticsOptions(instrumentKey, optionSetup);
			availableAcousticsOptions.Sort(AcousticsComparison);
			return availableAcousticsOptions.Distinct().ToArray();
		}

		// Example: available [Hook A, FittingLevel P, FittingLevel Q] with selectable levels ["P"]
		// give [Hook A, FittingLevel P]; options of other types always pass.
		private static AcousticOption[] PossibleAcousticOptions(IEnumerable<AcousticOption> availableAcousticOptions, string[] selectableFittingLevels)
		{
			return availableAcousticOptions.Where(p => p.AcousticType != AcousticType.FittingLevel || selectableFittingLevels.Contains(p.Value)).ToArray();
		}

		// Same combination as GetSelectedAcoustics(HipcConfiguration) but without its null check;
		// GetAcousticsSetup calls it only after a null option list has been ruled out.
		private static AcousticsConfiguration GetAcousticsConfiguration(HipcConfiguration key)
		{
			var result = key.GetAcousticOptions().Select(Utilities.Convert);
			var fittingLevel = key.GetAcousticOption(AcousticType.FittingLevel);
			if (fittingLevel != Constants.UndefinedReceiver)
			{
				result = result.Concat(new[] { fittingLevel });
			}
			return new AcousticsConfiguration
			{
				Acoustics = result.ToArray()
			};
		}

		// Used to skip a set call that would change nothing.
		private static bool IsAcousticOptionTheSame(HipcConfiguration key, AcousticOption newOption)
		{
			if (newOption.AcousticType == AcousticType.FittingLevel)
			{
				var currentFittingLevel = key.GetAcousticOption(AcousticType.FittingLevel);
				return newOption.Equals(currentFittingLevel);
			}

			return key.GetAcousticOptions().Select(Utilities.Convert).Any(option => newOption.Equals(option));
		}

		// Changes the given configuration in place and stops after the first option of the
		// matching type.
		private static void OverwriteWithSelectedAcoustic(AcousticOption newOption, BusinessLogic.AcousticsConfiguration fullAcoustics)
		{
			var typeOfNewOption = Utilities.AcousticTypeToBusinessLogicAcousticType(newOption.AcousticType);
			foreach (var option in fullAcoustics.AcousticOptions)
			{
				if (option.AcousticType == typeOfNewOption)
				{
					option.Value = newOption.Value;
					return;
				}
			}
		}

		// Runs one feedback limit prescription for the whole selection, then handles each changed
		// side. For each such side it stores the predicted limit in the side's FeedbackLimitHIData
		// general value, adding one if needed, and clears any stored feedback measurement. It then
		// runs a ResetMeasurement and a RecalculateVolumeControl trimmer action per program and
		// notifies listeners.
		private void SetToPrescribedFeedbackLimit(SessionData sessionData, Sideable<bool> changedSides)
		{
			var predictedLimit = PrescribeFeedbackLimit(sessionData);
			var temporaryData = sessionData.TemporaryData;

			const string limitAction = "LimitActionHi";
			const string limitProgram = "LimitActionProgram";
			foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
			{
				if (changedSides.Value(side))
				{
					// hiData is changed in place; TemporaryData is written back below before the
					// trimmer parameter is built from the session.
					var hiData = temporaryData.HiData.Value(side);

					var feedbackLimitHiDataGenericValue = hiData.GeneralValues?.FirstOrDefault(generalValue => generalValue.Name == "FeedbackLimitHIData");
					if (feedbackLimitHiDataGenericValue == null)
					{
						feedbackLimitHiDataGenericValue = new GenericDataValue { Name = "FeedbackLimitHIData" };
						if (hiData.GeneralValues != null)
						{
							// GeneralValues is an array, so the new entry is added by building a
							// new array from the old entries plus the new one.
							hiData.GeneralValues = new List<GenericDataValue>(hiData.GeneralValues) { feedbackLimitHiDataGenericValue }.ToArray();
						}
						else
						{
							hiData.GeneralValues = new List<GenericDataValue> { feedbackLimitHiDataGenericValue }.ToArray();
						}
					}

					feedbackLimitHiDataGenericValue.Data = new FeedbackLimitHIData { PredictedLimit = predictedLimit.Value(side) };

					// An existing measurement is replaced by an empty, not accepted one; when
					// there is none, no entry is created.
					var feedbackMeasurementHiDataGenericValue = hiData.GeneralValues?.FirstOrDefault(generalValue => generalValue.Name == "FeedbackMeasurementHiData");
					if (feedbackMeasurementHiDataGenericValue != null)
					{
						feedbackMeasurementHiDataGenericValue.Data = new FeedbackMeasurementHIData
						{
							MeasurementAccepted = false,
							MeasurementQuality = null,
							MeasuredLimit = new Spectrum
							{
								Frequencies = Array.Empty<double>(),
								Values = Array.Empty<double>()
							}
						};
					}

					// Each program setup is mapped through ToUserProgram; slots that compare
					// unequal to zero each get the two actions below, addressed by their locator
					// name.
					var affectedProgramSetups = sessionData.InstrumentSelection.Value(side)
						.Programs.ProgramSetups.Select(setup => (setup, ps: ToUserProgram(setup.ProgramId)))
						.Where(a => a.ps != 0)
						.Select(a => a.ps);

					var trimmerActions = new List<TrimmerAction>();

					foreach (var programSetup in affectedProgramSetups)
					{
						trimmerActions.Add(
							new TrimmerAction
							{
								Value = "ResetMeasurement",
								Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(
									$"SystemPart=HearingInstrument\\Side={side}\\ProgramSlot={programSetup.ToLocatorName()}\\Unit=AntiFeedback\\Name={limitAction}")
							});

						trimmerActions.Add(
							new TrimmerAction
							{
								Value = "RecalculateVolumeControl",
								Locator = Locator<ProgramSlot, TrimmerLocator>.Parse(
									$"SystemPart=HearingInstrument\\Side={side}\\ProgramSlot={programSetup.ToLocatorName()}\\Unit=AntiFeedback\\Name={limitProgram}")
							});
					}

					sessionData.TemporaryData = temporaryData;

					var parameter = new TrimmerParameter(sessionData);
					trimmerEngine.Execute(parameter, trimmerActions.ToArray());

					callback?.TrimmerChanged(sessionData.SessionId, trimmerActions.Select(action => action.Locator.ToString()).ToArray());

					// This is raised inside the side loop with the full changedSides, so when both
					// sides changed it is raised twice.
					callback?.MeasuredLimitRemoved(sessionData.SessionId, changedSides);
				}
			}
		}

		// For each given side with open-dome acoustics, sets every IndicatorFrequency trimmer that
		// the locator query returns to Medium. Execute runs once with all actions, even when the
		// list is empty.
		private void ValidateIndicatorFrequency(IEnumerable<StrictSide> sides, SessionData sessionData)
		{
			var actions = new List<TrimmerAction>();
			var parameter = new TrimmerParameter(sessionData);

			foreach (var side in sides)
			{
				if (sessionData.InstrumentSelection.Value(side).InstrumentKey.HasOpenDomeAcoustics())
				{
					var trimmerLocators = trimmerEngine.QueryTrimmerLocator(parameter, new[] { FormattableString.Invariant($"SystemPart=HearingInstrument\\Side={side}\\Unit=IndicatorGeneral\\Name=IndicatorFrequency") });
					foreach (var trimmerLocator in trimmerLocators)
					{
						var action = new TrimmerAction { Locator = trimmerLocator, Value = "Medium" };
						actions.Add(action);
					}
				}
			}

			trimmerEngine.Execute(parameter, actions.ToArray());
		}

		// Pairs a calibration constant of interface center frequencies with the
		// GainLimitFor0dBLoopgain register vector to form each side's predicted limit spectrum.
		// Single throws when the FeedbackLimit unit or that vector is missing or appears more than
		// once.
		private Sideable<Spectrum> PrescribeFeedbackLimit(SessionData sessionData)
		{
			var limitSpectrum = new Sideable<Spectrum>();
			// Production registers are prescribed at the Initial adaptation step for both sides at
			// once; the caller reads only the changed sides.
			var systemProdRegs = prescriptionEngine.PrescribeProdRegs(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), sessionData.InstrumentSelection, sessionData.HcpPreferences, AdaptationStep.Initial, null);

			foreach (var side in sessionData.InstrumentSelection.StrictSides())
			{

				var defaultCalibration = constantsModel.GetConstant<double[]>("ASTHI.IGMaxInterfaceCenterFrequencies", sessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration());

				var gainLimitFor0DbLoopgainProdReg = systemProdRegs.HIProdRegs.Value(side).GeneralUnits
					.Single(unit => unit.Name == "FeedbackLimit")
					.VectorDouble.Single(x => x.Name == "GainLimitFor0dBLoopgain");

				limitSpectrum.Assign(side, new Spectrum { Frequencies = defaultCalibration, Values = gainLimitFor0DbLoopgainProdReg.Value });
			}

			return limitSpectrum;
		}

		// A side of the selection missing from newAcoustics counts as different. Sides present
		// only in newAcoustics are not looked at. The comparison includes the fitting level when
		// it is defined.
		private static bool AreAcousticsTheSame(Sideable<InstrumentSelectionData> instrumentSelection, Sideable<AcousticsConfiguration> newAcoustics)
		{
			foreach (var side in instrumentSelection.StrictSides())
			{
				if (!newAcoustics.HasSide(side))
				{
					return false;
				}

				var key = instrumentSelection.Value(side).InstrumentKey;
				var newSideAcoustics = newAcoustics.Value(side).Acoustics;

				var acoustics = key.GetAcousticOptions().Select(Utilities.Convert);
				var fittingLevel = key.GetAcousticOption(AcousticType.FittingLevel);
				if (fittingLevel != Constants.UndefinedReceiver)
				{
					acoustics = acoustics.Concat(new[] { fittingLevel });
				}

				var instrumentAcoustics = acoustics.ToArray();

				if (!Utilities.AreEqual(instrumentAcoustics, newSideAcoustics))
				{
					return false;
				}
			}

			return true;
		}

		// Builds one represcription case and sends it as XML. The cause depends on Power mode, and
		// each affected side is assigned all user programs. Nothing is sent when the callback is
		// null or no side is affected.
		private void OnReprescriptionSuggested(SessionData sessionData, Sideable<bool> affectedSides)
		{
			if (callback == null || !affectedSides.Left && !affectedSides.Right)
			{
				return;
			}

			var rpCase = sessionData.FittingControlState.FittingMode == FittingMode.Power
				? new ReprescriptionCase(ReprescriptionCause.AcousticsChangedInDebug, new Sideable<ProgramSlot[]>())
				: new ReprescriptionCase(ReprescriptionCause.AcousticsChangedInNonDebug, new Sideable<ProgramSlot[]>());

			if (affectedSides.Left)
			{
				rpCase.Programs.Assign(StrictSide.Left, ProgramSlots.AllUserPrograms);
			}

			if (affectedSides.Right)
			{
				rpCase.Programs.Assign(StrictSide.Right, ProgramSlots.AllUserPrograms);
			}

			var represcriptionCases = new ReprescriptionCases();
			represcriptionCases.Represcriptions = new[] { rpCase };
			callback.ReprescriptionSuggested(sessionData.SessionId, represcriptionCases.ToXmlString());
		}

		private void OnPossibleAcousticOptionsChanged(string sessionId, StrictSide side)
		{
			callback?.PossibleAcousticOptionsChanged(sessionId, side);
		}

		// Measurements that depend on the acoustics (in-situ audiogram and REAG correction) are
		// removed for the side, then listeners are told that the acoustics changed and those
		// results are gone.
		private void HandleAcousticsChange(SessionData sessionData, StrictSide side)
		{
			if (callback == null)
			{
				return;
			}

			inSituAudiometryEngine.RemoveInSituAudiogram(sessionData, side);
			autoFitEngine.RemoveReagCorrection(sessionData, side);
			callback.AcousticsChanged(sessionData.SessionId, side);
			callback.AutoFitResultsRemoved(sessionData.SessionId);
			callback.InSituAudiogramRemoved(sessionData.SessionId, side);
		}

		// Resolves the ReserveGain trimmer of the active program on the given side and reports it
		// as changed; nothing happens for a null session or session id.
		private void OnReserveGainTrimmerChanged(SessionData sessionData, StrictSide side)
		{
			var sessionId = sessionData?.SessionId;
			if (sessionId == null)
			{
				return;
			}

			var activeProgram = sessionData.FittingControlState.ActiveProgram;
			var trimmerParameter = new TrimmerParameter(sessionData);
			var reserveGainTrimmers = trimmerEngine.QueryTrimmerLocator(
				trimmerParameter,
				new[] { FormattableString.Invariant($"SystemPart=HearingInstrument\\ProgramSlot={activeProgram.ToProgramSlot().ToLocatorName()}\\Side={side}\\Unit=VolumeControl\\Name=ReserveGain") });

			OnTrimmerChanged(sessionData.SessionId, reserveGainTrimmers);
		}

		// Locators are sent as their string form; a null sequence sends nothing.
		private void OnTrimmerChanged(string sessionId, IEnumerable<TrimmerLocator> trimmerLocators)
		{
			if (trimmerLocators == null)
			{
				return;
			}

			var changedTrimmers = trimmerLocators.Select(locator => locator.ToString()).ToArray();
			this.callback?.TrimmerChanged(sessionId, changedTrimmers);
		}

		// For each given side, reports every CurveType as changed for the side's user program
		// slots. Each curve gets its own clone of the slot array, so listeners that change one
		// array do not affect the others.
		private void OnResponseChanged(string sessionId, IEnumerable<StrictSide> sides, Sideable<InstrumentSelectionData> selectionData)
		{
			if (callback == null)
			{
				return;
			}

			var changedResponseCurves = new Sideable<ChangedResponseCurve[]>();
			foreach (var side in sides)
			{
				var userSlots = ToUserSlots(selectionData.Value(side).Programs.ProgramSetups.Select(e => e.ProgramId).ToList());
				var affectedResponseCurves = new List<ChangedResponseCurve>();
				foreach (CurveType curveType in Enum.GetValues(typeof(CurveType)))
				{
					affectedResponseCurves.Add(new ChangedResponseCurve
					{
						CurveType = curveType,
						Programs = userSlots.Clone() as ProgramSlot[]
					});
				}
				changedResponseCurves.Assign(side, affectedResponseCurves.ToArray());
			}
			callback.ResponseChanged(sessionId, changedResponseCurves);
		}

		// Records, per side, the original setup, the current acoustics and possible options, new
		// possible options and a changed flag, all before any key is written. A side is flagged
		// only if its new Acoustics is non-null and either the side has no original setup or the
		// new acoustics differ from the current ones.
		private AcousticsChange GetAcousticsChange(SessionData session, Sideable<InstrumentSelectionData> instrumentSelection, Sideable<AcousticsConfiguration> newAcoustics)
		{
			var originalAcousticsSetup = GetAcousticsSetup(session);
			var currentPossibleAcousticOptions = new Sideable<AcousticOption[]>();
			var currentAcoustics = new Sideable<AcousticOption[]>();
			var newPossibleAcousticOptions = new Sideable<AcousticOption[]>();
			var acousticsHaveChanged = new Sideable<bool> { Left = false, Right = false };

			foreach (var side in instrumentSelection.StrictSides())
			{
				var originalAcoustics = originalAcousticsSetup.Value(side);
				var newPartialAcoustics = newAcoustics.Value(side);

				// Sides with no new configuration or null Acoustics keep false and null entries.
				if (newPartialAcoustics?.Acoustics != null)
				{
					// Without an original setup, current acoustics and possible options stay null
					// for the side, which HandleSidesWhereAcousticsChanged treats as different.
					if (originalAcoustics != null)
					{
						currentAcoustics.Assign(side, originalAcoustics.Acoustics.Acoustics);
						currentPossibleAcousticOptions.Assign(side, originalAcoustics.PossibleAcousticOptions);

						if (Utilities.AreEqual(newPartialAcoustics.Acoustics, currentAcoustics.Value(side)))
						{
							continue;
						}
					}
					// The option setup list is built with false here, unlike the read paths.
					var theKey = instrumentSelection.Value(side).InstrumentKey;
					var optionSetup = Utilities.BuildOptionsList(theKey, hipcModel, false);

					newPossibleAcousticOptions.Assign(side, GetAvailableAcousticsOptions(theKey, optionSetup).ToArray());

					acousticsHaveChanged.Assign(side, true);
				}
			}

			return new AcousticsChange
			{
				AcousticsSetup = originalAcousticsSetup,
				CurrentPossibleAcousticOptions = currentPossibleAcousticOptions,
				CurrentAcoustics = currentAcoustics,
				NewPossibleAcousticOptions = newPossibleAcousticOptions,
				AcousticsHaveChanged = acousticsHaveChanged
			};
		}

		// Splits the configuration: a FittingLevel becomes the key's fitting level property and
		// all other options are converted and written through SetAcoustics. SingleOrDefault throws
		// if more than one FittingLevel is given. A null configuration sets no fitting level and
		// writes a configuration with null options.
		private void SetAcoustics(InstrumentSelectionData instrument, AcousticsConfiguration acousticsConfiguration)
		{
			var fittingLevel = acousticsConfiguration?.Acoustics.SingleOrDefault(a => a.AcousticType == AcousticType.FittingLevel);
			if (fittingLevel != null)
			{
				instrument.InstrumentKey.SetProperty(new StringProperty
				{
					Name = "HIPC.FittingLevel",
					Value = fittingLevel.Value
				});
			}

			var newAcoustics = new BusinessLogic.AcousticsConfiguration
			{
				AcousticOptions = acousticsConfiguration?.Acoustics.Where(a => a.AcousticType != AcousticType.FittingLevel).Select(Utilities.Convert).ToArray()
			};

			instrument.SetAcoustics(hipcModel, newAcoustics);
		}

		// Returns the sides whose acoustics were handled. A side is considered only if it had an
		// original setup and is flagged as changed; sides flagged only because they had no setup
		// are skipped here. Separately, PossibleAcousticOptionsChanged is raised when the new
		// possible options differ from the current ones or the current ones are null.
		private IEnumerable<StrictSide> HandleSidesWhereAcousticsChanged(SessionData session, Sideable<AcousticsConfiguration> newAcoustics, AcousticsChange	acousticsChange)
		{
			var result = new List<StrictSide>();
			foreach (var side in newAcoustics.StrictSides())
			{
				if (acousticsChange.AcousticsSetup.Value(side) != null && acousticsChange.AcousticsHaveChanged.Value(side))
				{
					if (acousticsChange.CurrentAcoustics.Value(side) == null ||
						!Utilities.AreEqual(newAcoustics.Value(side).Acoustics, acousticsChange.CurrentAcoustics.Value(side)))
					{
						HandleAcousticsChange(session, side);
						result.Add(side);
					}

					if (acousticsChange.NewPossibleAcousticOptions.Value(side) != null)
					{
						if (acousticsChange.CurrentPossibleAcousticOptions.Value(side) == null ||
							!Utilities.AreEqual(acousticsChange.NewPossibleAcousticOptions.Value(side), acousticsChange.CurrentPossibleAcousticOptions.Value(side)))
						{
							OnPossibleAcousticOptionsChanged(session.SessionId, side);
						}
					}
				}
			}
			return result;
		}

		// Example: [User1, User3, X], where X is not a user program, gives [User1, User3]. A null
		// or empty list gives [All], while a non-empty list with no user program gives an empty
		// array.
		private static ProgramSlot[] ToUserSlots(IReadOnlyCollection<ProgramId> affectedProgramIds)
		{
			var affectedSlots = new List<ProgramSlot>();

			if (affectedProgramIds != null && affectedProgramIds.Any())
			{
				affectedSlots.AddRange(affectedProgramIds.Where(affectedProgramId => IsUserProgram(affectedProgramId))
					.Select(affectedProgramId => ToUserProgram(affectedProgramId)));
			}
			else
			{
				affectedSlots.Add(ProgramSlot.All);
			}

			return affectedSlots.ToArray();
		}

		// Only User1 to User4 map to their slots; any other id maps to All.
		private static ProgramSlot ToUserProgram(ProgramId affectedProgramId)
		{
			switch (affectedProgramId)
			{
				case ProgramId.User1:
					return ProgramSlot.User1;

				case ProgramId.User2:
					return ProgramSlot.User2;

				case ProgramId.User3:
					return ProgramSlot.User3;

				case ProgramId.User4:
					return ProgramSlot.User4;

				default:
					return ProgramSlot.All;
			}
		}

		// Compares the enum values directly, so every ProgramId whose value is at most User4's
		// counts as a user program.
		private static bool IsUserProgram(ProgramId affectedProgramId)
		{
			return affectedProgramId <= ProgramId.User4;
		}

		// Builds the partial configuration for one side: the new option first, followed by the
		// current options above it in the order hook, earpiece, tubing, vent, attachment method
		// that still fit with it. The walk stops at the first current option that does not fit.
		// Example: new Tubing T2 with current Hook H, Earpiece E and Tubing T1 gives the prefix
		// [H, E, T1]; if a setup matches T2 with H, then T2 with H and E, the result is [T2, H,
		// E], and T1 is not added because a tubing is already present.
		private static Sideable<BusinessLogic.AcousticsConfiguration> BuildPartialAcoustics(StrictSide side, AcousticOption newOption, Sideable<InstrumentSelectionData> instrumentSelection, IList<OptionSetup> possibleAcoustics)
		{
			var partialAcousticSettings = new Sideable<BusinessLogic.AcousticsConfiguration>();
			if (newOption.AcousticType == AcousticType.FittingLevel)
			{
				return partialAcousticSettings;
			}

			var hearingDeviceConfiguration = instrumentSelection.Value(side).InstrumentKey;

			var acousticOptions = new List<AcousticOption>
			{
				hearingDeviceConfiguration.GetAcousticOption(AcousticType.Hook),
				hearingDeviceConfiguration.GetAcousticOption(AcousticType.Earpiece),
				hearingDeviceConfiguration.GetAcousticOption(AcousticType.Tubing),
				hearingDeviceConfiguration.GetAcousticOption(AcousticType.Vent),
				hearingDeviceConfiguration.GetAcousticOption(AcousticType.AttachmentMethod)
			};

			// If the new type is not among the five, FindIndex gives -1, GetRange(0, 0) gives an
			// empty prefix and the result holds only the new option.
			var index = acousticOptions.FindIndex(option => option.AcousticType.Equals(newOption.AcousticType));
			var acousticsInHierarchy = acousticOptions.GetRange(0, index + 1);

			var newAcoustics = new List<BusinessLogic.AcousticOption> { Utilities.Convert(newOption) };
			foreach (var equivalentAcousticOption in acousticsInHierarchy)
			{
				if (!CanTakeOver(equivalentAcousticOption, newAcoustics, possibleAcoustics))
				{
					break;
				}

				if (!Contains(newAcoustics, equivalentAcousticOption) && !IsUndefined(equivalentAcousticOption))
				{
					newAcoustics.Add(Utilities.Convert(equivalentAcousticOption));
				}
			}

			var newAcousticSetup = new BusinessLogic.AcousticsConfiguration
			{
				AcousticOptions = newAcoustics.ToArray()
			};

			partialAcousticSettings.Assign(side, newAcousticSetup);

			return partialAcousticSettings;
		}

		// True when the option equals any of the six Undefined constants.
		private static bool IsUndefined(AcousticOption acousticOption)
		{
			return acousticOption.Equals(Constants.UndefinedReceiver) ||
				   acousticOption.Equals(Constants.UndefinedHook) ||
				   acousticOption.Equals(Constants.UndefinedEarpiece) ||
				   acousticOption.Equals(Constants.UndefinedTubing) ||
				   acousticOption.Equals(Constants.UndefinedVent) ||
				   acousticOption.Equals(Constants.UndefinedAttachmentMethod);
		}

		// Matches by type only, after mapping to the business-logic type; values are not compared.
		private static bool Contains(IEnumerable<BusinessLogic.AcousticOption> options, AcousticOption option)
		{
			return options.Any(o => o.AcousticType == Utilities.AcousticTypeToBusinessLogicAcousticType(option.AcousticType));
		}

		// Checks that at least one option setup matches every option in newAcoustics plus
		// oldAcoustic (added only if its type is not already there). Filters are chained per
		// option, and the loop stops as soon as none remain. Each Where lambda captures its own
		// foreach variable, so the chained filters keep separate values.
		private static bool CanTakeOver(AcousticOption oldAcoustic, IEnumerable<BusinessLogic.AcousticOption> newAcoustics, IEnumerable<OptionSetup> possibleAcoustics)
		{
			var allNewAcoustics = newAcoustics.ToList();

			if (allNewAcoustics.All(o => o.AcousticType != Utilities.AcousticTypeToBusinessLogicAcousticType(oldAcoustic.AcousticType)))
			{
				allNewAcoustics.Add(Utilities.Convert(oldAcoustic));
			}

			IEnumerable<OptionSetup> matchingOptions = possibleAcoustics;
			foreach (var newAcoustic in allNewAcoustics)
			{
				switch (newAcoustic.AcousticType)
				{
					case BusinessLogic.AcousticType.Earpiece:
						matchingOptions = matchingOptions.Where(a => a.Earpiece.AcousticType == AcousticType.Earpiece && a.Earpiece.Value == newAcoustic.Value);
						break;

					case BusinessLogic.AcousticType.Vent:
						matchingOptions = matchingOptions.Where(a => a.Vent.AcousticType == AcousticType.Vent && a.Vent.Value == newAcoustic.Value);
						break;

					case BusinessLogic.AcousticType.Tubing:
						matchingOptions = matchingOptions.Where(a => a.Tubing.AcousticType == AcousticType.Tubing && a.Tubing.Value == newAcoustic.Value);
						break;

					case BusinessLogic.AcousticType.Hook:
						matchingOptions = matchingOptions.Where(a => a.Hook.AcousticType == AcousticType.Hook && a.Hook.Value == newAcoustic.Value);
						break;

					// A business-logic Receiver is matched against the setup's AttachmentMethod
					// field.
					case BusinessLogic.AcousticType.Receiver:
						matchingOptions = matchingOptions.Where(a => a.AttachmentMethod.AcousticType == AcousticType.AttachmentMethod && a.AttachmentMethod.Value == newAcoustic.Value);
						break;

					default:
						throw new ArgumentOutOfRangeException("CanTakeOver: Unknown AcousticType: " + newAcoustic.AcousticType);
				}

				// Any re-runs the lazy filter chain built so far.
				if (!matchingOptions.Any())
				{
					break;
				}
			}
			return matchingOptions.Any();
		}

		// Builds the choices for every acoustic type from the key and the option setup list. When
		// a fitting level is defined, hooks, earpieces, tubings and vents come only from setups
		// whose receiver equals it. Each type's current value goes first, then the alternatives
		// that fit the current parents. The key's own values are added without a Contains check,
		// so duplicates can occur; AvailableAcousticOptions removes them with Distinct.
		private List<AcousticOption> GetAvailableAcousticsOptions(HipcConfiguration key, IList<OptionSetup> originalOptionSetup)
		{
			var originalHook = key.GetAcousticOption(AcousticType.Hook);
			var originalTubing = key.GetAcousticOption(AcousticType.Tubing);
			var originalVent = key.GetAcousticOption(AcousticType.Vent);
			var originalEarpiece = key.GetAcousticOption(AcousticType.Earpiece);
			var currentReceiver = key.GetAcousticOption(AcousticType.FittingLevel);
			var currentAttachmentMethod = key.GetAcousticOption(AcousticType.AttachmentMethod);
			
			var optionSetup = originalOptionSetup;
			// The fitting level read from the key acts as the current receiver for filtering the
			// setups.
			if (!currentReceiver.Equals(Constants.UndefinedReceiver))
			{
				optionSetup = originalOptionSetup.Where(e => currentReceiver == e.Receiver).ToList();
			}

			var availableAcousticsOptions = new List<AcousticOption>();

			if (!originalHook.Equals(Constants.UndefinedHook))
			{
				availableAcousticsOptions.Add(originalHook);
			}

			foreach (var optionInSetup in optionSetup)
			{
				if (optionInSetup.Hook != null && !optionInSetup.Hook.Equals(Constants.UndefinedHook) && !availableAcousticsOptions.Contains(optionInSetup.Hook))
				{
					availableAcousticsOptions.Add(optionInSetup.Hook);
				}
			}

			if (!originalEarpiece.Equals(Constants.UndefinedEarpiece))
			{
				availableAcousticsOptions.Add(originalEarpiece);
			}

			// Earpieces are offered from setups with the current hook; tubings below are offered
			// from setups with the current hook and earpiece.
			AddOptions(availableAcousticsOptions, GetAllEarpiecesOfTubing(originalHook, optionSetup));

			if (!originalTubing.Equals(Constants.UndefinedTubing))
			{
				availableAcousticsOptions.Add(originalTubing);
			}

			AddOptions(availableAcousticsOptions, GetAllTubingsOfHook(originalHook, originalEarpiece, optionSetup));

			if (!originalVent.Equals(Constants.UndefinedVent))
			{
				availableAcousticsOptions.Add(originalVent);
			}

			if (!currentAttachmentMethod.Equals(Constants.UndefinedAttachmentMethod))
			{
				availableAcousticsOptions.Add(currentAttachmentMethod);
			}

			AddOptions(availableAcousticsOptions, GetAllVentsOfTubing(originalTubing, originalEarpiece, optionSetup));
			AddOptions(availableAcousticsOptions, GetAllVentsOfEarpiece(originalEarpiece, optionSetup));

			// Receivers and attachment methods come from the unfiltered list, so every one stays
			// on offer whatever the current fitting level is.
			AddOptions(availableAcousticsOptions, GetAllReceivers(originalOptionSetup));
			AddOptions(availableAcousticsOptions, GetAllAttachmentMethods(originalOptionSetup));

			// This runs last, so a type with only one entry is dropped no matter which step added
			// it.
			RemoveNoChoiceOptions(availableAcousticsOptions);

			return availableAcousticsOptions;
		}

		// For each AcousticType value, an option that is the only one of its type is removed
		// because it offers no choice. Earpieces are the exception: a single earpiece stays unless
		// it is the undefined one. Example: one Tubing T and two hooks leave the hooks and drop T.
		private void RemoveNoChoiceOptions(ICollection<AcousticOption> availableAcousticsOptions)
		{
			foreach (AcousticType acousticType in Enum.GetValues(typeof(AcousticType)))
			{
				var availableAcousticsOfType =
					availableAcousticsOptions.Where(option => option.AcousticType == acousticType)
						.ToList();

				// remove if only one choice
				if (availableAcousticsOfType.Count == 1)
				{
					// A single earpiece is only removed when it is the undefined one
					if (acousticType != AcousticType.Earpiece || availableAcousticsOfType[0] == Constants.UndefinedEarpiece)
					{
						this.Log().Debug($"Remove {acousticType} from the possible options ");
						availableAcousticsOptions.Remove(availableAcousticsOfType[0]);
					}
				}
			}
		}

		// Skips options already in the collection by equality, so repeated setups add each option
		// once.
		private static void AddOptions(ICollection<AcousticOption> availableAcousticsOptions, IEnumerable<AcousticOption> options)
		{
			foreach (var o in options)
			{
				if (!availableAcousticsOptions.Contains(o))
				{
					availableAcousticsOptions.Add(o);
				}
			}
		}

		// Tubings from setups with the given hook and earpiece; setups without a hook are skipped.
		private static IEnumerable<AcousticOption> GetAllTubingsOfHook(AcousticOption hook, AcousticOption currentEarpiece, IEnumerable<OptionSetup> optionSetup)
		{
			return optionSetup.Where(
				option =>
					option.Hook != null && option.Hook.Equals(hook) &&
					option.Earpiece.Equals(currentEarpiece)).Select(option => option.Tubing);
		}

		// Vents from setups with the given earpiece; setups without an earpiece are skipped.
		private static IEnumerable<AcousticOption> GetAllVentsOfEarpiece(AcousticOption earpiece, IEnumerable<OptionSetup> optionSetup)
		{
			return optionSetup.Where(option => option.Earpiece != null && option.Earpiece.Equals(earpiece)).Select(option => option.Vent);
		}
		
		// Receivers from all setups that have one; the result can repeat values, and AddOptions
		// removes repeats.
		private static IEnumerable<AcousticOption> GetAllReceivers(IEnumerable<OptionSetup> optionSetup)
		{
			return optionSetup.Where(option => option.Receiver != null).Select(option => option.Receiver);
		}

		private static IEnumerable<AcousticOption> GetAllAttachmentMethods(IEnumerable<OptionSetup> optionSetup)
		{
			return optionSetup.Where(option => option.AttachmentMethod != null).Select(option => option.AttachmentMethod);
		}

		private static IEnumerable<AcousticOption> GetAllEarpiecesOfTubing(AcousticOption currentHook, IEnumerable<OptionSetup> optionSetup)
		{
			// Setups without a tubing or without a hook are skipped.
			return optionSetup.Where(
				option => option.Tubing != null && option.Hook != null && option.Hook.Equals(currentHook))
				.Select(option => option.Earpiece);
		}
		
		// Vents from setups with the given tubing and earpiece; setups without a tubing are
		// skipped.
		private static IEnumerable<AcousticOption> GetAllVentsOfTubing(AcousticOption tubing, AcousticOption currentEarpiece, IEnumerable<OptionSetup> optionSetup)
		{
			return optionSetup.Where(option => option.Tubing != null && option.Tubing.Equals(tubing) && option.Earpiece.Equals(currentEarpiece)).Select(option => option.Vent);
		}

		// Prescribes acoustics for the whole selection from the keys' current options and returns
		// one side's result converted to this layer's type. Any null along the chain gives an
		// empty list.
		private List<AcousticOption> GetCurrentAcousticsPrescription(SessionData sessionData, StrictSide side)
		{
			var instrumentSelection = sessionData.InstrumentSelection;
			var selectedAcoustics = GetSelectedAcoustics(instrumentSelection);
			var prescribedAcoustics = prescriptionEngine.PrescribeAcoustics(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), instrumentSelection, selectedAcoustics, sessionData.HcpPreferences);
			return prescribedAcoustics?.Value(side)?.AcousticOptions?.Select(Utilities.Convert).ToList() ?? new List<AcousticOption>();
		}

		// A missing side gets a configuration with null options rather than no configuration.
		private static Sideable<BusinessLogic.AcousticsConfiguration> GetSelectedAcoustics(Sideable<InstrumentSelectionData> instrumentSelection)
		{
			return new Sideable<BusinessLogic.AcousticsConfiguration>
			{
				Left = new BusinessLogic.AcousticsConfiguration
				{
					AcousticOptions = instrumentSelection?.Left?.InstrumentKey.GetAcousticOptions()
				},
				Right = new BusinessLogic.AcousticsConfiguration
				{
					AcousticOptions = instrumentSelection?.Right?.InstrumentKey.GetAcousticOptions()
				}
			};
		}

		// Orders first by the enum value of the type, then by ordinal comparison of the values.
		// Options equal by == give 0 at once. Example: Hook "B" comes before Vent "A" when Hook's
		// type value is lower; Hook "A" comes before Hook "B".
		private static int AcousticsComparison(AcousticOption option1, AcousticOption option2)
		{
			if (option1 == option2)
				return 0;

			if (option1.AcousticType < option2.AcousticType)
				return -1;

			if (option1.AcousticType > option2.AcousticType)
				return 1;

			return string.CompareOrdinal(option1.Value, option2.Value);
		}

		// Copies the values of the partial configuration into the prescribed one for the new
		// option's type and every type above it in the hierarchy. Nothing happens for null inputs,
		// FittingLevel, or a type outside the hierarchy. Example: a new Earpiece with partial
		// [Earpiece E, Hook H] and prescribed [Hook P1, Earpiece P2, Tubing P3] gives [Hook H,
		// Earpiece E, Tubing P3].
		private static void OverwritePrescribedAcousticsFromTopToNewOptionType(AcousticOption newOption, BusinessLogic.AcousticsConfiguration prescribedAcoustics, BusinessLogic.AcousticsConfiguration partialAcoustics)
		{
			if (newOption == null || partialAcoustics == null || prescribedAcoustics == null)
			{
				return;
			}

			// FittingLevel is outside AcousticsConfiguration. See TA-43413
			if (newOption.AcousticType == AcousticType.FittingLevel)
			{
				return;
			}

			var typeOfNewOption = Utilities.AcousticTypeToBusinessLogicAcousticType(newOption.AcousticType);

			var acousticTypeHierarchy = new List<BusinessLogic.AcousticType>
			{
				BusinessLogic.AcousticType.Hook,
				BusinessLogic.AcousticType.Earpiece,
				BusinessLogic.AcousticType.Tubing,
				BusinessLogic.AcousticType.Vent,
				BusinessLogic.AcousticType.Receiver
			};

			var index = acousticTypeHierarchy.FindIndex(type => type.Equals(typeOfNewOption));
			if (index == -1)
			{
				//Not found, do nothing
				return;
			}

			// Types below the changed one keep the prescribed values, so the prescription can
			// adapt them to the new choice.
			var typesToOverwrite = acousticTypeHierarchy.GetRange(0, index + 1);

			foreach (var type in typesToOverwrite)
			{
				// SingleOrDefault throws if either configuration holds two options of the same
				// type; a type missing from either side is left unchanged.
				var prescribedValue = prescribedAcoustics.AcousticOptions.SingleOrDefault(option => option.AcousticType.Equals(type));
				var selectedValue = partialAcoustics.AcousticOptions.SingleOrDefault(option => option.AcousticType.Equals(type));
				if (prescribedValue != null && selectedValue != null)
				{
					prescribedValue.Value = selectedValue.Value;
				}
			}
		}
	}
}
