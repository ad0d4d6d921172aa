using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// Configuration data for a Program.
    /// </summary>
    public class ProgramConfigurationData : NotifyPropertyChanged
    {
        /// <summary>
        /// Gets the default minified name of the program.
        /// </summary>
        public string Name
        {
            get => GetBackingValue<string>();
            // The setters for the template-derived fields are protected, so only subclasses fill
            // them; the editable fields below are public.
            protected set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets the default display name of the program.
        /// </summary>
        public string DisplayName
        {
            get => GetBackingValue<string>();
            protected set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets a boolean indicating whether the program is a general program for the object type it represents an program for.
        /// </summary>
        public bool IsGeneralProgram
        {
            get => GetBackingValue<bool>();
            protected set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets a boolean indicating whether the program can be configured with a side (left/right).
        /// </summary>
        public bool CanSideBeAssigned
        {
            get => GetBackingValue<bool>();
            protected set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the internal note of the program.
        /// </summary>
        public string InternalNote
        {
            get => GetBackingValue<string>();
            // InternalNote, ProgramName and AdditionalInformation are user-editable and raise
            // change notifications through the backing store.
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the program name of the program.
        /// </summary>
        public string ProgramName
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the additional information of the program.
        /// </summary>
        public string AdditionalInformation
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets the program template on which the program is based.
        /// </summary>
        [LanguageChangeAware]
        public ProgramTemplate ProgramTemplate { get; protected set; }

        /// <summary>
        /// Gets the rationales (UI Data items) associated to the program.
        /// </summary>
        public Rationale[] ProgramRationales { get; protected set; }

        /// <summary>
        /// Gets the rationales from the program hierarchical UI data.
        /// </summary>
        public HierarchicalUIData Rationales { get; protected set; }

        /// <summary>
        /// Gets or sets the selected rationale for the program.
        /// </summary>
        public UIDataItem SelectedRationale
        {
            // The selection is stored on its own and is not checked against Rationales.
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Gets or sets the command attached to the program.
        /// </summary>
        public UICommand Command
        {
            // The command carries the selector-facing view of this program, such as number, name
            // and rationale.
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }
    }
}
