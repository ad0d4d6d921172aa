/*
 * Event data that carries a processed curve sequence to handlers; the sequence is kept exactly as
 * given.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FittingGraph
{
    public class CurvesProcessedEventArgs : EventArgs
    {
        #region Constructors

        public CurvesProcessedEventArgs(IEnumerable<Curve> curves)
        {
            Curves = curves;
        }

        #endregion Constructors

        public IEnumerable<Curve> Curves { get; }
    }
}
