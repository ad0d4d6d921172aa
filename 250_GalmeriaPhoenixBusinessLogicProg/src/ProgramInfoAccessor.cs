/*
 * Reads and rewrites per-program feature info strings kept in the "ProgramInfo" general unit of an
 * HIProdRegs set. It can copy them between two register sets, or copy, swap, reorder and reset
 * them between programs within one set. Every public operation walks the four feature tables in
 * FeatureMappings and resolves each program's register through GetInfoProdRegs, which yields null
 * when the unit or the named register is missing. A null source register causes that feature to be
 * skipped. The class is exported as a singleton and holds no mutable state, only static lookup
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    [Export(typeof(IProgramInfoAccessor), IsSingleton = true)]
    internal class ProgramInfoAccessor : IProgramInfoAccessor
    {
        /// <summary>
        /// Name of the general unit that holds all info registers; GetInfoProdRegs searches the
        /// unit list by this name.
        /// </summary>
        private const string ProgramInfoUnitName = "ProgramInfo";

        /// <summary>
        /// Applies the per-program overload to P1, P2, P3 and P4 in turn. Registers missing from
        /// the source leave the destination unchanged for that feature.
        /// </summary>
        public void CopyProgramInfo(HIProdRegs destinationProdRegs, HIProdRegs sourceProdRegs)
        {
            CopyProgramInfo(destinationProdRegs, sourceProdRegs, ProgramId.P1);
            CopyProgramInfo(destinationProdRegs, sourceProdRegs, ProgramId.P2);
            CopyProgramInfo(destinationProdRegs, sourceProdRegs, ProgramId.P3);
            CopyProgramInfo(destinationProdRegs, sourceProdRegs, ProgramId.P4);
        }

        /// <summary>
        /// Each value goes to the same program slot in the other register set. For example,
        /// InfoBoosterOnP2 in the destination takes the value of InfoBoosterOnP2 in the source.
        /// </summary>
        public void CopyProgramInfo(HIProdRegs destinationProdRegs, HIProdRegs sourceProdRegs, ProgramId programId)
        {
            foreach (var featureMapping in FeatureMappings)
            {
                var source = GetInfoProdRegs(sourceProdRegs, programId, featureMapping);
                if (source != null)
                {
                    var destination = GetInfoProdRegs(destinationProdRegs, programId, featureMapping);
                    destination.Value = source.Value;
                }
            }
        }

        /// <summary>
        /// Unlike the overloads above, both ends are in one register set. Copying P1 onto P3 makes
        /// InfoTSGOnP3 take the value of InfoTSGOnP1, and so on for each feature.
        /// </summary>
        public void CopyProgramInfo(HIProdRegs hiProdRegs, ProgramId destinationProgramId, ProgramId sourceProgramId)
        {
            foreach (var featureMapping in FeatureMappings)
            {
                var sourceProdRegs = GetInfoProdRegs(hiProdRegs, sourceProgramId, featureMapping);
                if (sourceProdRegs != null)
                {
                    var destinationProdRegs = GetInfoProdRegs(hiProdRegs, destinationProgramId, featureMapping);
                    destinationProdRegs.Value = sourceProdRegs.Value;
                }
            }
        }

        public void SwapProgramInfo(HIProdRegs hiProdRegs, ProgramId sourceProgramId, ProgramId targetProgramId)
        {

            foreach (var featureMapping in FeatureMappings)
            {
                var sourceProdRegs = GetInfoProdRegs(hiProdRegs, sourceProgramId, featureMapping);
                if (sourceProdRegs != null)
                {
                    var targetProdRegs = GetInfoProdRegs(hiProdRegs, targetProgramId, featureMapping);
                    // The source value is held in a temporary so the two registers really exchange
                    // values instead of both ending up with the target's value.
                    var tempValue = sourceProdRegs.Value;
                    sourceProdRegs.Value = targetProdRegs.Value;
                    targetProdRegs.Value = tempValue;
                }
            }
        }

        /// <summary>
        /// Reorders the info values of P1 to P4, feature by feature, according to newOrder.
        /// </summary>
        public void RearrangeProgramInfo(HIProdRegs hiProdRegs, ProgramId[] newOrder)
        {

            foreach (var featureMapping in FeatureMappings)
            {
                var programInfoProdRegs = GetInfoProdRegs(hiProdRegs, ProgramId.P1, featureMapping);
                // P1's register decides whether the feature is present. If it is absent, the whole
                // feature is skipped for all four programs.
                if (programInfoProdRegs == null) continue;
                var prodRegsDictionary = new Dictionary<ProgramId, StringProdRegs>
                {
                    { ProgramId.P1, programInfoProdRegs },
                    { ProgramId.P2, GetInfoProdRegs(hiProdRegs, ProgramId.P2, featureMapping) },
                    { ProgramId.P3, GetInfoProdRegs(hiProdRegs, ProgramId.P3, featureMapping) },
                    { ProgramId.P4, GetInfoProdRegs(hiProdRegs, ProgramId.P4, featureMapping) }
                };
                // Snapshot of all four values taken before any write, so each reassignment reads
                // the original value even after earlier slots have been overwritten.
                var valueDictionary = prodRegsDictionary.ToDictionary(x => x.Key, x => x.Value.Value);

                // Slot i is the program whose enum value is i, and it takes the snapshot value of
                // newOrder[i]. For example, with newOrder = [P2, P1, P3, P4] and P1 to P4 valued 0
                // to 3, P1 receives P2's old value, P2 receives P1's, and P3 and P4 keep theirs.
                for (var i = 0; i < valueDictionary.Keys.Count; i++)
                {
                    var programId = (ProgramId)i;
                    // Programs not named in newOrder are not written and keep their current value.
                    if (newOrder.Contains(programId))
                    {
                        prodRegsDictionary[programId].Value = valueDictionary[newOrder[i]];
                    }
                }
            }
        }

        /// <summary>
        /// Puts each feature register of the given program back to the default stored next to its
        /// name in the mapping. Features whose register is absent are skipped.
        /// </summary>
        public void ResetProgramInfoForProgram(HIProdRegs hiProdRegs, ProgramId programToRemove)
        {
            foreach (var featureMapping in FeatureMappings)
            {
                var programInfoProdRegs = GetInfoProdRegs(hiProdRegs, programToRemove, featureMapping);
                if (programInfoProdRegs == null) continue;
                var defaultValue = featureMapping[programToRemove].Item2;
                programInfoProdRegs.Value = defaultValue;
            }
        }

        /// <summary>
        /// Finds the ProgramInfo unit, then the register named for this program in the given
        /// feature table. Returns null when the set, its units, the unit or the register is
        /// missing. SingleOrDefault throws if more than one unit or register has the matching name.
        /// </summary>
        private static StringProdRegs GetInfoProdRegs(HIProdRegs hiProdRegs, ProgramId programId, IReadOnlyDictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)> featureMapping)
        {
            var programInfo = hiProdRegs?.GeneralUnits?.SingleOrDefault(x => x.Name == ProgramInfoUnitName);
            if (programInfo == null) return null;
            var programInfoProdRegs = programInfo.StringValue?.SingleOrDefault(x => x.Name == featureMapping[programId].ProdRegName);
            return programInfoProdRegs;
        }

        /// <summary>
        /// Feature table mapping each program to its register name and the value written when that
        /// program is reset.
        /// </summary>
        private static readonly IReadOnlyDictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)> InfoTsgProdRegNames =
            new Dictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)>
            {
            { ProgramId.P1, ("InfoTSGOnP1", "Off") },
            { ProgramId.P2, ("InfoTSGOnP2", "Off") },
            { ProgramId.P3, ("InfoTSGOnP3", "Off") },
            { ProgramId.P4, ("InfoTSGOnP4", "Off") },
            };

        private static readonly IReadOnlyDictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)> InfoBoosterProdRegNames =
            new Dictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)>
            {
            { ProgramId.P1, ("InfoBoosterOnP1", "Off") },
            { ProgramId.P2, ("InfoBoosterOnP2", "Off") },
            { ProgramId.P3, ("InfoBoosterOnP3", "Off") },
            { ProgramId.P4, ("InfoBoosterOnP4", "Off") },
            };

        private static readonly IReadOnlyDictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)> InfoMicPathProdRegNames =
            new Dictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)>
            {
            { ProgramId.P1, ("InfoMicPathOnP1", "Off") },
            { ProgramId.P2, ("InfoMicPathOnP2", "Off") },
            { ProgramId.P3, ("InfoMicPathOnP3", "Off") },
            { ProgramId.P4, ("InfoMicPathOnP4", "Off") },
            };

        /// <summary>
        /// Same layout as the tables above, but the reset value is string.Empty instead of "Off".
        /// </summary>
        private static readonly IReadOnlyDictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)> InfoProgramTemplateProdRegNames =
            new Dictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)>
            {
            { ProgramId.P1, ("InfoProgramTemplateOnP1", string.Empty) },
            { ProgramId.P2, ("InfoProgramTemplateOnP2", string.Empty) },
            { ProgramId.P3, ("InfoProgramTemplateOnP3", string.Empty) },
            { ProgramId.P4, ("InfoProgramTemplateOnP4", string.Empty) },
            };

        /// <summary>
        /// Features handled by every public operation, in this order. Adding a table here makes all
        /// operations cover that feature.
        /// </summary>
        private static readonly IReadOnlyDictionary<ProgramId, (string ProdRegName, string DefaultProgramValue)>[] FeatureMappings =
        {
            InfoTsgProdRegNames,
            InfoBoosterProdRegNames,
            InfoMicPathProdRegNames,
            InfoProgramTemplateProdRegNames
        };
    }
}
