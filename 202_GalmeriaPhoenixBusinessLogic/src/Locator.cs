/*
 * Parses and formats locator strings made of Key=Value segments joined by backslashes, and
 * compares locators by system part, side, program, unit and name. Parse splits the string into
 * segments and hands each key and value to SetPart. SetPart turns the text into enum values
 * through GetSystemPart, GetStrictSide and the subclass's GetProgram. Parse also caches each
 * result per input string. ToString writes the parts back in a fixed order, using NameParsedBack
 * so that enum names survive a later Parse. HiProdRegsLocator fixes the program type to ProgramId,
 * supplies its name mapping, exposes the five parts as serializable properties and adds an
 * Optional flag.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
     /// <summary> Locator represents protocol control data that will locate a variable on PHOENIX server application.
    /// The general format : 
    ///        "SystemPart=val\Side=val\{PROGRAM}=val\Unit=val\Name=val"
   /// </summary>
    [DataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Confidential, Service = "Godzilla")]
    public sealed class HiProdRegsLocator : Locator<ProgramId, HiProdRegsLocator>
    {
        static HiProdRegsLocator() { }

        /// <summary>
        /// The parameterless constructor satisfies the new() constraint that Parse uses to create
        /// instances.
        /// </summary>
        public HiProdRegsLocator()
        { }

        public HiProdRegsLocator(SystemPart? scope = null, StrictSide? side = null, ProgramId? programId = null, string unit = null, string name = null, bool optional = false) : base(scope, side, programId, unit, name)
        {
            Optional = optional;
        }

        /// <summary>
        /// These properties read and write the base class's protected fields. The serialized parts
        /// are therefore the same values that Parse, ToString and Equals use.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public SystemPart? Scope
        {
            get { return scope; }
            private set { scope = value; }
        }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public StrictSide? Side
        {
            get { return side; }
            private set { side = value; }
        }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramId? ProgramId
        {
            get { return program; }
            private set { program = value; }
        }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public string Unit
        {
            get { return unit; }
            private set { unit = value; }
        }

        [DataMember]
        [DataDictionary(ValidFrom = "20.2", Comment = "Name of Data contents")]
        public string Name
        {
            get { return name; }
            private set { name = value; }
        }

        /// <summary>
        /// Optional is copied by cloning but takes no part in ToString, Equals or GetHashCode. Two
        /// locators that differ only here are equal.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = "20.2")]
        public bool Optional { get; private set; }

        /// <summary>
        /// Names are matched exactly and case-sensitively. Null or empty gives null, and an unknown
        /// name throws ArgumentException, which NameParsedBack catches while probing names.
        /// </summary>
        protected override ProgramId? GetProgram(string program)
        {
            if (string.IsNullOrEmpty(program))
            {
                return null;
            }

            switch (program)
            {
                case "P1":
                    return BusinessLogic.ProgramId.P1;
                case "P2":
                    return BusinessLogic.ProgramId.P2;
                case "P3":
                    return BusinessLogic.ProgramId.P3;
                case "P4":
                    return BusinessLogic.ProgramId.P4;
                case "Autophone":
                    return BusinessLogic.ProgramId.Autophone;
                case "AutophoneShadow":
                    return BusinessLogic.ProgramId.AutophoneShadow;
                case "TV":
                    return BusinessLogic.ProgramId.TV;
                case "RemoteMic1":
                    return BusinessLogic.ProgramId.RemoteMic1;
                case "DAIAndMic":
                    return BusinessLogic.ProgramId.DAIAndMic;
                case "DAI":
                    return BusinessLogic.ProgramId.DAI;
                case "DAIShadow":
                    return BusinessLogic.ProgramId.DAIShadow;
                default:
                    throw new ArgumentException("Unable to parse " + program);
            }
        }

        /// <summary>
        /// Clone copies every field including Optional, and then only Optional is replaced on the
        /// copy. This instance is left unchanged.
        /// </summary>
        public HiProdRegsLocator CloneWithOptional(bool optional)
        {
            HiProdRegsLocator copy = Clone();
            copy.Optional = optional;
            return copy;
        }
    }

    /// <summary> Locator represents protocol control data that will locate a variable on PHOENIX server application.
    /// The general format : 
    ///        "SystemPart=val\Side=val\{PROGRAM}=val\Unit=val\Name=val"
    /// </summary>
    [DataContract]
    public abstract class Locator<TProgram, TLocator> : IEquatable<Locator<TProgram, TLocator>>
    where TProgram : struct, IComparable
    where TLocator : Locator<TProgram, TLocator>, new()
    {
        private const char SegmentSeparator = '\\';
        private const char KeyValueSeparator = '=';
        private const string SystemPartTag = "SystemPart";
        private const string SideTag = "Side";
        private const string UnitTag = "Unit";
        private const string NameTag = "Name";
        /// <summary>
        /// A value of * in a parsed string means any value. It is stored as an empty string, which
        /// the Get methods turn into null.
        /// </summary>
        private const string ValueWildcard = "*";

        /// <summary>
        /// As a static field of a generic class, there is one cache per closed TProgram/TLocator
        /// pair. Keys are the exact input strings, so strings that differ only in segment order get
        /// separate entries.
        /// </summary>
        protected static readonly ConcurrentDictionary<string, TLocator> Cache = new ConcurrentDictionary<string, TLocator>();
        protected SystemPart? scope;
        protected StrictSide? side;
        protected TProgram? program;
        protected string unit;
        protected string name;

        /// <summary>
        /// Called by SetPart with the text after the program key, already empty for a wildcard, and
        /// by NameParsedBack to test candidate names.
        /// </summary>
        protected abstract TProgram? GetProgram(string program);

        private static SystemPart? GetSystemPart(string systemPart)
        {
            if (string.IsNullOrEmpty(systemPart))
            {
                return null;
            }

            // Matching is exact and case-sensitive: for example, hearinginstrument throws
            // ArgumentException.
            switch (systemPart)
            {
                case "WholeSystem":
                    return BusinessLogic.SystemPart.WholeSystem;
                case "HearingInstrument":
                    return BusinessLogic.SystemPart.HearingInstrument;
                case "RemoteControl":
                    return BusinessLogic.SystemPart.RemoteControl;
                default:
                    throw new ArgumentException("Unable to parse " + systemPart + ".");
            }
        }

        private static StrictSide? GetStrictSide(string side)
        {
            if (string.IsNullOrEmpty(side))
            {
                return null;
            }

            switch (side)
            {
                case "Left":
                    return StrictSide.Left;
                case "Right":
                    return StrictSide.Right;
                default:
                    throw new ArgumentException("Unable to parse " + side + ".");
            }
        }

        /// <summary>
        /// The program key is the program type's simple name, so HiProdRegsLocator segments use the
        /// key ProgramId.
        /// </summary>
        private string ProgramTag => typeof(TProgram).Name;

        protected Locator() { }

        protected Locator(SystemPart? systemPart, StrictSide? side, TProgram? program, string unit, string name)
        {
            scope = systemPart;
            this.side = side;
            this.program = program;
            this.unit = unit;
            this.name = name;
        }

        public bool IsEmpty()
        {
            // Wildcards count as empty, because an empty unit or name is treated like null here.
            return !scope.HasValue
                && !side.HasValue
                && !program.HasValue
                && string.IsNullOrEmpty(unit)
                && string.IsNullOrEmpty(name);
        }

        public TLocator Clone()
        {
            // MemberwiseClone copies all fields, including subclass fields such as Optional. The
            // five parts are nullable enums and strings, so changing a part on the copy does not
            // affect this instance.
            return MemberwiseClone() as TLocator;
        }

        /// <summary>
        /// Each CloneWith method copies all fields and then replaces one part, so the original
        /// keeps its values. A null argument clears that part.
        /// </summary>
        public TLocator CloneWithSide(StrictSide? side)
        {
            TLocator copy = (TLocator)MemberwiseClone();
            copy.side = side;
            return copy;
        }

        public TLocator CloneWithProgram(TProgram? programId)
        {
            TLocator copy = (TLocator)MemberwiseClone();
            copy.program = programId;
            return copy;
        }

        public TLocator CloneWithName(string name)
        {
            TLocator copy = (TLocator)MemberwiseClone();
            copy.name = name;
            return copy;
        }

        public static TLocator Parse(string locator)
        {
            // A cache hit returns a clone, so a caller cannot alter the cached entry. A null
            // locator makes TryGetValue throw ArgumentNullException.
            if (Cache.TryGetValue(locator, out TLocator cachedValue))
            {
                return cachedValue.Clone();
            }

            TLocator cloneableLocator = new TLocator();
            ReadOnlySpan<char> span = locator.AsSpan();
            
            // Yields (start, length) for each piece between separators, including empty pieces.
            // For A=1\B=2 the backslash is at 3, giving (0,3) and then (4,3). A string without a
            // separator, even an empty one, gives the single piece (0, Length).
            IEnumerable<(int startIndex, int length)> IndexesOfAll(char separator)
            {
                int index = locator.IndexOf(separator);

                if (index == -1)
                {
                    yield return (0, locator.Length);
                    yield break;
                }

                yield return (0, index);

                int nextIndex = locator.IndexOf(separator, index + 1);

                while (nextIndex != -1)
                {
                    yield return (index + 1, nextIndex - index - 1);
                    index = nextIndex;
                    nextIndex = locator.IndexOf(separator, nextIndex + 1);
                }

                yield return (index + 1, locator.Length - index - 1);
            }

            foreach (var (startIndex, length) in IndexesOfAll(SegmentSeparator))
            {
                ReadOnlySpan<char> subSpan = span.Slice(startIndex, length);
                int idxOfSeparator = subSpan.IndexOf(KeyValueSeparator);
                // Pieces without '=' are skipped, so the empty pieces from doubled or trailing
                // separators have no effect.
                if (idxOfSeparator == -1)
                    continue;

                // The split is at the first '=', so a value may itself contain '='. Keys that
                // SetPart does not recognise are ignored, and a repeated key overwrites the
                // earlier value.
                string key = subSpan.Slice(0, idxOfSeparator).ToString();
                string value = subSpan.Slice(idxOfSeparator + 1).ToString();

                cloneableLocator.SetPart(key, value != ValueWildcard ? value : string.Empty);
            }
            
            // The cache is written only after every segment has parsed, so a string with a value
            // that throws ArgumentException is not cached. A clone is stored so that the returned
            // instance stays separate from the cached one.
            Cache[locator] = cloneableLocator.Clone();

            return cloneableLocator;
        }

        public bool IsHiProgram()
        {
            // A null scope compares unequal to HearingInstrument, so both hearing-instrument
            // checks are false for a locator without a system part.
            return scope == SystemPart.HearingInstrument && side.HasValue && program.HasValue;
        }

        public bool IsHiGeneral()
        {
            return scope == SystemPart.HearingInstrument && side.HasValue && !program.HasValue;
        }

        public bool IsValid()
        {
            if (!scope.HasValue)
            {
                return false;
            }

            // Unit and name are required in every scope, and a wildcard, stored as empty, counts
            // as missing. For example, SystemPart=WholeSystem\Unit=U\Name=N is valid, but adding
            // Side=Left makes it invalid. HearingInstrument needs a side, and the program part is
            // not checked.
            bool found = !string.IsNullOrEmpty(unit) && !string.IsNullOrEmpty(name);

            switch (scope.Value)
            {
                case SystemPart.WholeSystem:
                    return found && !side.HasValue;
                case SystemPart.HearingInstrument:
                    return found && side.HasValue;
                default:
                    return found;
            }
        }

        /// <summary>
        /// Enums that carry other names for the same value are written with the first name that
        /// Parse reads back (ToString may pick any of the names).
        /// </summary>
        private static string NameParsedBack<T>(T value, Func<string, T?> parse) where T : struct
        {
            // Candidates are the names whose enum value equals the value to write. Each is tried
            // in GetNames order and kept only if the parse delegate returns that same value.
            foreach (string name in Enum.GetNames(typeof(T)).Where(name => Enum.Parse(typeof(T), name).Equals(value)))
            {
                try
                {
                    if (parse(name).Equals(value))
                    {
                        return name;
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            // If no candidate parses back, the enum's own ToString is written. The matching Get
            // method does not map that text back to this value.
            return value.ToString();
        }

        public override string ToString()
        {
            StringBuilder locator = new StringBuilder();

            // Parts are written in a fixed order (SystemPart, Side, program, Unit, Name), and null
            // or empty parts are left out. firstKey keeps the backslash off the first part
            // written. For example, HearingInstrument, Left and name N give
            // SystemPart=HearingInstrument\Side=Left\Name=N.
            bool firstKey = true;

            if (scope.HasValue)
            {
                Append(locator, SystemPartTag, NameParsedBack(scope.Value, GetSystemPart));
                firstKey = false;
            }

            if (side.HasValue)
            {
                Append(locator, SideTag, NameParsedBack(side.Value, GetStrictSide), firstKey);
                firstKey = false;
            }

            if (program.HasValue)
            {
                Append(locator, ProgramTag, NameParsedBack(program.Value, GetProgram), firstKey);
                firstKey = false;
            }

            // A wildcard unit or name, stored as empty, is left out here. Parsing the result gives
            // null for that part, which Equals does not treat as equal to empty.
            if (!string.IsNullOrEmpty(unit))
            {
                Append(locator, UnitTag, unit, firstKey);
                firstKey = false;
            }

            if (!string.IsNullOrEmpty(name))
            {
                Append(locator, NameTag, name, firstKey);
            }

            return locator.ToString();
        }

        /// <summary>
        /// Keys are compared exactly, and unrecognised keys are dropped without error.
        /// </summary>
        private void SetPart(string key, string value)
        {
            if (key == SystemPartTag)
            {
                scope = GetSystemPart(value);
            }
            else if (key == SideTag)
            {
                side = GetStrictSide(value);
            }
            else if (key == ProgramTag)
            {
                program = GetProgram(value);
            }
            else if (key == UnitTag)
            {
                unit = value;
            }
            else if (key == NameTag)
            {
                name = value;
            }
        }

        private static void Append(StringBuilder sb, string key, string value, bool isFirstKey = true)
        {
            if (!isFirstKey)
            {
                sb.Append(SegmentSeparator);
            }

            sb.Append(key);
            sb.Append(KeyValueSeparator);
            sb.Append(value);
        }

        #region Equals and GetHashCode Methods
        public bool Equals(Locator<TProgram, TLocator> other)
        {
            // other == null goes through operator ==. Its static object.Equals returns true for
            // two nulls without calling back into this method.
            if (other == null)
            {
                return false;
            }

            // Only the five parts are compared, not the runtime type. The object overload adds the
            // exact-type check.
            return scope == other.scope
                   && side == other.side
                   && program.Equals(other.program)
                   && string.Equals(unit, other.unit)
                   && string.Equals(name, other.name);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the same runtime type, so a locator never equals an instance of a different
            // subclass.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Locator<TProgram, TLocator>)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the parts by multiplying by 397 and XOR-ing; unchecked lets the
                // products wrap on overflow. A null unit or name adds 0 while an empty one adds
                // its string hash, which matches Equals keeping null and empty apart.
                int hashCode = scope.GetHashCode();
                hashCode = (hashCode * 397) ^ side.GetHashCode();
                hashCode = (hashCode * 397) ^ program.GetHashCode();
                hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (name != null ? name.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(Locator<TProgram, TLocator> left, Locator<TProgram, TLocator> right)
        {
            // Static object.Equals handles null operands and otherwise calls the virtual
            // Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(Locator<TProgram, TLocator> left, Locator<TProgram, TLocator> right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
