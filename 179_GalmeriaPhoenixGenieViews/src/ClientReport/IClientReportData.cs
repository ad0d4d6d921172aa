using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelection;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ClientReport
{
    /// <summary>
    ///Exposes all data which can be displayed in the client report
    /// </summary>
    public interface IClientReportData
    {
        /// <summary>
        /// Flag indicating whether or not audiograms have been measured for the fitting session
        /// </summary>
        bool ShowAudiograms { get; }

        /// <summary>
        /// Returns the Left/Right ear client information group
        /// </summary>
        HierarchicalUIData LeftClientInformationGroup { get; }

        /// <summary>
        /// Right-ear counterpart of LeftClientInformationGroup; the report exposes most sections as
        /// a left and right pair.
        /// </summary>
        HierarchicalUIData RightClientInformationGroup { get; }

        HierarchicalUIData LeftPersonalization { get; }

        HierarchicalUIData RightPersonalization { get; }

        HierarchicalUIData LeftAudibleIndicators { get; }

        HierarchicalUIData RightAudibleIndicators { get; }

        HierarchicalUIData LeftVisualIndicators { get; }

        HierarchicalUIData RightVisualIndicators { get; }

        HierarchicalUIData LeftInstrumentBasicData { get; }

        HierarchicalUIData RightInstrumentBasicData { get; }

        /// <summary>
        /// Section without a side, unlike the paired Left and Right groups around it.
        /// </summary>
        HierarchicalUIData AudibleContrastThresholdData { get; }

        /// <summary>
        /// Basic instrument data taken from the source session, shown beside the current
        /// LeftInstrumentBasicData.
        /// </summary>
        HierarchicalUIData LeftInstrumentBasicDataSourceSession { get; }

        HierarchicalUIData RightInstrumentBasicDataSourceSession { get; }

        HierarchicalUIData RightInstrumentAcoustics { get; }

        HierarchicalUIData LeftInstrumentAcoustics { get; }

        HierarchicalUIData RightInstrumentAcousticsSourceSession { get; }

        HierarchicalUIData LeftInstrumentAcousticsSourceSession { get; }

        HierarchicalUIData RightInstrumentButtons { get; }

        HierarchicalUIData LeftInstrumentButtons { get; }

        HierarchicalUIData RightInstrumentTap { get; }

        HierarchicalUIData LeftInstrumentTap { get; }

        HierarchicalUIData RightInstrumentSetup { get; }

        HierarchicalUIData LeftInstrumentSetup { get; }

        HierarchicalUIData RightInstrumentMemory { get; }

        HierarchicalUIData LeftInstrumentMemory { get; }

        HierarchicalUIData RightInstrumentAutoPhone { get; }

        HierarchicalUIData LeftInstrumentAutoPhone { get; }

        /// <summary>
        /// Real-ear data is laid out as a grid, not as a hierarchical group.
        /// </summary>
        ClientReportGridData LeftRealEarData { get; }

        ClientReportGridData RightRealEarData { get; }

        IEnumerable<UIDataItem> LeftProgramHeaders { get; }

        IEnumerable<UIDataItem> RightProgramHeaders { get; }

        /// <summary>
        /// Settable, unlike most members, so the audiogram header per side can be assigned after
        /// creation.
        /// </summary>
        Sideable<UIDataItem> AudiogramHeader { get; set; }

        HierarchicalUIData RightInstrumentAudiogram { get; }

        HierarchicalUIData LeftInstrumentAudiogram { get; }

        /// <summary>
        /// Per-program report data; LeftProgramHeaders and RightProgramHeaders label its columns.
        /// </summary>
        IEnumerable<ClientReportPrograms> Programs { get; }

        /// <summary>
        /// Session information visualized directly from session data without the need for localization
        /// </summary>
        HierarchicalUIData ClientInformation { get; }

        /// <summary>
        /// The id of the session in view
        /// </summary>
        string FittingSessionId { get; set; }

        /// <summary>
        /// Controls whether the report shows the information about BC inclusion.
        /// </summary>
        bool ShowBcInclusionInfo { get; set; }

        string Title { get; set; }

        string InstrumentDataHeader { get; }

        /// <summary>
        /// This flag determines whether the Client Report Act Section shall be displayed
        /// as a two-sided horizontal expanded section where the two sides are Left and Right.
        /// The flag is only true if the session has both left and right instruments and when
        /// the both left and right HasMixedVersionSardonyx flags are true.
        /// </summary>
        bool ShowActSectionAsExpandedColumn2Sides { get; }

        /// <summary>
        /// This flag determines whether the Client Report Act Section shall be displayed
        /// as a left or right side column. The flag is only true if the session has left or
        /// right instrument(s) (but not both) or if session has both left and right instruments
        /// but only one of them has the HasMixedVersionSardonyx flag equal to true.
        /// </summary>
        bool ShowActSectionAsSideColumn { get; }

        /// <summary>
        /// This flag is usefull when the expanded horizontal column layout is required for the left side but
        /// a left side only Act section column has to be displayed
        /// </summary>
        bool ShowActSectionAsSideColumnLeft { get; }

        /// <summary>
        /// This flag is usefull when the expanded horizontal column is required for the right side but
        /// a right side only Act section column has to be displayed
        /// </summary>
        bool ShowActSectionAsSideColumnRight { get; }

        /// <summary>
        /// Fills the report data; InitializeCros and InitializeMedical are the variants for those
        /// report kinds.
        /// </summary>
        void Initialize();

        void InitializeCros();

        void InitializeMedical();
    }
}
