/*
 * Groups product registers into binaural units and per-side HIProdRegs, which hold general units
 * and program units. Equals compares the binaural units in order, then the left and right side
 * values. Copy rebuilds every array and side. GenerateLocators and ProdRegs walk the tree in the
 * same order: binaural units first, then for Left and then Right the general units followed by
 * each program's units. Each register gets a locator naming its system part, side, program, unit
 * and register name. GenerateLocators overwrites every locator, whereas ProdRegs fills in only
 * missing or empty ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.BusinessLogic
{
    [DataContract]
    [SessionDataContract]
    [DataDictionary(Service = "Godzilla", Type = "Data", DataSensitivity = Sensitivity.None)]
  public class SystemProdRegs
  {
        /// <summary>  Array of product registers, binaural </summary>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = "20.2")]
        public ProdRegsUnit[] BinauralUnits { get; set; }

        /// <summary> Product registers per side </summary>
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = "20.2")]
        public Sideable<HIProdRegs> HIProdRegs { get; set; }

        /// <summary> Overrided Equals method</summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>Comparison of objects</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a SystemProdRegs, including null, is unequal.
            var prodRegs = obj as SystemProdRegs;

            if (prodRegs == null)
                return false;

            var binauralsEqual = ArraysEqual(BinauralUnits, prodRegs.BinauralUnits);

            // If both side containers are absent, equality rests on the binaural units alone; if
            // exactly one is absent, the objects are unequal.
            if (HIProdRegs == null && prodRegs.HIProdRegs == null)
                return binauralsEqual;
            if (HIProdRegs == null != (prodRegs.HIProdRegs == null))
                return false;

            // Object.Equals treats two null sides as equal and one null side as unequal, and
            // otherwise defers to the side type's Equals.
            binauralsEqual &= Object.Equals(HIProdRegs.Left, prodRegs.HIProdRegs.Left)
                              && Object.Equals(HIProdRegs.Right, prodRegs.HIProdRegs.Right);

            return binauralsEqual;
        }

        /// <summary>  Overrides GetHashCode method </summary>
        /// <returns>  Internal system hash code  </returns>
        public override int GetHashCode()
        {
            // The hash comes from object identity, not from the units, so it does not change when
            // the contents change.
            return RuntimeHelpers.GetHashCode(this);
        }

        /// <summary> Simple helper function to compare arrays </summary>
        /// <typeparam name="T"> Type of the array content </typeparam>
        /// <param name="array1">First array to compare</param>
        /// <param name="array2">Second array to compare</param>
        /// <returns> true if arrays are equal, false otherwise </returns>
        internal static bool ArraysEqual<T>(IEnumerable<T> array1, IEnumerable<T> array2)
        {
            // Two null sequences count as equal and one null as unequal. Otherwise SequenceEqual
            // requires the same length and pairwise equality in order, using the element type's
            // default equality.
            if (array1 == null && array2 == null)
                return true;

            if (array1 == null || array2 == null)
                return false;

            return Enumerable.SequenceEqual(array1, array2);
        }

        /// <summary> Copies the system product registers </summary>
        /// <returns> Copy of the values </returns>
        public SystemProdRegs Copy()
        {
            var copyProdRegs = new SystemProdRegs();

            // A fresh array of the same length is filled with copies of each unit, and null slots
            // stay null, so positions line up with the source.
            if (BinauralUnits != null)
            {
                copyProdRegs.BinauralUnits = new ProdRegsUnit[BinauralUnits.Length];
                for (int dim0 = 0; dim0 < BinauralUnits.Length; dim0++)
                {
                    if (BinauralUnits[dim0] != null)
                        copyProdRegs.BinauralUnits.SetValue(BinauralUnits[dim0].Copy(), dim0);
                }
            }

            if (HIProdRegs != null)
            {
                // A new Sideable is filled, side by side, with the result of each side's Copy.
                copyProdRegs.HIProdRegs = new Sideable<HIProdRegs>();

                foreach (var p in HIProdRegs.StrictSides())
                    copyProdRegs.HIProdRegs.Assign(p, HIProdRegs.Value(p).Copy());
            }

            return copyProdRegs;
        }

        /// <summary>
        /// Generate locators for all prodregs in this object
        /// </summary>
        public SystemProdRegs GenerateLocators()
        {
            // Binaural registers get a Common locator with no side and no program, only the unit
            // and register names.
            if (BinauralUnits != null)
            {
                foreach (var unit in BinauralUnits)
                {
                    foreach (var pr in unit.ProdRegs())
                    {
                        pr.Locator = new HiProdRegsLocator(
                            SystemPart.Common, null, null, unit.Name, pr.Name, false);
                    }
                }
            }

            if (HIProdRegs != null)
            {
                // Sides are visited in a fixed order, Left then Right, and a side whose value is
                // null is skipped.
                foreach (var side in new[] {StrictSide.Left, StrictSide.Right})
                {
                    var hiProdregsPerSide = HIProdRegs.Value(side);
                    if (hiProdregsPerSide != null)
                    {
                        if (null!=hiProdregsPerSide.GeneralUnits)
                        {
                            foreach (var unit in hiProdregsPerSide.GeneralUnits)
                            {
                                foreach (var reg in unit.ProdRegs())
                                {
                                    // General units belong to a side but not to a program, so the
                                    // program slot stays null.
                                    reg.Locator = new HiProdRegsLocator(
                                        SystemPart.Hi, side, null, unit.Name, reg.Name, false);
                                }
                            }
                        }
                        
                        if (hiProdregsPerSide.ProgramUnits != null)
                        {
                            foreach (var program in hiProdregsPerSide.ProgramUnits)
                            {
                                if (program.ProgramUnits != null)
                                {
                                    foreach (var unit in program.ProgramUnits)
                                    {
                                        foreach (var reg in unit.ProdRegs())
                                        {
                                            // Program unit locators include the owning program's
                                            // ProgramId alongside the side, unit and register
                                            // names.
                                            reg.Locator = new HiProdRegsLocator(
                                                SystemPart.Hi, side, program.ProgramId, unit.Name, reg.Name, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // Returning this lets callers chain the call, for example after Copy().
            return this;
        }

        /// <summary>
        /// Iterates over all units and the registers of the system, both general and per-program.
        /// </summary>
        /// <returns>an IEnumerable</returns>
        public IEnumerable<ProdRegsValue> ProdRegs()
        {
            // This is a lazy iterator: locators are assigned only as the caller advances, so
            // registers past an early stop keep their old locator.
            if (BinauralUnits != null)
            {
                foreach (var unit in BinauralUnits)
                {
                    foreach (var reg in unit.ProdRegs())
                    {
                        // A register that already has a non-empty locator keeps it; only null or
                        // empty ones are rebuilt from the unit and register names.
                        if (null == reg.Locator || reg.Locator.IsEmpty())
                        {
                            reg.Locator = new HiProdRegsLocator(
                                SystemPart.Common, null, null, unit.Name, reg.Name, false);
                        }
                        // The register is yielded after its locator is set, so callers always see
                        // a non-null locator on it.
                        yield return reg;
                    }
                }
            }

            if (HIProdRegs != null)
            {
                foreach (var side in new[] {StrictSide.Left, StrictSide.Right})
                {
                    var hiProdregsPerSide = HIProdRegs.Value(side);
                    if (hiProdregsPerSide!=null)
                    {
                        if (hiProdregsPerSide.GeneralUnits != null)
                        {
                            foreach (var unit in hiProdregsPerSide.GeneralUnits)
                            {
                                foreach (var reg in unit.ProdRegs())
                                {
                                    if (null == reg.Locator || reg.Locator.IsEmpty())
                                    {
                                        reg.Locator = new HiProdRegsLocator(
                                            SystemPart.Hi, side, null, unit.Name, reg.Name, false);
                                    }
                                    yield return reg;
                                }
                            }
                        }
                        if (hiProdregsPerSide.ProgramUnits != null)
                        {
                            foreach (var program in hiProdregsPerSide.ProgramUnits)
                            {
                                // Program entries with no unit array are skipped rather than
                                // failing.
                                if (program.ProgramUnits == null)
                                    continue;

                                foreach (var unit in program.ProgramUnits)
                                {
                                    foreach (var reg in unit.ProdRegs())
                                    {
                                        if (null == reg.Locator || reg.Locator.IsEmpty())
                                        {
                                            // This builds the same locator as GenerateLocators
                                            // does for program units, so both paths give a
                                            // register the same locator.
                                            reg.Locator = new HiProdRegsLocator(
                                                SystemPart.Hi, side, program.ProgramId, unit.Name, reg.Name, false);
                                        }
                                        yield return reg;
                                    }
                                }
                            }
                        }
                    }
                }

            }
        }
    }
}
