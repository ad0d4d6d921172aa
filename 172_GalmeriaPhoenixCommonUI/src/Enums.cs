using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// This enumeration defines the different workflow actions that can potentially result in preference modifications.
    /// </summary>
    public enum ApplyStep
    {
        /// <summary>
        /// A preference modification is triggered whenever the corresponding user input element is changed.
        /// </summary>
        Always,

        /// <summary>
        /// A preference modification is triggered whenever the preferences panel has received input focus.
        /// This case is a compromise between the other two choices.
        /// </summary>
        DuringUserInput,

        /// <summary>
        /// A preference modification is only triggered when the preferences panel loses input focus.
        /// This way, changed preference values will not take effect until the user is done modifying them.
        /// </summary>
        WhenUserFinishesInput,
        Post = 3,
        // 179 Birthdate's constraints run when the field loses focus
        OnLoose = WhenUserFinishesInput
    }
    public enum AxisType
    {
        Default,
        AudiologicalLogarithmic,
        Category,
        Linear,
        // The kinds of axis the graph view models set (172, 174, 179)
        Logarithmic,
        Categorical,
        Decibel,
        Frequency,
        GenericValues,
        Numeric,
        NumericDecibel,
        SensationLevel,
        StringLabels,
        Y
    }
    public enum ButtonAlignment
    {
        None,
        LeftTop,
        RightBottom,
        Left = LeftTop,
        Right = RightBottom
    }

    /// <summary>
    /// List of common visual states across all Phoenix controls.
    /// No controls that are not part of phoenix code will be using these states
    /// so add states as required by new Phoenix controls.
    /// </summary>
    public static class CellVisualStates
    {
        public const string Normal = "Normal";
        public const string MouseOver = "MouseOver";
        public const string Disabled = "Disabled";
        public const string Hidden = "Hidden";
        public const string Visible = "Visible";
        public const string Selected = "Selected";
        /// <summary>
        /// Value is "UnSelected" with a capital S, so visual state names in templates must match
        /// that spelling.
        /// </summary>
        public const string Unselected = "UnSelected";
        public const string Expanded = "Expanded";
        public const string Collapsed = "Collapsed";

        /// <summary>
        /// Group names name the VisualStateGroup; "CommonStates" matches the WPF built-in group
        /// name.
        /// </summary>
        public const string HiddenGroup = "HiddenStates";
        public const string SelectGroup = "SelectStates";
        public const string ExpandGroup = "ExpandStates";
        public const string CommonGroup = "CommonStates";

    }

    /// <summary>
    /// List of possible operations for the Collections helper
    /// </summary>
    public enum CollectionOperation
    {
        /// <summary>
        /// Return first item from collection
        /// </summary>
        First = 0,
        /// <summary>
        /// Return last item from collection
        /// </summary>
        Last,
        /// <summary>
        /// Return item from the given index
        /// </summary>
        ByIndex
    }

    public enum CommandSide
    {
        None,
        Right,
        Left,
        Both
    }
}
