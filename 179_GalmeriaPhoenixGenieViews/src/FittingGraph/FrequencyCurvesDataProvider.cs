/*
 * Builds the frequency-response curves for a fitting graph. Each UI curve factory's source curve
 * types become response definitions, the response manager is asked for response curves, and each
 * factory turns those into display curves. Requests and updates take string ids, which are split
 * into business-logic curve types and UI curve types. Factories with no source types build their
 * curves from the selected range alone. Updates change existing Curve objects in place through
 * Update and also report curves to add or rebuild. Subclasses supply the factories and may
 * override how definitions are built and how the two update results are merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine; // BroadbandGrid
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Preferences.Enums;
using Galmeria.Phoenix.GenieViews.Preferences;

namespace Galmeria.Phoenix.GenieViews.FittingGraph;

public abstract class FrequencyCurvesDataProvider : CurveDataProvider
{
	/// <summary>
	/// Adds the curves that were changed in place to the base result's new and removed sets.
	/// </summary>
	protected class BlCurvesUpdateResult : CurvesUpdateResult
	{
		public IEnumerable<Curve> UpdatedCurves { get; set; }

		public BlCurvesUpdateResult(IEnumerable<Curve> newCurves, IEnumerable<Curve> removed, IEnumerable<Curve> updated)
			: base(newCurves, removed)
		{
			UpdatedCurves = updated;
		}
	}

	protected abstract IEnumerable<UiCurvesFactory> UiCurvesFactories { get; }

	protected FrequencyCurvesDataProvider(IHighlightedAreaCurveCache selectedRangeCache, IResponseManager responseManager, IEnumerable<ResponseTypeNode> supportedResponses, GraphConfiguration configuration, StrictSide side, string fittingSessionId, string locale, Func<string, string> labelKeyDecorator = null)
		: base(selectedRangeCache, responseManager, supportedResponses, configuration, side, fittingSessionId, locale, labelKeyDecorator)
	{
	}

	public override IEnumerable<Curve> GetCurves()
	{
		return GetCurves(CreateResponseDefinitions());
	}

	public override IEnumerable<Curve> GetCurves(string[] curveIds)
	{
		List<Curve> foundCurves = new List<Curve>();
		// Ids that parse as CurveType are fetched through every factory whose source types include
		// them. The leftover ids, whose text matches none of those types, are then parsed as UI
		// curve types.
		List<CurveType> matchingBlCurves = ParseCurves(curveIds).ToList();
		foundCurves.AddRange(GetUiCurvesFromBlTypes(matchingBlCurves));
		IEnumerable<UiCurveType> matchingUiCurveTypes = ParseUiCurves(from id in curveIds
			where matchingBlCurves.All((CurveType r) => r.ToString() != id)
			select id);
		PhoenixRange selectedRange = SelectedRange;
		foreach (UiCurvesFactory item in from x in UiCurvesFactories
			where matchingUiCurveTypes.Contains(x.UiCurveType)
			select x)
		{
			// A factory with no source curve types is handed null instead of response curves and
			// builds its curves from the selected range.
			if (item.SourceCurveTypes == null || !item.SourceCurveTypes.Any())
			{
				foundCurves.AddRange(item.GetCurves(null, selectedRange).ToList());
				continue;
			}
			IEnumerable<ResponseDefinition> definitions = CreateResponseDefinitions(item);
			ResponseDefinition[] filteredDefinitions = FilterResponseDefinitions(definitions);
			if (filteredDefinitions.Any())
			{
				// Null entries are dropped before the factory sees them. Unlike the private
				// GetCurves, this path neither stamps the provider's side on the curves nor
				// filters the factories.
				ResponseCurve[] responseCurves = (from c in ResponseManager.GetResponse(base.FittingSessionId, filteredDefinitions)
					where c != null
					select c).ToArray();
				foundCurves.AddRange(item.GetCurves(responseCurves, selectedRange).ToList());
			}
		}
		return foundCurves;
	}

	public override CurvesUpdateResult UpdateCurves(string[] updatedCurves, Curve[] curves)
	{
		// Business-logic ids are updated first. Curves not updated by that pass are then offered
		// to the UI-type pass, which turns UI types into their factories' source types and runs
		// the same business-logic update again.
		IEnumerable<CurveType> updatedCurveTypes = ParseCurves(updatedCurves);
		PhoenixRange selectedRange = SelectedRange;
		BlCurvesUpdateResult blCurvesUpdateResult = UpdateByBlCurves(curves, updatedCurveTypes);
		UiCurveType[] originalUpdatedCurveTypes = ParseUiCurves(updatedCurves).ToArray();
		Curve[] remainingCurves = curves.Except(blCurvesUpdateResult.UpdatedCurves).ToArray();
		// This is null when there are no UI types or no remaining curves, so an override of
		// ProcessUpdatingCurves must accept a null second argument.
		BlCurvesUpdateResult uiCurvesUpdateResult = UpdateByUiCurves(remainingCurves, originalUpdatedCurveTypes);
		BlCurvesUpdateResult dataUpdatedByBlCurves = ProcessUpdatingCurves(blCurvesUpdateResult, uiCurvesUpdateResult);
		// Factories without source types are refreshed in place after the merge, so they add
		// nothing to the returned result.
		foreach (UiCurvesFactory item in UiCurvesFactories.Where((UiCurvesFactory c) => originalUpdatedCurveTypes.Contains(c.UiCurveType) && (c.SourceCurveTypes == null || !c.SourceCurveTypes.Any())))
		{
			UpdateNonBlCurve(item, remainingCurves, selectedRange);
		}
		return dataUpdatedByBlCurves;
	}

	public override void UpdateSelectedRange(Curve[] curvesToUpdate)
	{
		// The base call comes first so that SelectedRange already holds the new range when each
		// factory receives it.
		base.UpdateSelectedRange(curvesToUpdate);
		UiCurvesFactories.ForEach(delegate(UiCurvesFactory c)
		{
			c.UpdateRange(SelectedRange, curvesToUpdate);
		});
	}

	private BlCurvesUpdateResult UpdateByBlCurves(Curve[] curves, IEnumerable<CurveType> updatedCurveTypes)
	{
		// The sequence is made into an array once because it is enumerated twice below.
		CurveType[] updatedCurveTypesArray = updatedCurveTypes as CurveType[] ?? updatedCurveTypes.ToArray();
		IEnumerable<Curve> newCurves = GetUiCurvesFromBlTypes(updatedCurveTypesArray);
		List<Curve> updated = new List<Curve>();
		List<Curve> removed = new List<Curve>();
		foreach (Curve newCurve in newCurves)
		{
			Curve[] curvesToUpdate = (from x in curves
				where CurveDataProvider.IsTheSameCurve(newCurve, x)
				select x).ToArray();
			// A fetched curve that matches no existing curve goes into "removed". That list is
			// passed as the result's first constructor argument, the new curves.
			bool updatedCurve = curvesToUpdate.Length != 0;
			foreach (Curve curve in curvesToUpdate)
			{
				if (curve != null)
				{
					curve.Update(newCurve);
					updated.Add(curve);
				}
			}
			if (!updatedCurve)
			{
				removed.Add(newCurve);
			}
		}
		List<Curve> recreate = new List<Curve>();
		// For each requested type, every factory fed by it whose UI curve was not just updated in
		// place has its existing curve, found by UiCurveType name, queued for re-creation.
		foreach (CurveType blType in updatedCurveTypesArray)
		{
			using (IEnumerator<UiCurvesFactory> enumerator = UiCurvesFactories.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UiCurvesFactory factory = enumerator.Current;
					if (factory.SourceCurveTypes.Contains(blType) && !updated.Any((Curve c) => c.CurveType == factory.UiCurveType.ToString()))
					{
						Curve uiCurve = curves.FirstOrDefault((Curve c) => c.CurveType == factory.UiCurveType.ToString());
						if (uiCurve != null)
						{
							recreate.Add(uiCurve);
						}
					}
				}
			}
		}
		// The argument order puts unmatched fetched curves in the new-curves slot and the curves
		// queued for re-creation in the removed slot.
		return new BlCurvesUpdateResult(removed, recreate, updated);
	}

	private IEnumerable<Curve> GetUiCurvesFromBlTypes(IEnumerable<CurveType> blTypes)
	{
		List<ResponseDefinition> responseDefinitions = new List<ResponseDefinition>();
		// A factory whose sources overlap blTypes contributes definitions for all of its supported
		// source types. Asking for one type can therefore fetch the other types of the same
		// factory.
		UiCurvesFactories.ForEach(delegate(UiCurvesFactory factory)
		{
			List<CurveType> list = factory.SourceCurveTypes.ToList();
			if (blTypes.Intersect(list).Any())
			{
				responseDefinitions.AddRange(CreateResponseDefinitions(factory));
			}
		});
		if (!responseDefinitions.Any())
		{
			return Enumerable.Empty<Curve>();
		}
		return GetCurves(responseDefinitions);
	}

	private BlCurvesUpdateResult UpdateByUiCurves(Curve[] curves, IEnumerable<UiCurveType> curveTypes)
	{
		// Returning null, rather than an empty result, signals that there was nothing to update
		// through UI types.
		if (curveTypes == null || !curveTypes.Any() || curves.Length == 0)
		{
			return null;
		}
		// Each requested UI type is mapped to its factory's source types as strings, and these are
		// parsed back into CurveType values.
		IEnumerable<string> curveIds = (from x in UiCurvesFactories
				where curveTypes.Contains(x.UiCurveType)
				select x).SelectMany((UiCurvesFactory c) => from i in c.SourceCurveTypes
				select i.ToString());
		return UpdateByBlCurves(curves, ParseCurves(curveIds));
	}

	private static void UpdateNonBlCurve(UiCurvesFactory factory, Curve[] curves, PhoenixRange range)
	{
		// Only the first curve whose CurveType equals the factory's UiCurveType name is refreshed,
		// and only from a newly built curve that IsTheSameCurve matches.
		Curve curveToUpdate = curves.FirstOrDefault((Curve c) => c.CurveType == factory.UiCurveType.ToString());
		if (!(curveToUpdate == null))
		{
			Curve newCurve = (from x in factory.GetCurves(null, range).ToList()
				where CurveDataProvider.IsTheSameCurve(curveToUpdate, x)
				select x).FirstOrDefault();
			if (newCurve != null)
			{
				curveToUpdate.Update(newCurve);
			}
		}
	}

	protected virtual BlCurvesUpdateResult ProcessUpdatingCurves(BlCurvesUpdateResult dataUpdatedByBlCurves, BlCurvesUpdateResult dataUpdatedByUiCurves)
	{
		// By default the UI-type result is discarded and only the business-logic result is
		// returned.
		return dataUpdatedByBlCurves;
	}

	protected virtual IEnumerable<ResponseDefinition> CreateResponseDefinitions()
	{
		return UiCurvesFactories.SelectMany(CreateResponseDefinitions);
	}

	protected virtual IEnumerable<ResponseDefinition> CreateResponseDefinitions(UiCurvesFactory factory)
	{
		// Source types missing from Configuration.SupportedCurveTypes are skipped, so a factory
		// can yield no definitions at all.
		return from curveType in factory.SourceCurveTypes
			where Configuration.SupportedCurveTypes.Contains(curveType)
			select CreateResponseDefinition(curveType);
	}

	protected virtual ResponseDefinition CreateResponseDefinition(CurveType curveType)
	{
		// Every definition shares these graph settings taken from the configuration; only the
		// curve type varies from one definition to the next.
		ResponseType responseType = GraphTypeConverter.ToResponseType(Configuration.GraphType, Configuration.CouplerType);
		StimuliType stimuliType = SignalTypeConverter.ToStimulusType(Configuration.SignalType);
		FreeFieldAngle freeFieldAngle = IncidenceAngleConverter.ToFreeFieldAngle(Configuration.IncidenceAngle);
		BroadbandGrid broadbandGrid = BroadbandResolutionConverter.ToBroadbandGrid(Configuration.BroadbandResolution);
		// Only the first configured input level is used. A null or empty list gives 0.0.
		double inputLevel = Configuration.InputLevels?.FirstOrDefault() ?? 0.0;
		return CreateResponseDefinition(curveType, responseType, stimuliType, inputLevel, freeFieldAngle, broadbandGrid);
	}

	protected ResponseDefinition CreateResponseDefinition(CurveType curveType, ResponseType responseType, StimuliType stimuliType, double inputLevel, FreeFieldAngle freeFieldAngle, BroadbandGrid broadbandGrid)
	{
		return new ResponseDefinition
		{
			CurveType = curveType,
			Side = base.Side,
			Program = Configuration.Program,
			ResponseType = responseType,
			Stimuli = inputLevel,
			StimuliType = stimuliType,
			StimuliIncidenceAngle = freeFieldAngle,
			BroadbandGrid = broadbandGrid
		};
	}

	private IEnumerable<Curve> GetCurves(IEnumerable<ResponseDefinition> responseDefinitions)
	{
		if (responseDefinitions != null)
		{
			// Definitions are filtered first, and an empty filtered set returns an empty sequence
			// without calling the response manager.
			ResponseDefinition[] filteredDefinitions = FilterResponseDefinitions(responseDefinitions);
			if (filteredDefinitions.Any())
			{
				// A null or empty response array is logged and gives no curves. Null entries
				// inside the array are logged once and then removed.
				ResponseCurve[] responses = ResponseManager.GetResponse(base.FittingSessionId, filteredDefinitions);
				if (responses == null)
				{
					this.Logger<FrequencyCurvesDataProvider>().Warn("ResponseManager.GetResponse(...) returned null, which is never supposed to happen.");
					return Enumerable.Empty<Curve>();
				}
				if (!responses.Any())
				{
					this.Logger<FrequencyCurvesDataProvider>().Info("ResponseManager.GetResponse(...) returned empty ResponseCurve[].");
					return Enumerable.Empty<Curve>();
				}
				if (responses.Any((ResponseCurve responseCurve) => responseCurve == null))
				{
					this.Logger<FrequencyCurvesDataProvider>().Warn("Some response curve in ResponseCurve[] returned by ResponseManager.GetResponse(string fittingSessionId, ResponseDefinition[] responseDefinition) is null");
				}
				ResponseCurve[] clearedResponses = (from responseCurve in responses
					where responseCurve != null
					select responseCurve).ToArray();
				UICollection<Curve> curves = new UICollection<Curve>();
				PhoenixRange selectedRange = SelectedRange;
				// Each factory whose sources overlap the requested curve types receives the whole
				// cleaned response array, not only its own responses.
				foreach (UiCurvesFactory factory in FilterFactories(UiCurvesFactories, filteredDefinitions))
				{
					List<Curve> newCurves = factory.GetCurves(clearedResponses, selectedRange).ToList();
					foreach (Curve curve in newCurves)
					{
						// Every produced curve is stamped with the provider's side before null
						// curves are filtered out.
						curve.Side = base.Side;
					}
					curves.AddRange(from curve in newCurves
						where curve != null
						select curve);
				}
				return curves;
			}
		}
		return Enumerable.Empty<Curve>();
	}

	private static IEnumerable<UiCurvesFactory> FilterFactories(IEnumerable<UiCurvesFactory> uiCurvesFactories, ResponseDefinition[] responses)
	{
		// The distinct curve types of the definitions decide which factories take part. Factories
		// with null source types are excluded.
		CurveType[] curveTypes = responses.Select((ResponseDefinition c) => c.CurveType).Distinct().ToArray();
		return from c in uiCurvesFactories
			where c.SourceCurveTypes != null && c.SourceCurveTypes.Intersect(curveTypes).Any()
			select c;
	}
}
