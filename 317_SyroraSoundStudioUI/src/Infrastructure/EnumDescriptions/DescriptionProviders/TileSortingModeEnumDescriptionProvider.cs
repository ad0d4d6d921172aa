/*
 * Supplies localized descriptions for the two TileSortingMode values, read from
 * EnumsResources.Current. EnumExtensions discovers the class by reflection, so it needs no
 * registration.
 */
using System;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.UI.Pages.Scenes.Library;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions.DescriptionProviders
{
    class TileSortingModeEnumDescriptionProvider : BaseLocalizedEnumDescriptionProvider<TileSortingMode>
    {
        protected override ILocalized<string> GetDescriptionInternal(TileSortingMode value)
        {
            switch (value)
            {
                case TileSortingMode.Title: return EnumsResources.Current.TileSortingModeTitleDescription;
                case TileSortingMode.LastUse: return EnumsResources.Current.TileSortingModeLastUseDescription;
                // An undefined value or a newly added member throws here instead of falling back
                // to its name, so the switch must be kept in step with the enum.
                default: throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
