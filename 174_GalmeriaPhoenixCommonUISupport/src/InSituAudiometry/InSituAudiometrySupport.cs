/*
 * Tells whether the in-situ audiogram of the current fitting session has any values for one side
 * or for either side. Both public methods fetch the audiogram afresh for the session and share one
 * private check.
 */
namespace Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;

using System;
using System.Linq;

using BusinessLogic;
using BusinessLogic.ClientManager;
using Composition;

[Export(typeof(IInSituAudiometrySupport), IsSingleton = true)]
public sealed class InSituAudiometrySupport : IInSituAudiometrySupport
{
	private readonly Lazy<IClinicalDataManager> clinicalDataManager;
	private readonly Lazy<IProvideFittingSession> provideFittingSession;

	[ImportingConstructor]
	public InSituAudiometrySupport(Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IProvideFittingSession> provideFittingSession)
	{
		this.clinicalDataManager = clinicalDataManager;
		this.provideFittingSession = provideFittingSession;
	}

	public bool GetHasInSituAudiometryData()
	{
		Sideable<Audiogram> inSituAudiogram = this.clinicalDataManager.Value.GetInSituAudiogram(this.provideFittingSession.Value.SessionId);

		// The audiogram is fetched once and reused for both sides, and the left check
		// short-circuits the right.
		return this.GetHasInSituAudiometryData(StrictSide.Left, inSituAudiogram) || this.GetHasInSituAudiometryData(StrictSide.Right, inSituAudiogram);
	}

	public bool GetHasInSituAudiometryData(StrictSide side)
	{
		Sideable<Audiogram> inSituAudiogram = this.clinicalDataManager.Value.GetInSituAudiogram(this.provideFittingSession.Value.SessionId);
		return this.GetHasInSituAudiometryData(side, inSituAudiogram);
	}

	private bool GetHasInSituAudiometryData(StrictSide side, Sideable<Audiogram> inSituAudiogram)
	{
		if (inSituAudiogram == null)
		{
			return false;
		}

		// A null audiogram, a null side entry or null Values all count as no data.
		return inSituAudiogram.Value(side)?.Values?.Any() ?? false;
	}
}
