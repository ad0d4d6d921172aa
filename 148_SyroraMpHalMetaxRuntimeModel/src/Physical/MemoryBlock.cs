using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MetaxRuntimeModel.Physical;

/// <summary>
/// Represents a memory block.
/// Block is defined as sequence of physical cells
/// </summary>
public class MemoryBlock<T> : IComparable<MemoryBlock<T>> where T : IEquatable<T>, IComparable<T>
{
    /// <summary>
    /// Locator and Address together define the ordering and equality of blocks. Length and Width
    /// take no part in either.
    /// </summary>
    public T Locator { get; set; }
    public int Address { get; set; }
    public int Length { get; set; }
    public int Width { get; set; }
    public IList<PhysicalMemoryCell> Cells { get; private set; }

    public MemoryBlock(T locator, int address, int length, int width)
    {
        this.Locator = locator;
        this.Address = address;
        Length = length;
        Width = width;
        Cells = new List<PhysicalMemoryCell>();
    }

    /// <summary>
    /// Fills the block with Length cells whose value and validity mask are both zero.
    /// </summary>
    public void InitializeDataBuffer()
    {
        Cells = new List<PhysicalMemoryCell>(Length);
        for (int i = 0; i < Length; i++)
        {
            var temp = new PhysicalMemoryCell
            {
                Valid = 0,
                Value = 0
            };
            Cells.Add(temp);
        }
    }

    /// <summary>
    /// Fills the block from data, with every cell marked fully valid by the mask 0xFF. The data
    /// length must equal Length.
    /// </summary>
    public void InitializeDataBuffer(byte[] data)
    {
        if (data.Length != Length)
            throw new ArgumentException("Dimensions mismatch!");

        Cells = new List<PhysicalMemoryCell>(Length);

        for (int i = 0; i < Length; i++)
        {
            var temp = new PhysicalMemoryCell
            {
                Valid = 0xFF,
                Value = data[i]
            };
            Cells.Add(temp);
        }
    }

    /// <summary>
    /// Creates cells based on input data and validity mask
    /// </summary>
    /// <param name="data">Actual values to put in block</param>
    /// <param name="mask">Validity mask</param>
    public void InitializeDataBuffer(byte[] data, byte[] mask)
    {
        if (data.Length != Length || mask.Length != Length)
            throw new ArgumentException("Dimensions mismatch!");

        Cells = new List<PhysicalMemoryCell>(Length);

        for (int i = 0; i < Length; i++)
        {
            var temp = new PhysicalMemoryCell
            {
                Valid = mask[i],
                Value = data[i]
            };

            Cells.Add(temp);
        }
    }

    /// <summary>
    /// Gets data from block and interleaves with validity mask,
    /// if any of the cells are invalid
    /// </summary>
    /// <returns>Interleaved values and masks if any of the cells are invalid</returns>
    public byte[] GetWriteData(int offset, int dataLength, int blockWidth)
    {
        bool isArrayContainsInvalids = false;

        var data = new byte[dataLength];
        var valids = new byte[dataLength];

        for (int i = 0; i < dataLength; i++)
        {
            valids[i] = Cells[i + offset].Valid;
            data[i] = Cells[i + offset].Value;
            isArrayContainsInvalids |= valids[i] != 0xFF;
        }

        if (isArrayContainsInvalids)
        {
            // Masks and data alternate in groups. Width 4 uses groups of 4 masks then 4 data
            // bytes; any other width uses 1 mask then 1 data byte. For example, with width 4 and 8
            // bytes the layout is M0-M3 D0-D3 M4-M7 D4-D7. A shorter last group keeps the same
            // order, so 6 bytes give M0-M3 D0-D3 M4-M5 D4-D5.
            int interleavingSize = blockWidth == 4 ? 8 : 2;

            int halfInterleavingSize = interleavingSize / 2;

            var validsValues = new byte[data.Length * 2];

            for (int i = 0, k = 0, m = 0; i < validsValues.Length; i++)
            {
                int groupStart = i - i % interleavingSize;
                if (i - groupStart < Math.Min(halfInterleavingSize, (validsValues.Length - groupStart) / 2))
                {
                    validsValues[i] = valids[k++];
                }
                else
                {
                    validsValues[i] = data[m++];
                }
            }

            return validsValues;
        }

        return data;
    }

    /// <summary>
    /// Blocks are ordered by Locator first and then by Address. Subtracting the addresses can
    /// overflow when they are far apart.
    /// </summary>
    public int CompareTo(MemoryBlock<T> other)
    {
        if (other == null) return 1;

        if (Locator.Equals(other.Locator))
        {
            return Address - other.Address;
        }

        return Locator.CompareTo(other.Locator);
    }

    public bool Equals(MemoryBlock<T> other)
    {
        return other != null && CompareTo(other) == 0;
    }

    public override string ToString()
    {
        return Locator?.ToString() + ", address: " + Address + ", length: " + Length;
    }

    public static bool operator <(MemoryBlock<T> left, MemoryBlock<T> right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator >(MemoryBlock<T> left, MemoryBlock<T> right)
    {
        return left.CompareTo(right) > 0;
    }

    /// <summary>
    /// Two null operands compare equal. A null left operand with a non-null right operand compares
    /// unequal.
    /// </summary>
    public static bool operator ==(MemoryBlock<T> left, MemoryBlock<T> right)
    {
        if (left is null) return right is null;

        return left.Equals(right);
    }

    public static bool operator !=(MemoryBlock<T> left, MemoryBlock<T> right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        return obj.GetType() == GetType() && Equals((MemoryBlock<T>)obj);
    }

    /// <summary>
    /// Returns a constant, which stays consistent with Equals because every block gets the same
    /// hash. It also puts all blocks into one bucket.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }

    /// <summary>
    /// With a null left operand, this throws through CompareTo.
    /// </summary>
    public static bool operator <=(MemoryBlock<T> left, MemoryBlock<T> right)
    {
        return left < right || left == right;
    }

    public static bool operator >=(MemoryBlock<T> left, MemoryBlock<T> right)
    {
        return left > right || left == right;
    }
}
