namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Progress state of an operation; Unknown is first, so it is the default value.
    /// </summary>
    public enum OperationStatus
    {
        Unknown,
        NotStarted,
        InProgress,
        Complete,
        Failed,
        Completed = Complete // 179 SaveSettingsModule marks the save done
    }

    /// <summary>
    /// Undefined is -1, so the default value 0 is Default.
    /// </summary>
    public enum RenderingContextType
    {
        Undefined = -1,
        Default,
        Sketch,
    }

    /// <summary>
    /// Report type; Professional is the default value.
    /// </summary>
    public enum ReportType 
    { 
        Professional, 
        Client,
        FastDataView
    }

    /// <summary>
    /// Order relative to another operation; After is the default value.
    /// </summary>
    public enum ExecutionOrder 
    { 
        After, 
        Before,
        // Other names the callers use for the same order (179 CommunicationMediumPreferences/TaskPane, ReprescribeSettings, 174 SpokenNotificationUtilities)
        Last = After,
        AfterExecute = After,
        First = Before,
        FirstAction = Before
    }

    //Enum to identify GhostMarkerDisplayMode for AudiogramWithAssurance control.
    public enum GhostMarkersDisplayMode
    {
        /// <summary>
        /// Display modes ordered from never shown to always shown.
        /// </summary>
        Never,
        OnHighlight,
        OnHighlightNearestMarker,
        Always
    }

    /// <summary>
    /// Under900p is 0, so it is the default value, not Default.
    /// </summary>
    public enum UiLayout
    {
        Under900p = 0,
        Default
    }

    /// <summary>
    /// Use case of a push button.
    /// </summary>
    public enum PushButtonUseCase
    {
        Standard = 0,
        Phone,
        // 179 IndicatorsViewModelBase enables the indicators' side coupling only in this context (own value; no selector offers it here)
        EndFitting
    }

    /// <summary>
    /// None is 0, so an unset alignment hides the indicator.
    /// </summary>
    public enum NotificationIndicatorAlignment
    {
        None = 0,
        Left,
        Right,
        // Own value (179 HiFirmwareUpgradeViewModel's cannot-restore-settings inline banner; not iterated)
        Top
    }
    
    /// <summary>
    /// Notification style; Banner is the default value.
    /// </summary>
    public enum NotificationStyle
    {
        Banner = 0,
        Inline,
        InlineMini
    }

    /// <summary>
    /// Thumb visibility; Always is the default value.
    /// </summary>
    public enum ThumbVisibility
    {
        Always = 0,
        OnMouseOver
    }

    /// <summary>
    /// Spinner size; Small is the default value.
    /// </summary>
    public enum SpinnerSize
    {
        Small = 0,
        Medium,
        Big
    } 

    /// <summary>
    /// IEC is 0 and is the default value.
    /// </summary>
    public enum GraphAspectRatio
    {
        /// <summary>
        /// IEC is the IEC aspect ratio. 
        /// </summary>
        IEC = 0,

        /// <summary>
        /// The ISO aspect ratio,
        /// </summary>
        ISO,

        /// <summary>
        /// The No or Other aspect ratio.
        /// </summary>
         None,

        /// <summary>
        /// The Constant Width to height ratio
        /// </summary>
        ConstantWidthToHeight,

        /// <summary>
        /// The Override aspect ratio.
        /// This is returned by the default aspect ratio provider on non-customized systems.
        /// </summary>
        IO,

        // The ratios 179's floating fitting graph and fitting-ranges graph name (own values; the enum is neither iterated
        // nor parsed by number): no fixed ratio, square (input/output graphs), wide
        Freestanding = 5,
        Square = 6,
        Wide = 7,
        // 179's fitting graph module: graphs without the minimized toolbox, and a ratio of its own (own values)
        NO_MINIMIZED_TOOLBOX = 8,
        SPECIAL = 9
    }

    /// <summary>
    /// Default is 0 and is the default value.
    /// </summary>
    public enum ControlFactoryLifeTimeManagement
    {
        /// <summary>
        /// Keeps the same behavior as it was before Ref 802061.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Uses the strategy required for controls that are Popups.
        /// </summary>
        Popup,

        /// <summary>
        /// Uses the strategy required for views that depend on the
        /// Visibility property of their Owner to create/destroy.
        /// </summary>
        VisibilityBased
    }

    /// <summary>
    /// Flags: each base direction is one bit, so values combine.
    /// </summary>
    [System.Flags]
    public enum Direction
    {
        /// <summary>
        /// Single-bit base values that combine into the diagonals below.
        /// </summary>
        Left = 1,
        Up = 2,
        Right = 4,
        Down = 8,
        /// <summary>
        /// The combined values equal bitwise OR, because the bits do not overlap; LeftUp is 1 + 2 =
        /// 3.
        /// </summary>
        LeftUp = Left + Up,
        RightUp = Right + Up,
        LeftDown = Left + Down,
        /// <summary>
        /// RightDown is 4 + 8 = 12.
        /// </summary>
        RightDown = Right + Down,
    }

    /// <summary>
    /// Placement of the title relative to the axis labels.
    /// </summary>
    public enum TitleToLabelsPlacement
    {
        /// <summary>
        /// title is left to labels (for a y-axis) and above the labels (for an x-axis) 
        /// /// </summary>
        Inside,

        /// <summary>
        /// title is left to labels (for a y-axis) and below the labels (for an x-axis) 
        /// </summary>
        Outside
    }

    /// <summary>
    /// Unknown is first, so it is the default value.
    /// </summary>
    public enum PlaceableContentLocation
    {
        Unknown,

        Top,
        TopLeft,
        TopCenter,
        TopRight,

        Left,
        Center,
        Right,

        Bottom,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    /// <summary>
    /// Fill order of a grid; RowMajor is the default value.
    /// </summary>
    public enum GridArrangement
    {
        RowMajor,
        ColumnMajor
    }

    /// <summary>
    /// Auto is first, so it is the default value, not Unknown.
    /// </summary>
    public enum GapUnitType
    {
        Auto,
        Pixel,
        Unknown
    }
}
