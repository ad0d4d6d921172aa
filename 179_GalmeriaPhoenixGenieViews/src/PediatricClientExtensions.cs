/*
 * Reports whether a pediatric client's age group index equals 3; a null client gives false.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews;

public static class PediatricClientExtensions
{
	public static bool HasPediatricInstrument(this PediatricClient pediatricClient)
	{
		if (pediatricClient == null)
		{
			return false;
		}
		return pediatricClient.PediatricAgeGroupIndex == 3;
	}
}
