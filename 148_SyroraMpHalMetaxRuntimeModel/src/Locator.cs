/*
 * Identifies where a piece of data lives, by kind plus route, offset and file or diet index.
 * Locators are ordered first by runtime type and Kind, then by fields that depend on the kind, and
 * subclasses can replace the last step by overriding Compare. Equality is defined as comparing
 * equal, so it follows the same rules.
 */
namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;

    public class Locator : IComparable<Locator>, IEquatable<Locator>
    {
        public LocatorType Kind { get; set; }

        public int Offset { get; set; }

        public Route Route { get; set; }

        public int? FileIndex { get; set; }

        public int? DietIndex { get; set; }
        public string Link { get; set; }

        public int CompareTo(Locator other)
        {
            // A null argument sorts before any locator.
            if (other == null) return 1;
            // Locators of different runtime types are ordered only by their Kind values.
            if (GetType() != other.GetType()) return (int)Kind - (int)other.Kind;
            return Compare(other);
        }

        protected virtual int Compare(object other)
        {
            return CompareLocator(other as Locator);
        }

        private int CompareLocator(Locator other)
        {
            if (other == null) return 1;
            if (Kind != other.Kind)
            {
                // File and Diet locators are not split by Kind. Both fall through to the index
                // comparison below.
                if(!IsDietOrFileIndexLocator(Kind) || !IsDietOrFileIndexLocator(other.Kind))
                    return (int) Kind - (int) other.Kind;
            }
            // Raw and RawFlash locators of the same kind always compare equal, whatever their
            // other fields.
            if (Kind == LocatorType.Raw || Kind == LocatorType.RawFlash) return 0;

            // NoC (NVRAM) locators are ordered by route, then by offset.
            if (Kind == LocatorType.NoC)
            {
                var routeCompare = this.Route.CompareTo(other.Route);
                if (routeCompare == 0) return this.Offset - other.Offset;
                return routeCompare;
            }

            // A missing FileIndex sorts before a present one. When both are missing, DietIndex
            // decides in the same way. For example, File,2 against File,5 gives -3, and a File
            // locator with no FileIndex against a Diet locator with DietIndex 3 gives -1.
            if (!FileIndex.HasValue && !other.FileIndex.HasValue)
            {
                if (!DietIndex.HasValue && !other.DietIndex.HasValue) return 0;
                if (!DietIndex.HasValue) return -1;
                if (!other.DietIndex.HasValue) return 1;
                return DietIndex.Value - other.DietIndex.Value;
            }
            if (!FileIndex.HasValue) return -1;
            if (!other.FileIndex.HasValue) return 1;
            return FileIndex.Value - other.FileIndex.Value;
        }

        private static bool IsDietOrFileIndexLocator(LocatorType locatorType)
        {
            return locatorType == LocatorType.File || locatorType == LocatorType.Diet;
        }

        public static bool operator <(Locator left, Locator right)
        {
            return left.CompareTo(right) < 0;
        }

        public static bool operator >(Locator left, Locator right)
        {
            return left.CompareTo(right) > 0;
        }

        public static bool operator ==(Locator left, Locator right)
        {
            // Two nulls are equal; a single null is unequal.
            if (left is null || right is null)
            {
                return left is null && right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(Locator left, Locator right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Equality is CompareTo returning zero, so two Raw locators are equal even when their
        /// routes differ.
        /// </summary>
        public bool Equals(Locator other)
        {
            return this.CompareTo(other) == 0;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Runtime types must match exactly before the comparison is used.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Locator) obj);
        }

        public override int GetHashCode()
        {
            // A constant hash stays consistent with Equals, which can call locators with different
            // field values equal.
            return 0;
        }

        public override string ToString()
        {
            if (Kind == LocatorType.File) return Kind + "," + FileIndex;
            if (Kind == LocatorType.Diet) return Kind + "," + DietIndex;
            if (Kind == LocatorType.Raw) return Kind.ToString();
            // RawFlash, NoC and the remaining kinds print their Route.
            return Kind + "," + Route;
        }

        public static bool operator <=(Locator left, Locator right)
        {
            return left < right || left == right;
        }

        public static bool operator >=(Locator left, Locator right)
        {
            return left > right || left == right;
        }
    }
}
