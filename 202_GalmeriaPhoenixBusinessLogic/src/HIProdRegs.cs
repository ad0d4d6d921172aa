/*
 * Groups a hearing instrument's production regulations into general units and per-program units.
 * It offers lookup by program, equality by content, element-wise copying and a flat walk over
 * every regulation. The indexer finds a ProgramProdRegs in ProgramUnits by its ProgramId. Copy
 * rebuilds both arrays from copies of their elements. ProdRegs yields the values of the general
 * units first and then those of the program units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Confidential, Service = "Godzilla")]
    public class HIProdRegs
    {
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProdRegsUnit[] GeneralUnits { get; set; }

        [DataMember(Order = 20, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramProdRegs[] ProgramUnits { get; set; }

        [DataDictionaryValidateIgnore("Indexer, has array property defined")]
        public ProgramProdRegs this[ProgramId programId]
        {
            get
            {
                // Returns null when no entry has that ProgramId. SingleOrDefault throws
                // InvalidOperationException if more than one entry does.
                return ProgramUnits.SingleOrDefault(e => e.ProgramId == programId);
            }
            set
            {
                // The setter only replaces an existing entry, the first with that ProgramId. With
                // no match, FindIndex gives -1 and the assignment throws IndexOutOfRangeException.
                int index = Array.FindIndex(ProgramUnits, e => e.ProgramId == programId);
                ProgramUnits[index] = value;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (!(obj is HIProdRegs))
                return false;

            HIProdRegs p = (HIProdRegs)obj;

            // Equality goes by the contents of both arrays, as judged by
            // SystemProdRegs.ArraysEqual.
            return SystemProdRegs.ArraysEqual(GeneralUnits, p.GeneralUnits) && SystemProdRegs.ArraysEqual(ProgramUnits, p.ProgramUnits);
        }

        public override int GetHashCode()
        {
            // The hash is the object's identity hash. It does not depend on the contents of either
            // array, so it stays the same while they change.
            return RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>
        /// Create a deep copy of this instance, and return it.
        /// </summary>
        /// <returns>Deep copy of this instance.</returns>
        public HIProdRegs Copy()
        {
            HIProdRegs p = new HIProdRegs();
            // A null array stays null in the copy, and null elements stay null at the same index.
            // Every other element is replaced by the result of its own Copy.
            if (GeneralUnits != null)
            {
                p.GeneralUnits = new ProdRegsUnit[GeneralUnits.Length];
                for (int i = 0; i < GeneralUnits.Length; i++)
                {
                    if (GeneralUnits[i] != null)
                    {
                        p.GeneralUnits.SetValue(GeneralUnits[i].Copy(), i);
                    }
                }
            }
            if (ProgramUnits != null)
            {
                p.ProgramUnits = new ProgramProdRegs[ProgramUnits.Length];
                for (int i = 0; i < ProgramUnits.Length; i++)
                {
                    if (ProgramUnits[i] != null)
                    {
                        p.ProgramUnits.SetValue(ProgramUnits[i].Copy(), i);
                    }
                }
            }
            return p;
        }

        /// <summary>Returns all production regulations in this instance.</summary>
        /// <returns>Sequence of all production regulations.</returns>
        public IEnumerable<ProdRegsValue> ProdRegs()
        {
            // The sequence is lazy: the arrays are read only as the caller enumerates, so changes
            // made before enumeration are seen.
            if (GeneralUnits != null)
            {
                foreach (var u in GeneralUnits)
                {
                    foreach (var pr in u.ProdRegs())
                    {
                        yield return pr;
                    }
                }
            }
            if (ProgramUnits != null)
            {
                foreach (var u in ProgramUnits)
                {
                    foreach (var pr in u.ProdRegs())
                    {
                        yield return pr;
                    }
                }
            }
        }
    }
}
