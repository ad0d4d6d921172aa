/*
 * Wraps a path of strings so that two inputs with the same strings in the same order compare equal
 * and share a hash code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public sealed class StateMachineConditionInput : IEquatable<StateMachineConditionInput>
    {
        public StateMachineConditionInput(String[] fullPath)
        { FullPath = fullPath; }

        public IReadOnlyList<String> FullPath { get; }

        public bool Equals(StateMachineConditionInput other)
        {
            if (other == null)
            { return false; }
            // A null path equals only another null path, and never a non-null one.
            if (other.FullPath == null || FullPath == null)
            { return other.FullPath == FullPath; }

            return FullPath.SequenceEqual(other.FullPath);
        }

        public override bool Equals(object obj)
        { return this.Equals(obj as StateMachineConditionInput); }

        public override int GetHashCode()
        {
            Int32 hashCode = 19;
            if (FullPath == null)
            { return hashCode; }
            foreach (var member in FullPath)
            { hashCode = (hashCode * 31) + (member?.GetHashCode() ?? 0); }
            return hashCode;
        }
    }
}
