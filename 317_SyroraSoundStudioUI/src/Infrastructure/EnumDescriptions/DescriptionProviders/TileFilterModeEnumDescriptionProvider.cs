/*
 * Supplies localized descriptions for the three TileFilterMode values, read from
 * EnumsResources.Current. EnumExtensions discovers the class by reflection, so it needs no
 * registration.
 */
using System;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.UI.Pages.Scenes.Library;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions.DescriptionProviders
{
	class TileFilterModeEnumDescriptionProvider : BaseLocalizedEnumDescriptionProvider<TileFilterMode>
	{
		protected override ILocalized<string> GetDescriptionInternal(TileFilterMode value)
		{
			switch (value)
			{
				case TileFilterMode.Custom: return EnumsResources.Current.TileFilterModeCustomDescription;
				case TileFilterMode.Favorites: return EnumsResources.Current.TileFilterModeFavoritesDescription;
				case TileFilterMode.Recent: return EnumsResources.Current.TileFilterModeRecentDescription;
				// An undefined value or a newly added member throws here instead of falling back
				// to its name, so the switch must be kept in step with the enum.
				default: throw new ArgumentOutOfRangeException("value", value, null);
			}
		}
	}
}
