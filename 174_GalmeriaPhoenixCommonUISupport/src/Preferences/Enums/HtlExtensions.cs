/*
 * Maps HtlStartLevel members to signed decibel offsets for arithmetic.
 */
using System.Linq;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences.Enums
{
	public static class HtlExtensions
	{
		/// <summary>
		/// Converts from level enum into integer level value.
		/// </summary>
		public static int GetNumericValue(this HtlStartLevel grade)
		{
			switch (grade)
			{
				case HtlStartLevel.Decibels10Above:
					return 10;
				case HtlStartLevel.Decibels20Above:
					return 20;
				case HtlStartLevel.Decibels30Above:
					return 30;
				case HtlStartLevel.Decibels20Below:
					return -20;
				// Every unlisted member falls through to the return of 0.
				default:
					break;
			}

			return 0;
		}
	}
}
