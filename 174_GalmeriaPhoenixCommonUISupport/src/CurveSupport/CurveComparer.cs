using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.CurveSupport
{
    /// <summary>
    /// Two curves count as the same when type, side and Z match. Other curve data is ignored.
    /// </summary>
    public class CurveComparer : IEqualityComparer<Curve>
    {
        #region Implementation of IEqualityComparer<in Curve>

        public bool Equals(Curve curve1, Curve curve2) => IsTheSameCurve(curve1, curve2);

        public int GetHashCode(Curve curve)
        {
            // The hash uses only type, side and Z, as equality does; Z of zero is normalised so 0 and -0 hash alike.
            unchecked
            {
                int hash = curve.CurveType.GetHashCode();
                hash = (hash * 397) ^ curve.Side.GetHashCode();
                hash = (hash * 397) ^ (curve.Z == 0 ? 0.0 : curve.Z).GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Comparing against double.Epsilon means the Z values must in effect be exactly equal.
        /// </summary>
        private bool IsTheSameCurve(Curve curve1, Curve curve2) => 
            curve1.CurveType == curve2.CurveType && curve1.Side == curve2.Side &&
            Math.Abs(curve1.Z - curve2.Z) < double.Epsilon;

        #endregion Implementation of IEqualityComparer<in Curve>
    }
}
