/*
 * Describes a named curve calculator that lists the simulation environments, response kinds and
 * curve types it handles, and computes acoustical curves for a session.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    internal interface ICurveCalculator
    {
        #region Public Properties

        string Name { get; }

        SimulationEnvironmentType[] SimulationEnvironmentTypes { get; }

        ResponseMetaType[] ResponseMetaTypes { get; }

        CurveType[] CurveTypes { get; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Gets its simulation and signal helpers through fcns instead of holding them itself.
        /// </summary>
        List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns);

        #endregion Public Methods
    }
}
