/*
 * Collects response definitions that can be computed in one simulation run. The first
 * AddResponseDefinition call creates the lists and fixes the group's shared attributes
 * (environment, unit, meta type, curve and response type, side, program, broadband grid) from that
 * definition; later calls only append. IsCompatibleWith lets a caller test a candidate against
 * those shared attributes before adding it. It needs at least one prior add, because it reads
 * SimulationEnvironment and the first definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    internal class SimulationIterationData
    {
        public SimulationEnvironment SimulationEnvironment { get; private set; }
        public ResponseMetaType ResponseMetaType { get; private set; }
        public CurveType CurveType { get; private set; }
        public ResponseType ResponseType { get; private set; }
        public AcousticalUnit AcousticalUnit { get; private set; }
        public StrictSide Side { get; private set; }
        public ProgramSlot Program { get; private set; }
        public BroadbandGrid BroadbandGrid { get; private set; }
        public IReadOnlyList<int> ResponseDefinitionIndex { get { return respDefsIdx; } }
        public IReadOnlyList<ResponseDefinition> ResponseDefinitions { get { return respDefs; } }
        /// <summary>
        /// Parallel to respDefs: entry i holds the caller's index of the definition at position i.
        /// </summary>
        private List<int> respDefsIdx;
        private List<ResponseDefinition> respDefs;

        public void AddResponseDefinition(SimulationEnvironment simEnv, ResponseDefinition respDefOrigin, int originIndex,
            AcousticalUnit unit, ResponseMetaType metaType)
        {
            // Null only before the first add, so the first definition sets every shared property;
            // later definitions never change them.
            if (ResponseDefinitionIndex == null)
            {
                respDefsIdx = new List<int>();
                respDefs = new List<ResponseDefinition>();
                this.SimulationEnvironment = simEnv;
                this.ResponseMetaType = metaType;
                this.CurveType = respDefOrigin.CurveType;
                this.ResponseType = respDefOrigin.ResponseType;
                this.AcousticalUnit = unit;
                this.Side = respDefOrigin.Side;
                this.Program = respDefOrigin.Program;
                this.BroadbandGrid = respDefOrigin.BroadbandGrid;
            }

            // Each origin index may be added once; a repeat throws ArgumentException.
            if (ResponseDefinitionIndex.Contains(originIndex))
            {
                throw new ArgumentException("Response definition index already added");
            }

            // On the first add this compares the environment with itself and passes; afterwards it
            // rejects a different environment type.
            if (this.SimulationEnvironment.EnvironmentType != simEnv.EnvironmentType)
            {
                throw new ArgumentException("Response definition index already added");
            }

            this.respDefsIdx.Add(originIndex);
            this.respDefs.Add(respDefOrigin);
        }

        public bool IsCompatibleWith(SimulationEnvironment simEnv, AcousticalUnit unit, ResponseDefinition respDef)
        {
            bool matchCriteria = true;

            // Environments match only if the type, the fitting rationale name, the temporary
            // closed vent flag, the release-package-compatible instrument key (removable speaker
            // treated as umbrella) and the acoustics all agree.
            if (this.SimulationEnvironment.EnvironmentType != simEnv.EnvironmentType ||
                this.SimulationEnvironment.FittingRationaleName != simEnv.FittingRationaleName ||
                this.SimulationEnvironment.TemporaryClosedVent != simEnv.TemporaryClosedVent ||
                this.SimulationEnvironment.InstrumentKey.HipcKeyCompatibleEqualsConsideringRemovableSpeaker(simEnv.InstrumentKey, ReleasePackageCheckPolicy.RemovableSpeakerAsUmbrella) == false
                || !this.SimulationEnvironment.InstrumentKey.AcousticsEquals(simEnv.InstrumentKey))
            {
                matchCriteria = false;
            }

            //for speech related curves the stimuli incidence angle need to match as well            
            if (CurveType == CurveType.GainOverFrequency)
            {
                if (ResponseType == ResponseType.InputGainAtFrequency || 
                    ResponseType == ResponseType.Category || 
                    ResponseType == ResponseType.CustomCategory ||
                    ResponseType == ResponseType.Custom ||
                    ResponseType == ResponseType.BroadbandGain)
                {
                    // The incidence angle is compared with the group's first definition only.
                    if (ResponseDefinitions[0]?.StimuliIncidenceAngle != respDef.StimuliIncidenceAngle)
                    {
                        matchCriteria = false;
                    }
                }
            }

            // The unit is compared with the one given at the first add; the meta type plays no
            // part in compatibility.
            return matchCriteria
                && ResponseDefinitions.Count > 0
                && this.CurveType == respDef.CurveType
                && this.ResponseType == respDef.ResponseType
                && this.Side == respDef.Side
                && this.Program == respDef.Program
                && this.AcousticalUnit == unit;
        }
    }
}
