/*
 * Puts a cache in front of the response manager service. Response curve requests are answered from
 * cached data where possible, and only the missing definitions are sent to the underlying service.
 * Supported-curve queries go straight to the service. Before the cache is consulted, definitions
 * that name the active program placeholder are rewritten to the session's actual active program.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache;

using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.Composition;

[Export(new[] { typeof(IResponseManager) }, IsSingleton = true)]
internal class ResponseManagerCached : CachedServiceBase<IResponseManager>, IResponseManager
{
	private readonly IResponseManagerCacheDataAccessor cache;

	private readonly IProgramManager programManager;

	[ImportingConstructor]
	public ResponseManagerCached(
		IProgramManager programManager,
		[Instance("ServiceWrapperForCache")]
		Lazy<IResponseManager> service,
		IResponseManagerCacheDataAccessor cache)
		: base(service)
	{
		this.programManager = programManager;
		this.cache = cache;
	}

	#region IResponseManager Members

	public ResponseCurve[] GetResponse(string fittingSessionId, ResponseDefinition[] responseDefinition, bool applySmoothing = true)
	{
		// Runs first so that both the cache lookup and the service call see a concrete program
		// slot instead of ActiveProgram; the caller's definition objects are changed by this.
		ReplaceActivePrograms(fittingSessionId, responseDefinition);

		if (cache.GetCachedData(
				fittingSessionId: fittingSessionId,
				responseDefinition: responseDefinition,
				cachedData: out ResponseCurve[] cachedResponseCurves,
				missingData: out var missingResponseDefinitions))
		{
			return cachedResponseCurves;
		}

		// The fetch delegate is called with only the missing definitions, and its curves are
		// combined with the cached ones so the caller gets both.
		var missingCurves = cache.UpdateCachedData(
			fittingSessionId,
			missingResponseDefinitions,
			definitions => Service.GetResponse(fittingSessionId, definitions, applySmoothing));

		return Utils.Merge(cachedResponseCurves, missingCurves);
	}

	public SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId)
	{
		// Not cached: the service result is passed to a new SupportedResponseCurves on each call.
		return new(Service.GetSupportedResponseCurves(fittingSessionId));
	}

	public SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId, StrictSide side)
	{
		return new(Service.GetSupportedResponseCurves(fittingSessionId, side));
	}

	public SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId, StrictSide side, ProgramSlot program)
	{
		return new(Service.GetSupportedResponseCurves(fittingSessionId, side, program));
	}

	#endregion

	private void ReplaceActivePrograms(string fittingSessionId, ResponseDefinition[] responseDefinition)
	{
		if (responseDefinition is null)
		{
			return;
		}

		var activeProgram = programManager.GetActiveProgram(fittingSessionId);
		foreach (var definition in responseDefinition.Where(definition => definition.Program == ProgramSlot.ActiveProgram))
		{
			definition.Program = activeProgram;
		}
	}
}
