// Stand-in for Dahomey.Cbor (not served): the CBOR object model the code uses.
using System.Globalization;

namespace Dahomey.Cbor.ObjectModel
{
    public enum CborValueType
    {
        Map,
        Array,
        Integer,
        Negative,
        Single,
        Double,
        Boolean,
        TextString,
        ByteString,
        Null,
    }

    public abstract class CborValue
    {
        public abstract CborValueType Type { get; }

        public virtual T Value<T>()
        {
            throw new InvalidCastException($"A CBOR {Type} has no value of type {typeof(T)}");
        }

        public static implicit operator CborValue(bool value) => new CborPrimitive(CborValueType.Boolean, value);
        public static implicit operator CborValue(ushort value) => new CborPrimitive(CborValueType.Integer, (ulong)value);
        public static implicit operator CborValue(int value) => value < 0 ? new CborPrimitive(CborValueType.Negative, (long)value) : new CborPrimitive(CborValueType.Integer, (ulong)value);
        public static implicit operator CborValue(uint value) => new CborPrimitive(CborValueType.Integer, (ulong)value);
        public static implicit operator CborValue(long value) => value < 0 ? new CborPrimitive(CborValueType.Negative, value) : new CborPrimitive(CborValueType.Integer, (ulong)value);
        public static implicit operator CborValue(ulong value) => new CborPrimitive(CborValueType.Integer, value);
        public static implicit operator CborValue(float value) => new CborPrimitive(CborValueType.Single, value);
        public static implicit operator CborValue(double value) => new CborPrimitive(CborValueType.Double, value);
        public static implicit operator CborValue(string value) => value == null ? CborPrimitive.Null : new CborPrimitive(CborValueType.TextString, value);
        public static implicit operator CborValue(ReadOnlyMemory<byte> value) => new CborPrimitive(CborValueType.ByteString, value);
    }

    /// <summary>A scalar CBOR value (integer, float, boolean, text, bytes or null).</summary>
    internal sealed class CborPrimitive : CborValue
    {
        internal static readonly CborPrimitive Null = new CborPrimitive(CborValueType.Null, null);

        internal CborPrimitive(CborValueType type, object value)
        {
            Type = type;
            RawValue = value;
        }

        public override CborValueType Type { get; }

        internal object RawValue { get; }

        public override T Value<T>()
        {
            if (RawValue is T typed)
            {
                return typed;
            }

            if (RawValue == null || RawValue is ReadOnlyMemory<byte>)
            {
                return base.Value<T>();
            }

            return (T)Convert.ChangeType(RawValue, typeof(T), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            switch (RawValue)
            {
                case null:
                    return "null";
                case bool b:
                    return b ? "true" : "false";
                case ReadOnlyMemory<byte> bytes:
                    return Convert.ToHexString(bytes.Span);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return RawValue.ToString();
            }
        }

        public override bool Equals(object obj)
        {
            return obj is CborPrimitive other && other.Type == Type && Equals(other.RawValue, RawValue);
        }

        public override int GetHashCode() => HashCode.Combine(Type, RawValue);
    }

    public class CborArray : CborValue, IList<CborValue>
    {
        private readonly List<CborValue> items;

        public CborArray()
        {
            items = new List<CborValue>();
        }

        public CborArray(IEnumerable<CborValue> values)
        {
            items = new List<CborValue>(values);
        }

        public override CborValueType Type => CborValueType.Array;

        public CborValue this[int index] { get => items[index]; set => items[index] = value; }

        public int Count => items.Count;

        public bool IsReadOnly => false;

        public void Add(CborValue item) => items.Add(item);

        public void Clear() => items.Clear();

        public bool Contains(CborValue item) => items.Contains(item);

        public void CopyTo(CborValue[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        public IEnumerator<CborValue> GetEnumerator() => items.GetEnumerator();

        public int IndexOf(CborValue item) => items.IndexOf(item);

        public void Insert(int index, CborValue item) => items.Insert(index, item);

        public bool Remove(CborValue item) => items.Remove(item);

        public void RemoveAt(int index) => items.RemoveAt(index);

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "[" + string.Join(", ", items.Select(i => i?.ToString() ?? "null")) + "]";
    }

    /// <summary>A CBOR map; keeps the order in which the pairs were added or read.</summary>
    public class CborObject : CborValue, IEnumerable<KeyValuePair<CborValue, CborValue>>
    {
        /// <summary>
        /// Pairs sit in a list, so this stub offers no key lookup, indexer or removal, and Add
        /// scans every pair to reject a duplicate key. Dahomey.Cbor's CborObject is a dictionary of
        /// CborValue keys.
        /// </summary>
        private readonly List<KeyValuePair<CborValue, CborValue>> pairs = new List<KeyValuePair<CborValue, CborValue>>();

        public override CborValueType Type => CborValueType.Map;

        public int Count => pairs.Count;

        public void Add(CborValue key, CborValue value)
        {
            if (pairs.Any(p => Equals(p.Key, key)))
            {
                throw new ArgumentException($"An item with the same key has already been added. Key: {key}");
            }

            pairs.Add(new KeyValuePair<CborValue, CborValue>(key, value));
        }

        public IEnumerator<KeyValuePair<CborValue, CborValue>> GetEnumerator() => pairs.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => "{" + string.Join(", ", pairs.Select(p => $"{p.Key}: {p.Value?.ToString() ?? "null"}")) + "}";
    }
}
