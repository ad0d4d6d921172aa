/*
 * Decides whether a speech-mapping curve may be added for an input level: the level must be in the
 * configured list, unless no list was given, and the curve type must belong to one of the
 * configured curve type ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI.Support.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public class CanAddAidedCurve : ICanAddCurve
    {
        protected readonly IEnumerable<double> InputLevels;
        protected readonly IEnumerable<SpeechmappingCurveTypeId> CurveTypes;

        public CanAddAidedCurve(IEnumerable<double> inputLevels, IEnumerable<SpeechmappingCurveTypeId> curveTypes)
        {
            InputLevels = inputLevels;
            CurveTypes = curveTypes;
        }

        public virtual bool CanAddCurve(double inputLevel, UiCurveType type)
        {
            if (InputLevels == null)
            {
                return CanAddCurve(type);
            }

            // The tolerance is double.Epsilon, so in practice a level matches only when it equals
            // a listed value exactly.
            return InputLevels.Any(c => Math.Abs(inputLevel - c) < double.Epsilon) && CanAddCurve(type);
        }

        private bool CanAddCurve(UiCurveType type)
        {
            // A null list of curve types allows no curve at all.
            return CurveTypes != null && CurveTypes.Any(c => SpeechmappingCurveIdConverter.ToCurveTypes(c).Contains(type));
        }
    }
}
