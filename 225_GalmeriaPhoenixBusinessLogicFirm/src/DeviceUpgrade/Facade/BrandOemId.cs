/*
 * Checks whether an OEM id is allowed for a brand name by matching the brand case-insensitively
 * and looking the id up in that brand's fixed list. Two brand names share one list, unknown brands
 * always fail, and a null brand throws NullReferenceException.
 */
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
	internal static class BrandOemId
	{
		private static readonly int[] Belmerex = { 1, 129, 137 };
		private static readonly int[] Belverio = { 8, 9 };
		private static readonly int[] Sonic = { 15, 9 };
		private static readonly int[] Zentevik = { 32 };

		public static bool IsValid(string brand, int oemId)
		{
			switch (brand.ToUpperInvariant())
			{
				case("BELMEREX"):
				case("OTICONMEDICAL"):
					return Belmerex.Contains(oemId);
				case("BELVERIO"):
					return Belverio.Contains(oemId);
				case("SONIC"):
					return Sonic.Contains(oemId);
				case("ZENTEVIKLANMERIX"):
					return Zentevik.Contains(oemId);
				default:
					return false;
			}
		}
	}
}
