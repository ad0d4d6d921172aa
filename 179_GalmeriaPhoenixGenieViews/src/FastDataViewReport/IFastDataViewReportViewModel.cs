/*
 * Declares the read-only data a fast data view report binds to: client information, left and right
 * instrument sections, per-side program headers and the program rows, all exposed only through
 * getters so that consumers cannot replace them.
 */
using System.Collections.Generic;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FastDataViewReport;

internal interface IFastDataViewReportViewModel
{
    HierarchicalUIData ClientInformation { get;  }

    HierarchicalUIData LeftInstrument { get; }

    HierarchicalUIData RightInstrument { get; }

    IEnumerable<UIDataItem> LeftProgramHeaders { get; }

    IEnumerable<UIDataItem> RightProgramHeaders { get; }

    /// <summary>
    /// Unlike the headers above, the programs form one sequence shared by both sides rather than
    /// one per side.
    /// </summary>
    IEnumerable<FastDataViewReportPrograms> Programs { get; }

    HierarchicalUIData LeftClientInformationGroup { get; }

    HierarchicalUIData RightClientInformationGroup { get; }

    HierarchicalUIData LeftInstrumentBasicData { get; }

    HierarchicalUIData RightInstrumentBasicData { get; }

    HierarchicalUIData RightInstrumentAcoustics { get; }

    HierarchicalUIData LeftInstrumentAcoustics { get; }

    HierarchicalUIData RightInstrumentButtons { get; }

    HierarchicalUIData LeftInstrumentButtons { get; }

    HierarchicalUIData RightInstrumentSetup { get; }

    HierarchicalUIData LeftInstrumentSetup { get; }

    HierarchicalUIData RightInstrumentAutoPhone { get; }

    HierarchicalUIData LeftInstrumentAutoPhone { get; }
}
