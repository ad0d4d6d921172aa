/*
 * Maps the eight handled Reverberation values to localized descriptions. Each description is read
 * from EnumsResources.Current at call time, so the text comes from whichever resource set is
 * current then. Callers reach it through the base class's GetDescription, or indirectly through
 * EnumExtensions.
 */
using System;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions.DescriptionProviders
{
    class ReverberationEnumDescriptionProvider : BaseLocalizedEnumDescriptionProvider<Reverberation>
    {
        protected override ILocalized<string> GetDescriptionInternal(Reverberation value)
        {
            switch (value)
            {
                case Reverberation.SmallRoom: return EnumsResources.Current.ReverberationSmallRoomDescription;
                case Reverberation.MediumRoom: return EnumsResources.Current.ReverberationMediumRoomDescription;
                case Reverberation.LargeRoom: return EnumsResources.Current.ReverberationLargeRoomDescription;
                case Reverberation.SmallChamber: return EnumsResources.Current.ReverberationSmallChamberDescription;
                case Reverberation.MediumChamber: return EnumsResources.Current.ReverberationMediumChamberDescription;
                case Reverberation.LargeChamber: return EnumsResources.Current.ReverberationLargeChamberDescription;
                case Reverberation.Hall: return EnumsResources.Current.ReverberationHallDescription;
                case Reverberation.OpenSpace: return EnumsResources.Current.ReverberationOpenSpaceDescription;
                // Values outside the eight cases throw rather than fall back to the member name.
                // EnumExtensions does not catch this, and because it calls the provider by
                // reflection, the exception arrives wrapped in a TargetInvocationException.
                default: throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
