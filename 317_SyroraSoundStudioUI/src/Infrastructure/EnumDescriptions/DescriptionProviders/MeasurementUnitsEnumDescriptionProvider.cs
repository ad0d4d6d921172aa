/*
 * Maps each handled MeasurementUnits value to its localized description in EnumsResources.Current.
 * EnumExtensions finds this class by reflection, through its direct generic base type, when an
 * enum has no description attribute.
 */
using System;
using Syrora.SoundStudio.Localization;
using Syrora.SoundStudio.Model;

namespace Syrora.SoundStudio.UI.Infrastructure.EnumDescriptions.DescriptionProviders
{
    class MeasurementUnitsEnumDescriptionProvider : BaseLocalizedEnumDescriptionProvider<MeasurementUnits>
    {
        protected override ILocalized<string> GetDescriptionInternal(MeasurementUnits value)
        {
            switch (value)
            {
                case MeasurementUnits.Meters: return EnumsResources.Current.MeasurementUnitsMetersDescription;
                case MeasurementUnits.Feet: return EnumsResources.Current.MeasurementUnitsFeetDescription;
                // Any value not listed above, such as an integer cast to the enum or a member
                // added later, throws rather than falling back. A new member therefore needs its
                // own case here.
                default: throw new ArgumentOutOfRangeException("value", value, null);
            }
        }
    }
}
