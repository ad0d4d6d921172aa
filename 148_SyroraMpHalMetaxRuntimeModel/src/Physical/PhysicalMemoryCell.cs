/*
 * Holds one byte value with its validity byte; two cells are equal when both bytes match, and the
 * hash combines both by XOR.
 */
using System;

namespace Syrora.MpHal.MetaxRuntimeModel.Physical;

public class PhysicalMemoryCell : IEquatable<PhysicalMemoryCell>
{
    public byte Value { get; set; }
    public byte Valid { get; set; }

    public override bool Equals(object obj)
    {
        if (!(obj is PhysicalMemoryCell c))
        {
            return false;
        }

        return Equals(c);
    }

    public override int GetHashCode()
    {
        // Equal cells always give equal hashes, because the hash reads the same two bytes that
        // Equals compares.
        return Value.GetHashCode() ^ Valid.GetHashCode();
    }

    public override string ToString()
    {
        return "Value: " + Value.ToString() + ", valid: " + Valid.ToString();
    }

    public bool Equals(PhysicalMemoryCell other)
    {
        return Valid == other.Valid && Value == other.Value;
    }
}
