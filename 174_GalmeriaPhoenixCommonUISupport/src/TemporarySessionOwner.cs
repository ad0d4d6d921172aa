/*
 * Identifies who owns a temporary session by a name string. Two owners are equal when they have
 * the same runtime type and the same name, and the hash code follows the name. The nested
 * CommonOwners class holds fixed shared instances whose names come from their own field names.
 */
using System.Runtime.CompilerServices;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class TemporarySessionOwner
    {
        public string Name { get; }

        protected TemporarySessionOwner(string name)
        {
            Name = name;
        }

        /// <summary>
        /// When called from a static field initializer, CallerMemberName supplies the field's name,
        /// so the AutoFitMeasurement field gets an owner named "AutoFitMeasurement".
        /// </summary>
        protected static TemporarySessionOwner Create([CallerMemberName] string name = "")
        {
            return new TemporarySessionOwner(name);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj == this)
                return true;

            // Matching runtime types are required, so a derived owner is never equal to a base
            // owner with the same name.
            if (obj.GetType() != GetType())
                return false;

            return Equals((TemporarySessionOwner)obj);
        }

        private bool Equals(TemporarySessionOwner owner)
        {
            return owner.Name == Name;
        }

        public static bool operator ==(TemporarySessionOwner owner1, TemporarySessionOwner owner2)
        {
            // The static object.Equals returns true for two nulls and false when only one side is
            // null. Otherwise it calls the overridden Equals, so this operator does not call
            // itself.
            return Equals(owner1, owner2);
        }

        public static bool operator !=(TemporarySessionOwner owner1, TemporarySessionOwner owner2)
        {
            return !Equals(owner1, owner2);
        }

        public override int GetHashCode()
        {
            // Only Name feeds the hash, which keeps it consistent with Equals. A null name hashes
            // to 0.
            return Name?.GetHashCode() ?? 0;
        }

        public class CommonOwners
        {
            public static readonly TemporarySessionOwner AutoFitMeasurement = Create();
            public static readonly TemporarySessionOwner AutoFitInitial = Create();
            public static readonly TemporarySessionOwner AutoFitFinish = Create();
            public static readonly TemporarySessionOwner VerifitMeasurement = Create();
            public static readonly TemporarySessionOwner VerifitInitial = Create();
            public static readonly TemporarySessionOwner RemSettings = Create();
            public static readonly TemporarySessionOwner PersonalMemento = Create();
            public static readonly TemporarySessionOwner Acoustics = Create();
            public static readonly TemporarySessionOwner InstrumentSelection = Create();
            public static readonly TemporarySessionOwner PreviousSelection = Create();
            public static readonly TemporarySessionOwner TransferSettingsSource = Create();
            public static readonly TemporarySessionOwner TransferSettingsTarget = Create();
            public static readonly TemporarySessionOwner TransferSettingsSourceCandidate = Create();
            public static readonly TemporarySessionOwner TransferSettingsTargetControl = Create();
        }
    }
}
