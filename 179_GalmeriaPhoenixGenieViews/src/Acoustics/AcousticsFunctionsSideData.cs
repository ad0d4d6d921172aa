/*
 * Builds, for one side, the acoustic categories a user can pick from, each holding one command per
 * possible option. Setup checks the side for an instrument and groups the possible options by
 * AcousticType. It marks the current selection, hides some categories for a lone custom earpiece
 * and sorts the options. It then publishes the categories with more than one option and sets the
 * prescribed markers. Each command's Id is the option Value, which sorting, the custom-earpiece
 * check and prescribed matching all rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.Acoustics
{
	public class AcousticsFunctionsSideData : PhoenixLanguageAwareBase
	{
		public enum InstrumentType
		{
			None,
			CustomStyle,
			NonCustomStyle
		}

		private readonly Lazy<ISortingService> sortingService;
		private readonly Lazy<ISelectionSupport> selectionSupport;
		/// <summary>
		/// Only option types in this list become categories; possible options of any other
		/// AcousticType are skipped in Setup.
		/// </summary>
		private readonly AcousticType[] acousticsPossibleToChange = {
																		AcousticType.Device,
																		AcousticType.Earpiece,
																		AcousticType.Tubing,
																		AcousticType.WindGuard,
																		AcousticType.IdTag,
																		AcousticType.CollectionVent,
																		AcousticType.CollectionVentCustomStyle
																	};

		// The constructor AcousticsSideData (base call) and SelectableAcousticsData call; no file held it
		public AcousticsFunctionsSideData(Lazy<ISortingService> sortingService, Lazy<ISelectionSupport> selectionSupport)
		{
			this.sortingService = sortingService;
			this.selectionSupport = selectionSupport;
			AcousticsFunctions = new UICollection<AcousticsFunctionData>();
		}

		public InstrumentType AvailableInstrument
		{
			get
			{
				return GetBackingValue<InstrumentType>(nameof(AvailableInstrument));
			}

			set
			{
				SetBackingValue(value, nameof(AvailableInstrument));
			}
		}

		public UICollection<AcousticsFunctionData> AcousticsFunctions { get; }

		/// <summary>
		/// With no instrument on the side, existing functions are cleared only when zentatraEnabled is
		/// true, otherwise the previous list stays shown.
		/// </summary>
		public void Setup(Action<AcousticOption> action, AcousticsSetup acousticsSetup, StrictSide side, bool zentatraEnabled = false)
		{
			// Reset first so the property reads None after the early return when the side has no
			// instrument.
			AvailableInstrument = InstrumentType.None;

			if (!selectionSupport.Value.HasInstrument(side))
			{
				if (zentatraEnabled)
				{
					AcousticsFunctions.Clear();
				}

				return;
			}

			var instrumentKey = selectionSupport.Value.Instruments[side];
			var customInstrument = InstrumentFeatures.IsCustom(instrumentKey.InstrumentId);
			AvailableInstrument = customInstrument ? InstrumentType.CustomStyle : InstrumentType.NonCustomStyle;

			var acousticsFunctions = new Dictionary<AcousticType, AcousticsFunctionData>();

			// Grouping goes through the dictionary, so each AcousticType yields one function whose
			// Options keep their arrival order until sorted below.
			foreach (var acousticOption in acousticsSetup.PossibleAcousticOptions.Where(c => acousticsPossibleToChange.Contains(c.AcousticType)))
			{
				if (!acousticsFunctions.TryGetValue(acousticOption.AcousticType, out AcousticsFunctionData function))
				{
					// For the Earpiece type this gives Id "AcousticsGroup.Earpiece" and label key
					// "Earpiece"; the Id also keys the sorting below.
					function = new AcousticsFunctionData { IsVisible = true, Id = "AcousticsGroup." + acousticOption.AcousticType, LabelKey = acousticOption.AcousticType.ToString() };
					acousticsFunctions.Add(acousticOption.AcousticType, function);
				}

				UICommand acousticOptionCommand = CreateAcousticOptionCommand(action, acousticOption, instrumentKey, AvailableInstrument == InstrumentType.CustomStyle);
				function.Options.Add(acousticOptionCommand);

				// If several options of one type are in the current acoustics, the last one added
				// becomes SelectedItem.
				if (acousticsSetup.Acoustics.Acoustics.Contains(acousticOption))
				{
					function.SelectedItem = acousticOptionCommand;
				}
			}

			// Applies only when the earpiece category has exactly one option and that option's Id,
			// its Value, is a custom earpiece.
			if (acousticsFunctions.TryGetValue(AcousticType.Earpiece, out AcousticsFunctionData earpieceAction) &&
				earpieceAction.Options.Count == 1 &&
				InstrumentFeatures.IsCustomEarpiece(earpieceAction.Options[0].Id))
			{
				// in Genie INT there is only possible to choose 1 earpiece (depending on the instrument)
				// the device and tubing categories are hidden as well
				earpieceAction.IsVisible = false;

				if (acousticsFunctions.TryGetValue(AcousticType.Tubing, out AcousticsFunctionData tubingAction))
				{
					tubingAction.IsVisible = false;
				}

				if (acousticsFunctions.TryGetValue(AcousticType.Device, out AcousticsFunctionData deviceAction))
				{
					deviceAction.IsVisible = false;
				}
			}

			foreach (var newFunction in acousticsFunctions.Values)
			{
				// The function Id goes to the sorting service along with Id and Label selectors;
				// Reset then swaps in the sorted order.
				var sortedOptions = sortingService.Value.Sort(newFunction.Id, newFunction.Options, d => d.Id, d => d.Label);
				newFunction.Options.Reset(sortedOptions);
			}

			// The empty options are for iCanHear etc. and should therefore not be viewed here in the Fitting Assistant
			AcousticsFunctions.Reset(acousticsFunctions.Values.Where(c => c.Options.Count > 1));

			// Runs after AcousticsFunctions is replaced, because markers are set only on options
			// of published functions.
			UpdatePrescribedMarkers(acousticsSetup.PrescribedAcoustics.Acoustics);
		}

		private static UICommand CreateAcousticOptionCommand(Action<AcousticOption> action, AcousticOption option, InstrumentKey instrumentKey, bool isCustomStyle)
		{
			// The lambda captures this option, so running the command passes exactly it to the
			// caller's action.
			var command = new UICommand(() => action(option))
			{
				Id = option.Value
			};

			// The label comes from a delegate, so the lookup in GetOptionLabel runs when the label
			// is requested rather than here.
			command.SetResourceLabelDelegate(() => GetOptionLabel(option, instrumentKey, isCustomStyle));

			return command;
		}

		private static string GetOptionLabel(AcousticOption option, InstrumentKey instrumentKey, bool isCustomStyle)
		{
			var acousticOption = AcousticStringProvider.GetVersionedAcousticOptionKey(instrumentKey, option.Value);
			var isCollectVentCategory = option.Value.Contains("CollectionVent");

			// Key is "String." plus the versioned option key, with ".CustomStyle" appended only
			// for a custom-style instrument whose option Value contains "CollectionVent".
			return PhoenixStringExtension.GetString("String." + acousticOption + (isCustomStyle && isCollectVentCategory ? ".CustomStyle" : string.Empty));
		}

		public void UpdatePrescribedMarkers(AcousticOption[] prescribedAcoustics)
		{
			foreach (var item in AcousticsFunctions.SelectMany(function => function.Options))
			{
				// Every option is recomputed, so a marker clears once its Id matches no prescribed
				// Value; an empty array clears them all.
				item.IsPreferred = prescribedAcoustics.Any(option => option.Value == item.Id);
			}
		}
	}
}
