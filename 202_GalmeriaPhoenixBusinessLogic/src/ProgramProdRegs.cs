using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DebuggerDisplay("{ProgramId}, has {ProgramUnits.Length} program units")]
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
    public class ProgramProdRegs
    {
        /// <summary>
        /// Program Id
        /// </summary>
        [DataMember(Order = 10, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProgramId ProgramId { get; set; }

        /// <summary> Array of product registers units </summary>
        [DataMember(Order = 20, IsRequired = true)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProdRegsUnit[] ProgramUnits { get; set; }

        /// <summary> Overrided Equals method </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>Comparison of objects</returns>
        public override bool Equals(object obj)
        {
            // The null check and type check could be merged, because the is test already rejects
            // null.
            if (obj == null)
                return false;

            if (!(obj is ProgramProdRegs))
                return false;

            var prodRegs = (ProgramProdRegs) obj;
            // Units are compared in order by their Equals, so the same units in a different order
            // are not equal.
            return ProgramId == prodRegs.ProgramId
                   && SystemProdRegs.ArraysEqual(ProgramUnits, prodRegs.ProgramUnits);
        }

        public override int GetHashCode()
        {
            // The hash is taken from the program id, so equal instances have equal hashes.
            return EqualityComparer<ProgramId>.Default.GetHashCode(ProgramId);
        }

        /// <summary> Copies the program product registers </summary>
        /// <returns> Copy of the values </returns>
        public ProgramProdRegs Copy()
        {
            var copyProdRegs = new ProgramProdRegs();
            copyProdRegs.ProgramId = ProgramId;

            if (ProgramUnits != null)
            {
                copyProdRegs.ProgramUnits = new ProdRegsUnit[ProgramUnits.Length];
                for (int dim0 = 0; dim0 < ProgramUnits.Length; dim0++)
                {
                    if (ProgramUnits[dim0] != null)
                        copyProdRegs.ProgramUnits.SetValue(ProgramUnits[dim0].Copy(), dim0);
                }
            }

            return copyProdRegs;
        }

        public IEnumerable<ProdRegsValue> ProdRegs()
        {
            if (null != ProgramUnits)
            {
                // The null check covers only the units array. A null unit element inside it would
                // throw in SelectMany.
                foreach (var pr in ProgramUnits.SelectMany(unit => unit.ProdRegs()))
                {
                    yield return pr;
                }
            }
        }
    }
}
