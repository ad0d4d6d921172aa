/*
 * Supplies localized descriptions for the two SoundSortingMode values, read from
 * EnumsResources.Current. EnumExtensions discovers the class by reflection, so it needs no
 * registration.
 */
using System;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.UI.Pages.AddSound;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions.DescriptionProviders
{
    class SoundSortingModeEnumDescriptionProvider : BaseLocalizedEnumDescriptionProvider<SoundSortingMode>
    {
        protected override ILocalized<string> GetDescriptionInternal(SoundSortingMode value)
        {
            switch(value)
            {
                case SoundSortingMode.Name: return EnumsResources.Current.SoundSortingModeNameDescription;
                case SoundSortingMode.Date: return EnumsResources.Current.SoundSortingModeDateDescription;
                // An undefined value or a newly added member throws here instead of falling back
                // to its name, so the switch must be kept in step with the enum.
                default: throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
