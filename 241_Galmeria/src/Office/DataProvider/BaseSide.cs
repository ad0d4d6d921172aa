using System;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Holds the office side of Side and StrictSide; two sides are equal when they name the same
    /// office side.
    /// </summary>
    [Serializable]
    public abstract class BaseSide
    {
        protected BaseSide()
        {
        }

        protected BaseSide(OfficeSide side)
        {
            InternalSide = side;
        }

        protected OfficeSide InternalSide { get; set; }

        /// <summary>
        /// True when this side is the given side or is both sides.
        /// </summary>
        protected bool Contains(BaseSide side)
        {
            return InternalSide == OfficeSide.Both || InternalSide == side.InternalSide;
        }

        public override bool Equals(object obj)
        {
            var other = obj as BaseSide;
            return other != null && other.InternalSide == InternalSide;
        }

        public override int GetHashCode()
        {
            return (int)InternalSide;
        }
    }
}
