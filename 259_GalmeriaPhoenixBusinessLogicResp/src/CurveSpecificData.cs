/*
 * Holds the settings for one curve request together with the signal definitions that feed it.
 * AddSignalDefinition is the one place that sets the protected-internal properties and fills the
 * list. SignalDefinitions stays null until the first call. Later calls append further definitions
 * while overwriting the environment, type, side, program, grid and unit with the newest arguments.
 */
namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    using System.Collections.Generic;

    internal class CurveSpecificData
    {
        private List<SignalDefinition> sigDefs = null;

        public IReadOnlyList<SignalDefinition> SignalDefinitions
        {
            get
            {
                return this.sigDefs;
            }
        }

        public BroadbandGrid BroadbandGrid { get; protected internal set; }

        public AcousticalUnit AcousticalUnit { get; protected internal set; }

        public SimulationEnvironment SimulationEnvironment { get; protected internal set; }

        public ResponseMetaType ResponseMetaType { get; protected internal set; }

        public CurveType CurveType { get; protected internal set; }

        public AcousticalTransferFunctionName GainResultName { get; set; }

        public AcousticalSignalName OutputResultName { get; set; }

        public StrictSide Side { get; protected internal set; }

        public ProgramSlot Program { get; protected internal set; }

        public string ProgramTemplate { get; set; } = null;

        public void AddSignalDefinition(SimulationEnvironment simEnv, SignalDefinition[] signalDefinitions, ResponseMetaType metaType, CurveType curveType, StrictSide side, ProgramSlot program, BroadbandGrid broadbandGrid, AcousticalUnit acousticalUnit)
        {
            // The getter returns the field, so testing the property is the same as testing the
            // field; the list is created once and reused by later calls.
            if (this.SignalDefinitions == null)
            {
                this.sigDefs = new List<SignalDefinition>();
            }

            this.SimulationEnvironment = simEnv;
            this.ResponseMetaType = metaType;
            this.CurveType = curveType;
            this.Side = side;
            this.Program = program;
            this.BroadbandGrid = broadbandGrid;
            this.AcousticalUnit = acousticalUnit;
            // A null array throws NullReferenceException here at Length, after the metadata above
            // has already been written.
            for (int i = 0; i < signalDefinitions.Length; i++)
            {
                if (signalDefinitions[i] == null)
                {
                    // Definitions before the null entry have already been appended when this
                    // throws, so the list keeps a partial batch.
                    throw new System.InvalidOperationException("Signal definition array was passed to Response Engine with one or more undefined signals.");
                }

                this.sigDefs.Add(signalDefinitions[i]);
            }
        }
    }
}
