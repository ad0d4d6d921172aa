/*
 * Backs the release-notes dialog. It is initialized only through Initialize(object, string), with
 * either per-side hearing-instrument firmware data or a single device version string. It exposes
 * the flags and texts the view binds to and offers a Close command that sets DialogResult to true.
 * The other Initialize overloads throw, so callers must pass the state and locale together.
 */
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade
{
    /// <summary>
    /// ViewModel class to support ReleaseNotesView
    /// </summary>
    [Export(typeof(ReleaseNotesViewModel), IsSingleton = false)]
    public class ReleaseNotesViewModel : PhoenixViewModelBase
    {
        [ImportingConstructor]
        public ReleaseNotesViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
        {
        }

        public override void Initialize(object state, string locale)
        {
            // Calls the base parameterless Initialize directly; a base call is not virtual, so the
            // throwing override below is not reached.
            base.Initialize();

            // Sideable data fills the left and right fields; a plain string marks a device and
            // becomes its version text; any other state, including null, leaves the properties
            // untouched.
            ObservableSideable<HiFirmwareInformationData> sideableData = state as ObservableSideable<HiFirmwareInformationData>;
            
            if (sideableData != null)
            {
                InitializeProperties(sideableData);
            }
            else if (state is string)
            {
                HasDevice = true;
                DeviceVersionInfo = state as string;
            }
        }

        public override void Initialize(object state)
        {
            throw new System.InvalidOperationException(
                $"{nameof(Initialize)}(object) is not allowed for {nameof(ReleaseNotesViewModel)}, use {nameof(Initialize)}(object,string) instead");
        }

        public override void Initialize()
        {
            throw new System.InvalidOperationException(
                $"{nameof(Initialize)}() is not allowed for {nameof(ReleaseNotesViewModel)}, use {nameof(Initialize)}(object,string) instead");
        }

        protected override void AddCommands()
        {
            // The command is created before the base registers its commands and is added to
            // Commands after them.
            CloseCommand = CreateCloseCommand();

            base.AddCommands();

            Commands.Add(CloseCommand);
        }

        public UICommand CloseCommand { get; set; }

        public bool HasLeftHI
        {
            get { return GetBackingValue<bool>(nameof(HasLeftHI)); }
            set { SetBackingValue(value, nameof(HasLeftHI)); }
        }
        public bool HasRightHI
        {
            get { return GetBackingValue<bool>(nameof(HasRightHI)); }
            set { SetBackingValue(value, nameof(HasRightHI)); }
        }

        public bool HasDevice
        {
            get { return GetBackingValue<bool>(nameof(HasDevice)); }
            set { SetBackingValue(value, nameof(HasDevice)); }
        }

        /// <summary>
        /// Computed on each read from the two side flags; true only when both sides have release
        /// info.
        /// </summary>
        public bool HasBoth => HasLeftHI && HasRightHI;

        public string LeftHI
        {
            get { return GetBackingValue<string>(nameof(LeftHI)); }
            set { SetBackingValue(value, nameof(LeftHI)); }
        }

        public string RightHI
        {
            get { return GetBackingValue<string>(nameof(RightHI)); }
            set { SetBackingValue(value, nameof(RightHI)); }
        }

        public string LeftVersionInfo { get; private set; }
        public string RightVersionInfo { get; private set; }
        public string DeviceVersionInfo { get; private set; }

        /// <summary>
        /// Virtual so a subclass can supply a different close command; this one only sets
        /// DialogResult to true.
        /// </summary>
        protected virtual UICommand CreateCloseCommand()
        {
            return new UICommand(() => { DialogResult = true; }) { Id = "Close", LabelKey = "String.FirmwareUpgrade.Command.Dialog.Close.Label" };
        }

        private void InitializeProperties(
            ObservableSideable<HiFirmwareInformationData> sideableData)
        {
            // Both flags are reset first so a side without release info reads as absent; for
            // example, left ReleaseInfo set and right null gives HasLeftHI true, HasRightHI false
            // and HasBoth false.
            HasLeftHI = false;
            HasRightHI = false;

            // A side counts as present only when its ReleaseInfo is non-empty; its Name may still
            // be null.
            if(!string.IsNullOrEmpty(sideableData?.Left?.ReleaseInfo))
            {
                HasLeftHI = true;
                LeftHI = sideableData.Left?.Name;
                LeftVersionInfo = sideableData.Left?.ReleaseInfo;

            }

            if (!string.IsNullOrEmpty(sideableData?.Right?.ReleaseInfo))
            {
                HasRightHI = true;
                RightHI = sideableData.Right?.Name;
                RightVersionInfo = sideableData.Right?.ReleaseInfo;
            }
        }
    }
}
