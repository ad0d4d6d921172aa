/*
 * Builds a dialog control that turns its Commands collection into buttons, keeps focus and sizing
 * in step with its dependency properties, and reports changes of those properties through
 * INotifyPropertyChanged. A command whose Id matches a named part in the template or visual tree
 * is bound to that part. Every other command is sorted by ButtonsOrder, given a Dock from its
 * alignment and the host orientation, and set as ItemsSource of the PART_ButtonsHost items
 * control. Each generated container then gets its DockPanel.Dock and a Grid column or row index.
 * OnApplyTemplate, Loaded, changes to Commands, ButtonsOrder or orientation, and edits to the
 * Commands collection all lead into UpdateDialogButtons, which defers arranging until the host is
 * loaded. The cached host, the command-to-dock map and the explicitly placed buttons are shared by
 * the arranging, container and focus steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Documents;
using System.Linq.Expressions;
using Galmeria.Phoenix.Application.ApplicationCore;
using System.ComponentModel.Design;


namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Declares the two named parts the template may supply; both are looked up by name at run
    /// time, so a template without them still works, with the fallbacks described below.
    /// </summary>
    [TemplatePart(Name = PartButtonsHost, Type = typeof(ItemsControl))]
    [TemplatePart(Name = PartWindowSatesButtons, Type = typeof(ItemsControl))]
    public class PhoenixDialogBase : PhoenixViewBase, IDialogView, INotifyPropertyChanged
        
    {
        // ReSharper restore InconsistentNaming

        #region Private Constants
        private enum ButtonsOrderMode
        {
            /// <summary>
            /// Chosen by the Mode property: Horizontal ButtonsHostOrientation gives LeftToRight,
            /// anything else gives TopToBottom. Each dictionary in ButtonsPlacementSettings is
            /// keyed by this value.
            /// </summary>
            LeftToRight,
            TopToBottom
        }
        /// <summary>
        /// Compared with string equality (ordinal, case-sensitive) against each command's Id when
        /// DefaultCanCancel and DefaultCancelCommand are derived in UpdateDialogButtons.
        /// </summary>
        private const string CancelCommandId = "Cancel";
        /// <summary>
        /// Looked up first through Template.FindName and then among visual descendants by name, see
        /// FindButtonsHost.
        /// </summary>
        private const string PartButtonsHost = "PART_ButtonsHost";
        /// <summary>
        /// Looked up only through Template.FindName; when the template has no such part,
        /// InsertItemsIntoItemsControl receives null and the minimize and maximize commands are not
        /// shown.
        /// </summary>
        private const string PartWindowSatesButtons = "PART_WindowStatesButtonsHost";
        #endregion


        #region Private Fields

        /// <summary>
        /// Cached buttons host. Null means it has not been found yet; Cleanup resets it to null so
        /// the next template or load searches again.
        /// </summary>
        private ItemsControl buttonsHost;
        private Window mainWindow;

        /// <summary>
        /// Resolved on first use, which is the first invocation of a window-state command, and
        /// cached after that. The window-state commands act on the application's main window rather
        /// than on the window that holds the dialog.
        /// </summary>
        private Window MainWindow
        {
            get { return mainWindow ?? (mainWindow = System.Windows.Application.Current.MainWindow); }
        }

        /// <summary>
        /// Dock chosen for each command during ArrangeButtonsInsideHost and read back in
        /// AttachPanelPropertiesToButtons once containers exist. It is cleared at the start of each
        /// arrangement and in Cleanup. Commands bound to named parts get no entry, and their
        /// containers get no Dock.
        /// </summary>
        private readonly Dictionary<IUICommand, Dock> uiCommandDock = new Dictionary<IUICommand, Dock>();
        
        /// <summary>
        /// By default, the dialogs wouldn't lead to the creation of IUICommand bindings inside their markups, thus after creation process
        /// we're left with a look with no command present. This could be handled manually as well, by defining explicitly in XAML markup
        /// buttons with names recognizable by DialogManager. In such scenario we don't want to create a separate button based on given IUICommand,
        /// thus we're keeping track of such placings
        /// </summary>
        private readonly Dictionary<string, Control> explicitlyPlacedButtons = new Dictionary<string, Control>();

        /// <summary>
        /// Holds only fixed tables filled in its constructor, so one instance per dialog is enough.
        /// </summary>
        private readonly ButtonsPlacementSettings buttonsPlacementSettings = new ButtonsPlacementSettings();

        #endregion

        #region Constructor

        /// <summary>
        /// Assigning Commands here already runs OnCommandsChanged. That call subscribes to the new
        /// collection and runs UpdateDialogButtons before any template exists. With no host found
        /// and an empty collection, nothing is placed. Loaded is wired once here; Unloaded is wired
        /// on each load.
        /// </summary>
        public PhoenixDialogBase()
        {
            Commands = new UICollection<IUICommand>();
            MiniBanners = new UICollection<IMiniBanner>();
            OptionsCommands = new UICollection<IUICommand>();
            Loaded += OnDialogLoaded;
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Comma-separated command Ids that should get focus; every change runs
        /// UpdateFocusedCommand, and each rearrangement of the host runs it again.
        /// </summary>
        public string FocusedCommandIds
        {
            get { return (string)GetValue(FocusedCommandIdsProperty); }
            set { SetValue(FocusedCommandIdsProperty, value); }
        }

        public bool IsBigModalWindow
        {
            get { return (bool)GetValue(IsBigModalWindowProperty); }
            set { SetValue(IsBigModalWindowProperty, value); }
        }

        /// <summary>
        /// Settable only inside the class. It is recomputed on each UpdateDialogButtons. Example:
        /// Commands {Ok, Cancel} gives true, {Ok} gives false, and an empty or null collection
        /// gives true.
        /// </summary>
        public bool DefaultCanCancel
        {
            get { return (bool)GetValue(DefaultCanCancelProperty); }
            private set { SetValue(DefaultCanCancelPropertyKey, value); }
        }

        /// <summary>
        /// First command in Commands whose Id is "Cancel"; null when there is none or when Commands
        /// is null. It is independent of the CancelCommand property.
        /// </summary>
        public IUICommand DefaultCancelCommand
        {
            get { return (IUICommand)GetValue(DefaultCancelCommandProperty); }
            private set { SetValue(DefaultCancelCommandPropertyKey, value); }
        }
        /// <summary>
        /// Shared change callback for most dialog-view properties. It re-raises the change through
        /// INotifyPropertyChanged using the registered property name, which matches the CLR
        /// property name. It then re-applies dimensions, so changing even a flag such as CanCancel
        /// recalculates the size when the dialog is hosted modally.
        /// </summary>
        private static void OnDialogViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialogBase = (PhoenixDialogBase)d;
            dialogBase.RaiseDialogViewPropertyChanged(e.Property.Name); 
            dialogBase.AdjustWindowDimensions();
        }

        public IUICommand CancelCommand
        {
            get { return (IUICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public IUICommand HelpCommand
        {
            get { return (IUICommand)GetValue(HelpCommandProperty); }
            set { SetValue(HelpCommandProperty, value); }
        }

        /// <summary>
        /// Copied unconditionally to MinWidth and MinHeight when the dialog is hosted modally. The
        /// default Size() is 0 by 0, which removes any minimum.
        /// </summary>
        public Size DialogMinimumDimensions
        {
            get { return (Size)GetValue(DialogMinimumDimensionsProperty); }
            set { SetValue(DialogMinimumDimensionsProperty, value); }
        }

        /// <summary>
        /// Only components greater than 0 are applied to MaxWidth and MaxHeight, so 0 leaves the
        /// current maximum untouched.
        /// </summary>
        public Size DialogMaximumDimensions
        {
            get { return (Size)GetValue(DialogMaximumDimensionsProperty); }
            set { SetValue(DialogMaximumDimensionsProperty, value); }
        }

        /// <summary>
        /// A component is applied when it is greater than 0 or NaN. NaN sets Width or Height to
        /// NaN, which WPF treats as automatic sizing; 0 leaves the current size untouched.
        /// </summary>
        public Size DialogDimensions
        {
            get { return (Size)GetValue(DialogDimensionsProperty); }
            set { SetValue(DialogDimensionsProperty, value); }
        }


        public SizeToContent DialogSizeToContent
        {
            get { return (SizeToContent)GetValue(DialogSizeToContentProperty); }
            set { SetValue(DialogSizeToContentProperty, value); }
        }

        /// <summary>
        /// The form the dialog pages write in markup (SizeToContent="WidthAndHeight"), the same value as
        /// <see cref="DialogSizeToContent"/>.
        /// </summary>
        public SizeToContent SizeToContent
        {
            get { return DialogSizeToContent; }
            set { DialogSizeToContent = value; }
        }

        /// <summary>
        /// Defaults to true and is not derived from Commands, unlike DefaultCanCancel.
        /// </summary>
        public bool CanCancel
        {
            get { return (bool)GetValue(CanCancelProperty); }
            set { SetValue(CanCancelProperty, value); }
        }

        public bool CanResize
        {
            get { return (bool)GetValue(CanResizeProperty); }
            set { SetValue(CanResizeProperty, value); }
        }

        public Thickness? MarginOverride
        {
            get { return (Thickness?)GetValue(MarginOverrideProperty); }
            set { SetValue(MarginOverrideProperty, value); }
        }

        public Style WindowStyleOverride
        {
            get { return (Style)GetValue(WindowStyleOverrideProperty); }
            set { SetValue(WindowStyleOverrideProperty, value); }
        }

        /// <summary>
        /// Source of the dialog buttons. Replacing the collection moves the CollectionChanged
        /// subscription to the new one, and each add, remove or reset in it rebuilds the buttons.
        /// </summary>
        [Bindable(true)]
        [Description("Collection of commands associated with this dialog.")]
        [DefaultValue(null)]
        public UICollection<IUICommand> Commands
        {
            get { return (UICollection<IUICommand>)GetValue(CommandsProperty); }
            set { SetValue(CommandsProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback, so changing it neither rebuilds buttons nor raises
        /// PropertyChanged.
        /// </summary>
        [Bindable(true)]
        [Description("Collection of top bar commands associated with this dialog.")]
        [DefaultValue(null)]
        public UICollection<IUICommand> TopBarCommands
        {
            get { return (UICollection<IUICommand>)GetValue(TopBarCommandsProperty); }
            set { SetValue(TopBarCommandsProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback; the constructor gives it an empty collection.
        /// </summary>
        [Bindable(true)]
        [Description("Collection of commands for ratio buttons generation")]
        [DefaultValue(null)]
        public UICollection<IUICommand> OptionsCommands
        {
            get { return (UICollection<IUICommand>)GetValue(OptionsCommandsProperty); }
            set { SetValue(OptionsCommandsProperty, value); }
        }

        /// <summary>
        /// Replacing the collection refreshes its default view; changes to items inside the
        /// collection are not observed by this class.
        /// </summary>
        [Bindable(true)]
        [Description("Collection of mini banners associated with this dialog.")]
        [DefaultValue(null)]
        public UICollection<IMiniBanner> MiniBanners
        {
            get { return (UICollection<IMiniBanner>)GetValue(MiniBannersProperty); }
            set { SetValue(MiniBannersProperty, value); }
        }

        [Bindable(true)]
        [Description("Inline Banner associated with this dialog.")]
        [DefaultValue(null)]
        public IInlineBanner InlineBanner
        {
            get { return (IInlineBanner)GetValue(InlineBannerProperty); }
            set { SetValue(InlineBannerProperty, value); }
        }

        [Bindable(true)]
        [Description("Bottom Inline Banner associated with this dialog.")]
        [DefaultValue(null)]
        public IInlineBanner BottomInlineBanner
        {
            get { return (IInlineBanner)GetValue(BottomInlineBannerProperty); }
            set { SetValue(BottomInlineBannerProperty, value); }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Starts with an empty delegate, so RaiseDialogViewPropertyChanged can invoke it without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private void RaiseDialogViewPropertyChanged(string name)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Public Fields

        /// <summary>
        /// Defaults to Horizontal. A change rebuilds the buttons, because Mode, each command's Dock
        /// and the choice between Grid.Column and Grid.Row all depend on it.
        /// </summary>
        public static readonly DependencyProperty ButtonsHostOrientationProperty =
           DependencyProperty.Register("ButtonsHostOrientation", typeof(Orientation),
                                       typeof(PhoenixDialogBase), new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure, OnButtonsHostOrientationChanged));

        [Bindable(true)]
        [Description("Orientation of the buttons panel")]
        [DefaultValue(Orientation.Horizontal)]
        public Orientation ButtonsHostOrientation
        {
            
            get { return (Orientation)GetValue(ButtonsHostOrientationProperty); }
            set { SetValue(ButtonsHostOrientationProperty, value); }
        }

        /// <summary>
        /// Defaults to null, which keeps the Commands order; each change rebuilds the buttons.
        /// </summary>
        public static readonly DependencyProperty ButtonsOrderProperty =
            DependencyProperty.Register("ButtonsOrder", typeof(string), typeof(PhoenixDialogBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnButtonsOrderChanged));

        [Bindable(true)]
        [Description("Comma separated order of the buttons placed inside buttons panel.")]
        [DefaultValue(null)]
        public string ButtonsOrder
        {
            get { return (string)base.GetValue(ButtonsOrderProperty); }
            set { base.SetValue(ButtonsOrderProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback, so this class does not react to it.
        /// </summary>
        public bool KeepAspectRatio
        {
            get { return (bool)GetValue(KeepAspectRatioProperty); }
            set { SetValue(KeepAspectRatioProperty, value); }
        }

        public bool IsTopmost
        {
            get { return (bool)GetValue(IsTopmostProperty); }
            set { SetValue(IsTopmostProperty, value); }
        }


        #endregion

        #region Public Overrides


        /// <summary>
        /// Cleanup runs first so handlers on the old host are detached and the host is searched
        /// again in the new template. If no host is found yet, for example because it sits in
        /// content not yet in the visual tree, the update is retried once at Loaded priority.
        /// </summary>
        public override void OnApplyTemplate()
        {
            Cleanup();
            base.OnApplyTemplate();

            // Creates new minimize and maximize command objects on every template application and
            // replaces the part's ItemsSource with them.
            SetWindowStatesButtonsCommands();
            UpdateDialogButtons();

            if (buttonsHost == null)
            {
                Dispatcher.BeginInvoke(new Action(UpdateDialogButtons), DispatcherPriority.Loaded);
            }
        }

        #endregion

        #region Private Methods

        private static void OnFocusedCommandIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PhoenixDialogBase)d).UpdateFocusedCommand();
        }

        #region Dialog Buttons

        /// <summary>
        /// Reordering is done by a full rebuild rather than by moving existing items.
        /// </summary>
        private static void OnButtonsOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PhoenixDialogBase)d).UpdateDialogButtons();
        }

        /// <summary>
        /// The steps run in order: notify listeners, detach from the old collection, attach to the
        /// new one, then rebuild. A value that does not implement INotifyCollectionChanged becomes
        /// null through the cast and is skipped by the subscribe helpers.
        /// </summary>
        private static void OnCommandsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnDialogViewPropertyChanged(d, e);
            var phoenixDialogBase = ((PhoenixDialogBase)d);
            if (e.OldValue != null)
            {
                phoenixDialogBase.UnsubscribeCollectionChanged(e.OldValue as INotifyCollectionChanged);
            }
            if (e.NewValue != null)
            {
                phoenixDialogBase.SubscribeCollectionChanged(e.NewValue as INotifyCollectionChanged);
            }
            phoenixDialogBase.UpdateDialogButtons();
        }
        
        /// <summary>
        /// OnDialogViewPropertyChanged already raises PropertyChanged with the name "MiniBanners",
        /// so listeners receive that name from both calls before the view is refreshed.
        /// </summary>
        private static void OnMiniBannersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OnDialogViewPropertyChanged(d, e);
            var dialogBase = ((PhoenixDialogBase)d);
            dialogBase.RaiseDialogViewPropertyChanged("MiniBanners");            
            dialogBase.UpdateBanners();                        
        }

        /// <summary>
        /// Refreshing the default collection view makes controls bound to MiniBanners re-evaluate
        /// its sorting and filtering; a null collection is skipped.
        /// </summary>
        private void UpdateBanners()
        {
            if (MiniBanners != null) CollectionViewSource.GetDefaultView(MiniBanners).Refresh();
        }

        private void SubscribeCollectionChanged(INotifyCollectionChanged observableCollection)
        {
            if (observableCollection != null)
            {
                observableCollection.CollectionChanged += OnCommandsCollectionChanged;
            }
        }

        private void UnsubscribeCollectionChanged(INotifyCollectionChanged observableCollection)
        {
            if (observableCollection != null)
            {
                observableCollection.CollectionChanged -= OnCommandsCollectionChanged;
            }
        }

        /// <summary>
        /// Any kind of change, including a single add, triggers a full rebuild of the buttons.
        /// </summary>
        private void OnCommandsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateDialogButtons();
        }

        /// <summary>
        /// Builds two commands that change the main window's state. Minimize always sets Minimized.
        /// Maximize toggles: Normal becomes Maximized, and any other state, including Minimized,
        /// becomes Normal.
        /// </summary>
        private void SetWindowStatesButtonsCommands()
        {
            var buttonsHostPanel = Template.FindName(PartWindowSatesButtons, this) as ItemsControl;

            var minimizeButton = new UICommand(() => MainWindow.WindowState = WindowState.Minimized)
            {
                Id = "Dialog.Minimize"
            };
            var maximizeButton = new UICommand(() =>
            {
                var newState = MainWindow.WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
                MainWindow.WindowState = newState;
            })
            {
                Id = "Dialog.Maximize"
            };
            // The list becomes the part's ItemsSource, so the part's item template decides how
            // these commands are shown.
            var uiCommands = new List<IUICommand> { minimizeButton, maximizeButton };
            InsertItemsIntoItemsControl(buttonsHostPanel, uiCommands);
        }

        /// <summary>
        /// Derives the cancel properties, finds and caches the host, then clears it. It arranges
        /// the buttons at once if the host is loaded, or else waits for the host's Loaded event.
        /// Without a host it only binds commands to named parts.
        /// </summary>
        private void UpdateDialogButtons()
        {
            var commands = Commands;
            // Example: Commands {Ok, Cancel} gives DefaultCanCancel true and DefaultCancelCommand
            // the Cancel command; Commands null gives true and null.
            DefaultCanCancel = commands.IsNullOrEmpty() || commands.Any(command => command.Id == CancelCommandId);
            DefaultCancelCommand = commands != null
                ? commands.FirstOrDefault(command => command.Id == CancelCommandId)
                : null;
            if (buttonsHost == null)
            {
                buttonsHost = FindButtonsHost();
            }

            // With no host, commands can only appear through named parts; a command without a
            // matching part is not shown anywhere.
            if (buttonsHost == null)
            {
                TryPlaceItemsInSpecificLocation();
                return;
            }

            // Removed before it may be added again at the end, so repeated updates never leave
            // more than one Loaded handler on the host.
            buttonsHost.Loaded -= OnButtonsHostLoaded;
            var buttonsHostItems = buttonsHost.Items;
            ((INotifyCollectionChanged)buttonsHostItems).CollectionChanged -= OnButtonsHostCollectionChanged;
            // The Items change handler is detached while ItemsSource is cleared, so
            // AttachPanelPropertiesToButtons does not run for the clearing. It is re-attached
            // right after, which keeps exactly one subscription for the later ItemsSource
            // assignment.
            buttonsHost.ItemsSource = null;
            ((INotifyCollectionChanged)buttonsHostItems).CollectionChanged += OnButtonsHostCollectionChanged;

            // The items panel, which decides orientation and reversal, and the named parts may
            // exist only once the host is loaded, so arranging is delayed until then.
            if (buttonsHost.IsLoaded)
            {
                ArrangeButtonsInsideHost();
                return;
            }

            buttonsHost.Loaded += OnButtonsHostLoaded;
        }

        /// <summary>
        /// Splits the sorted commands into named-part commands, which are skipped, and two docking
        /// groups. It records each command's Dock, fixes the panel orientation, and sets the host's
        /// ItemsSource. With Commands null it returns early and the host stays empty, because
        /// UpdateDialogButtons already cleared ItemsSource.
        /// </summary>
        private void ArrangeButtonsInsideHost()
        {
            var commands = Commands;        
            if (commands != null)
            {
                uiCommandDock.Clear();
                var sortedCommands = SortCommands(commands);
                var buttonsAlignedToTop = new List<IUICommand>();
                var buttonsAlignedToBottom = new List<IUICommand>();
                var buttonsToBeInserted = new List<IUICommand>();
                for (var index = 0; index < sortedCommands.Count; index++)
                {
                    var command = sortedCommands[index];
                    // A command bound to a named part is not added to the host, so each command
                    // appears only once.
                    if (TryPlaceItemInSpecificLocation(command))
                    {
                        continue;
                    }
                    // Example in horizontal mode: a LeftTop command gets Dock.Left, and every
                    // other command gets Dock.Right. In vertical mode they get Top and Bottom.
                    if (command.Alignment == ButtonAlignment.LeftTop)
                    {
                        buttonsAlignedToTop.Add(command);
                        uiCommandDock[command] = buttonsPlacementSettings.GetDock(Mode, true);
                    }
                    else
                    {
                        buttonsAlignedToBottom.Add(command);
                        uiCommandDock[command] = buttonsPlacementSettings.GetDock(Mode, false);
                    }
                    // Keeps the sorted order across both groups; this list is used when the panel
                    // is not reversed.
                    buttonsToBeInserted.Add(command);
                }

                // Some button panels have pre-set orientation, the ButtonsHostOrientation property can affect them
                // To enforce orientation try to get hold of panel itself and modify it directly any time buttons are inserted
                UpdatePanelOrientation(GetItemsPanelFromItemsControl(buttonsHost), ButtonsHostOrientation);

                // Example in horizontal mode with sorted [A (LeftTop), B, C]: the result is [A, C,
                // B]. A docks left; C docks at the right edge and B to its left, so on screen the
                // order reads A … B C, the sorted order.
                if (ShouldReverseItems(buttonsHost))
                {
                    var allSortedCommands = new List<IUICommand>();
                    OrderItemsForDockPanel(buttonsAlignedToTop, buttonsPlacementSettings.GetDock(Mode, true), allSortedCommands);
                    OrderItemsForDockPanel(buttonsAlignedToBottom, buttonsPlacementSettings.GetDock(Mode, false), allSortedCommands);
                    InsertItemsIntoItemsControl(buttonsHost, allSortedCommands);
                }
                else
                {
                    InsertItemsIntoItemsControl(buttonsHost, buttonsToBeInserted);
                }

                // Focus is re-applied after every rearrangement, because the previous button
                // elements were discarded when ItemsSource was replaced.
                UpdateFocusedCommand();
            }
        }

        /// <summary>
        /// One-shot handler: it removes itself before arranging, so the host arranges once per
        /// pending update.
        /// </summary>
        private void OnButtonsHostLoaded(object sender, RoutedEventArgs e)
        {
            buttonsHost.Loaded -= OnButtonsHostLoaded;
            ArrangeButtonsInsideHost();
        }

        /// <summary>
        /// Assigning ItemsSource is reported as a change of the host's Items, so this also runs
        /// right after each arrangement.
        /// </summary>
        private void OnButtonsHostCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // usually items source is being set only once, so all of them are children, not content
            // but we do it every time collection is changed - just to be sure...
            AttachPanelPropertiesToButtons();
        }

        /// <summary>
        /// For each UICommand item whose container exists, it sets DockPanel.Dock from
        /// uiCommandDock and a running Grid.Column index in horizontal mode, or Grid.Row in
        /// vertical mode. Example: three generated horizontal containers get columns 0, 1 and 2.
        /// Items that are not the concrete UICommand type get neither value.
        /// </summary>
        private void AttachPanelPropertiesToButtons()
        {
            if (buttonsHost == null)
            {
                return;
            }
            // We could use MVVM binding, but it was causing bindings to be lost in some cases
            var counter = 0;
            var generator = buttonsHost.ItemContainerGenerator;
            // Detached first and re-attached only when some container is missing, so at most one
            // generator subscription exists at a time.
            generator.StatusChanged -= OnButtonsHostGeneratorStatusChanged;
            var containersPending = false;
            foreach (var item in buttonsHost.Items)
            {
                var uiCommand = item as UICommand;
                if (uiCommand == null)
                {
                    continue;
                }

                // The index counter advances only for items whose container exists; when
                // containers are pending, the later re-run recomputes every index.
                var container = buttonsHost.ItemContainerGenerator.ContainerFromItem(uiCommand);
                // The container may not be generated yet. This method runs again once the
                // generator reports its containers as generated.
                if (container == null)
                {
                    containersPending = true;
                    continue;
                }

                if (uiCommandDock.ContainsKey(uiCommand))
                {
                    container.SetValue(DockPanel.DockProperty, uiCommandDock[uiCommand]);
                }

                // If properties are set on any other panel than StackPanel, they will have no effect
                // but we need to make sure they will be properly set for any panel instead and will be ignored for any layout that won't support them
                var layoutOrientationProperty = ButtonsHostOrientation == Orientation.Horizontal
                    ? Grid.ColumnProperty
                    : Grid.RowProperty;
                container.SetValue(layoutOrientationProperty, counter++);
            }

            if (containersPending)
            {
                generator.StatusChanged += OnButtonsHostGeneratorStatusChanged;
            }
        }

        /// <summary>
        /// Waits for ContainersGenerated, then detaches itself and re-runs the whole pass once.
        /// </summary>
        private void OnButtonsHostGeneratorStatusChanged(object sender, EventArgs e)
        {
            var generator = (ItemContainerGenerator)sender;
            if (generator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }
            generator.StatusChanged -= OnButtonsHostGeneratorStatusChanged;
            AttachPanelPropertiesToButtons();
        }

        /// <summary>
        /// Reversal applies when the host's ForceReverseButtonsOrder attached value is set or when
        /// its items panel is a DockPanel. An items panel that cannot be found yet counts as not
        /// reversed.
        /// </summary>
        private static bool ShouldReverseItems(ItemsControl itemsControl)
        {
            if (itemsControl.GetForceReverseButtonsOrder())
            {
                return true;
            }

            var itemsPanel = GetItemsPanelFromItemsControl(itemsControl);
            return itemsPanel is DockPanel;
        }

        /// <summary>
        /// Returns the ItemsPresenter's first visual child. If a presenter exists but has no
        /// children yet, it returns null without trying the template. Only when there is no
        /// presenter does it look for a template part named "PART_Panel".
        /// </summary>
        private static Panel GetItemsPanelFromItemsControl(ItemsControl itemsControl)
        {
            var itemsPresenter = itemsControl.FindVisualChild<ItemsPresenter>();

            // ItemsPresenter will set panel inside OnApplyTemplate. In case it's not there yet, we need to get us through template directly
            if (itemsPresenter != null)
            {
                return VisualTreeHelper.GetChildrenCount(itemsPresenter) > 0
                    ? VisualTreeHelper.GetChild(itemsPresenter, 0) as Panel
                    : null;
            }

            return itemsControl.Template != null ? itemsControl.Template.FindName("PART_Panel", itemsControl) as Panel : null;
        }

        /// <summary>
        /// Only a StackPanel is changed. A mismatch is logged as a warning and then overwritten, so
        /// the dialog property always wins; other panel types are left untouched.
        /// </summary>
        private static void UpdatePanelOrientation(Panel panel, Orientation orientation)
        {
            var stackPanel = panel as StackPanel;
            if (stackPanel == null)
            {
                return;
            }

            if (orientation != stackPanel.Orientation)
            {
                LoggingExtensions.Logger<PhoenixDialogBase>().Warn("Dialog buttons panel orientation (ButtonsHostOrientationProperty) is different than orientation set on StackPanel. " +
                                   "Orientation of the dialog = {0}, but orientation of the stack panel = {1}.", orientation, stackPanel.Orientation);
            }

            stackPanel.Orientation = orientation;
        }

        /// <summary>
        /// Picks the key used for every ButtonsPlacementSettings lookup; only Horizontal maps to
        /// LeftToRight.
        /// </summary>
        private ButtonsOrderMode Mode
        {
            get
            {
                return ButtonsHostOrientation == Orientation.Horizontal ? ButtonsOrderMode.LeftToRight : ButtonsOrderMode.TopToBottom;
            }
        }

        private static void OnButtonsHostOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PhoenixDialogBase)d).UpdateDialogButtons();
        }

        /// <summary>
        /// Replacing ItemsSource discards the previous items and their containers; a null control
        /// is ignored.
        /// </summary>
        private static void InsertItemsIntoItemsControl(ItemsControl itemsControl, IEnumerable<IUICommand> allSortedItems)
        {
            if (itemsControl != null)
            {
                itemsControl.ItemsSource = allSortedItems;
            }
        }

        /// <summary>
        /// In case explicit placement is found, it's command would be substitued by existing one if such was assigned to Commands collection
        /// </summary>
        private void TryPlaceItemsInSpecificLocation()
        {
            // The return value of each attempt is ignored here, because without a host no other
            // placement exists.
            var sortedCommands = Commands;
            if (sortedCommands == null)
            {
                return;
            }

            foreach (var command in sortedCommands)
            {
                TryPlaceItemInSpecificLocation(command);
            }
        }

        /// <summary>
        /// Looks for a part named from the command Id and binds the command to it. It returns true
        /// when one was found. A null command or an empty Id returns false, so the command goes to
        /// the host instead.
        /// </summary>
        private bool TryPlaceItemInSpecificLocation(IUICommand uiCommand)
        {
            if (uiCommand == null || string.IsNullOrEmpty(uiCommand.Id))
            {
                return false;
            }
            var buttonId = uiCommand.Id;
            var isExplicitlyPlaced = false;
            var buttonPartName = GetButtonPartName(buttonId);

            // In such case we have substitute buttons defined in markup and we just have to find them and bind them to their Command objects
            // If whole template is present and named substitute buttons can be found, we don't need to create new buttons, just replace
            // those already present withs proper Commands
            if (Template != null)
            {
                // A ButtonBase is also a Control, so a ButtonBase part found here matches the next
                // check too. It ends up with both a Command binding and the command as its
                // DataContext.
                if (Template.FindName(buttonPartName, this) is ButtonBase buttonPart)
                {
                    BindUiCommandWithButton(uiCommand, buttonPart);
                    explicitlyPlacedButtons[buttonId] = buttonPart;
                    isExplicitlyPlaced = true;
                }

                // Button may be a template itself, in such case we need to bind it as DataContextObject, not command
                if (Template.FindName(buttonPartName, this) is Control buttonTemplate)
                {
                    buttonTemplate.DataContext = uiCommand;
                    explicitlyPlacedButtons[buttonId] = buttonTemplate;
                    isExplicitlyPlaced = true;
                }
            }


            // Another option is a full IUICommand substitution, in such case we don't need to define any button inside markup
            if (!isExplicitlyPlaced)
            {
                // Searched among visual descendants by name only when the template has no such
                // part. SingleOrDefault throws InvalidOperationException if two descendants carry
                // the same part name.
                var buttonPart = VisualTreeUtilities.FindVisualChildren<ButtonBase>(this, buttonPartName).SingleOrDefault();
                if (buttonPart != null)
                {
                    BindUiCommandWithButton(uiCommand, buttonPart);
                    // Entries are only overwritten by Id and never removed, so the focus lookup
                    // can still reach buttons bound before a template change.
                    explicitlyPlacedButtons[buttonId] = buttonPart;
                    isExplicitlyPlaced = true;
                }
                else
                {
                    var buttonTemplate = VisualTreeUtilities.FindVisualChildren<Control>(this, buttonPartName).SingleOrDefault();
                    if (buttonTemplate != null)
                    {
                        buttonTemplate.DataContext = uiCommand;
                        explicitlyPlacedButtons[buttonId] = buttonTemplate;
                        isExplicitlyPlaced = true;
                    }
                }
            }

            return isExplicitlyPlaced;
        }

        /// <summary>
        /// A binding with an empty path points at the source object itself, so the button's Command
        /// is bound to the command instance.
        /// </summary>
        private static void BindUiCommandWithButton(IUICommand uiCommand, ButtonBase buttonPart)
        {
            var commandBinding = new Binding { Path = new PropertyPath("") };
            commandBinding.Source = uiCommand;
            buttonPart.SetBinding(ButtonBase.CommandProperty, commandBinding);
        }

        /// <summary>
        /// Example: Id "Ok" gives the part name "PART_OkCommandButton". Invariant culture keeps the
        /// name independent of the current culture.
        /// </summary>
        private static string GetButtonPartName(string id)
        {
            return string.Format(CultureInfo.InvariantCulture, "PART_{0}CommandButton", id);
        }

        /// <summary>
        /// The template lookup only sees parts of this control's own template; the visual-tree
        /// search also reaches an ItemsControl with that name inside content. In that search, the
        /// first match wins.
        /// </summary>
        private ItemsControl FindButtonsHost()
        {
            ItemsControl itemsControl = null;
            if (Template != null)
            {
                itemsControl = Template.FindName(PartButtonsHost, this) as ItemsControl;
            }

            if (itemsControl == null)
            {
                // This is a workaround to get dialogs, which were previously aligned using custom panel, work properly
                itemsControl = VisualTreeUtilities.FindVisualChildren<ItemsControl>(this, PartButtonsHost).FirstOrDefault();
            }

            return itemsControl;
        }

        /// <summary>
        /// Appends items to itemsList in their own order for Left and Top docks, and in reverse for
        /// Right and Bottom docks. Example: [B, C] with Dock.Right appends C then B. An empty or
        /// null source list, or a null target, appends nothing.
        /// </summary>
        private void OrderItemsForDockPanel(IList<IUICommand> items, Dock dock, IList<IUICommand> itemsList)
        {
            if (items.IsNullOrEmpty() || itemsList == null)
            {
                return;
            }

            Func<int, bool> comparer;
            Func<int, int> incrementer;
            int loopStart;
            if (buttonsPlacementSettings.DockItemsInReverseOrder(dock))
            {
                comparer = (x => x >= 0);
                incrementer = (x => x - 1);
                loopStart = items.Count - 1;
            }
            else
            {
                comparer = (x => x < items.Count);
                incrementer = (x => x + 1);
                loopStart = 0;
            }
            for (var i = loopStart; comparer(i); i = incrementer(i))
            {
                // button which needs to be aligned to bottom should be added to collection in reverse order
                var button = items[i];
                itemsList.Add(button);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Matches the Id exactly, with no case folding; when several commands share an Id, only
        /// the first is found.
        /// </summary>
        private static IUICommand FindButtonByTag(string buttonName, IEnumerable<IUICommand> notSorted)
        {
            if (notSorted == null)
            {
                return null;
            }

            return notSorted.FirstOrDefault(uiCommand => uiCommand.Id == buttonName);
        }
        #endregion

        /// <summary>
        /// Allows to order buttons in concrete non-default order rather than default (NonTurin:Ok, Cancel) or (Turin: Cancel, Ok)
        /// </summary>
        protected virtual IList<IUICommand> SortCommands(IList<IUICommand> commands)
        {
            // Returns the list it was given, not a copy, when there is nothing to sort.
            if (commands == null)
            {
                return null;
            }

            // This property is only one that can affect or even override default turin ordering mechanism
            var order = ButtonsOrder;

            // One or zero commands, or an empty ButtonsOrder, keep the original order.
            if (string.IsNullOrEmpty(order) || commands.Count <= 1)
            {
                return commands;
            }

            var sorted = new List<IUICommand>();
            // Names are trimmed and unknown names are skipped. A name listed twice adds the same
            // command twice, for example "Ok,Ok" puts Ok in the result twice.
            var buttonNames = order.Split(',');
            foreach (var buttonName in buttonNames)
            {
                var button = FindButtonByTag(buttonName.Trim(), commands);
                if (button != null)
                {
                    sorted.Add(button);
                }
            }

            // Commands not named keep their original relative order. Both modes place them first.
            // Example: Commands [Help, Ok, Cancel] with ButtonsOrder "Cancel, Ok" gives [Help,
            // Cancel, Ok].
            var unSorted = commands.Where(c => !sorted.Contains(c)).ToList();
            if (buttonsPlacementSettings.ShouldPlaceRemainingItemsBeforeSorted(Mode))
            {
                sorted.InsertRange(0, unSorted);
            }
            else
            {
                sorted.AddRange(unSorted);
            }

            return sorted;
        }

        /// <summary>
        /// Removes itself and detaches host handlers. OnDialogLoaded wires it again and rebuilds
        /// the buttons when the dialog is loaded again.
        /// </summary>
        private void OnDialogUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnDialogUnloaded;
            Cleanup();
        }


        /// <summary>
        /// Sizes the dialog once it has a visual parent, because the hosting checks walk up the
        /// visual tree. It then rebuilds the buttons, whose host may only now be reachable.
        /// </summary>
        private void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
            AdjustWindowDimensions();

            // If dialog commands were not set until now - buttons can't be created, update is required
            if (Commands != null)
            {
                UpdateDialogButtons();
            }

            Unloaded += OnDialogUnloaded;
        }

        /// <summary>
        /// Detaches every handler this class adds to the host and forgets the host and the dock
        /// map. Subscriptions on Commands and the explicitly placed buttons are kept.
        /// </summary>
        private void Cleanup()
        {
            if (buttonsHost != null)
            {
                buttonsHost.Loaded -= OnButtonsHostLoaded;
                ((INotifyCollectionChanged)buttonsHost.Items).CollectionChanged -= OnButtonsHostCollectionChanged;
                buttonsHost.ItemContainerGenerator.StatusChanged -= OnButtonsHostGeneratorStatusChanged;
                buttonsHost = null;
            }

            uiCommandDock.Clear();
        }


        /// <summary>
        /// Tries each Id in turn and stops at the first that receives focus. Ids are not trimmed
        /// here, so in "Ok, Cancel" the second Id is " Cancel" and matches no command Id "Cancel".
        /// </summary>
        private void UpdateFocusedCommand()
        {
            if (string.IsNullOrEmpty(FocusedCommandIds))
            {
                return;
            }

            // This property supports single ID (for already open child dialogs checks) or comma delimited IDs (for all children views checks) 
            var allCommands = FocusedCommandIds.Split(',');
            foreach (var focusedCommand in allCommands)
            {
                if (UpdateFocusedCommand(focusedCommand))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Searches in order: the host panel's children, then the explicitly placed buttons, then a
        /// walk over the whole dialog. With no host or no commands, only the walk is used. If the
        /// host exists but its panel does not, it returns false without walking.
        /// </summary>
        private bool UpdateFocusedCommand(string focusedCommandId)
        {
            if (string.IsNullOrEmpty(focusedCommandId))
            {
                return false;
            }

            var focusedCommandSet = false;
            if (buttonsHost == null || Commands == null || Commands.Count <= 0)
            {
                return TraverseTreeDownAndFocusElement(this, focusedCommandId);
            }

            var buttonsHostPanel = GetItemsPanelFromItemsControl(buttonsHost);
            if (buttonsHostPanel == null)
            {
                return false;
            }

            foreach (var child in buttonsHostPanel.Children)
            {
                focusedCommandSet = TrySetFocusOnElement(child, focusedCommandId);
                if (focusedCommandSet)
                {
                    break;
                }
            }

            if (!focusedCommandSet && explicitlyPlacedButtons.ContainsKey(focusedCommandId))
            {
                var child = explicitlyPlacedButtons[focusedCommandId];
                focusedCommandSet = TrySetFocusOnElement(child, focusedCommandId);
            }

            if (!focusedCommandSet)
            {
                focusedCommandSet = TraverseTreeDownAndFocusElement(this, focusedCommandId);
            }
            return focusedCommandSet;
        }

        /// <summary>
        /// Recurses through Panel children and ContentControl content. For an ItemsControl it
        /// checks only the direct children of its items panel, without going deeper. Elements
        /// inside control templates are not visited, except for the PART_BTN lookup done on content
        /// presenters.
        /// </summary>
        private bool TraverseTreeDownAndFocusElement(object startingElement, string focusedCommandId)
        {
            if (startingElement == null)
            {
                return false;
            }

            // Check starting element too
            if (TrySetFocusOnElement(startingElement, focusedCommandId))
            {
                return true;
            }

            if (startingElement is Panel panel)
            {
                foreach (var child in panel.Children)
                {
                    if (TraverseTreeDownAndFocusElement(child, focusedCommandId))
                    {
                        return true;
                    }
                }
            }

            if (startingElement is ContentControl contentControl && 
                TraverseTreeDownAndFocusElement(contentControl.Content, focusedCommandId))
            {
                return true;
            }

            if (startingElement is ItemsControl itemsControl)
            {
                var innerPanel = GetItemsPanelFromItemsControl(itemsControl);
                if (innerPanel == null)
                {
                    // An ItemsControl whose panel is not found ends the search for this element,
                    // even though other branches might have matched.
                    return false;
                }
                foreach (var child in innerPanel.Children)
                {
                    if (TrySetFocusOnElement(child, focusedCommandId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A ButtonBase matches through its Command; any other FrameworkElement matches through its
        /// DataContext. On a match, the element becomes the focused element of this dialog's focus
        /// scope through FocusManager.
        /// </summary>
        private bool TrySetFocusOnElement(object child, string focusedCommandId)
        {
            if (child == null)
            {
                return false;
            }

            var setFocus = false;
            var button = child as ButtonBase;
            // In new designs ButtonTemplate-s are surrounded in content presenters - resolve received button from content
            if (button == null && child is ContentPresenter buttonContent)
            {
                // Applying the template first makes sure the content template's elements exist
                // before FindName. A presenter without PART_BTN falls through to the DataContext
                // check, where a generated presenter's DataContext is its item, so it can still
                // match.
                buttonContent.ApplyTemplate();
                button = buttonContent.ContentTemplate?.FindName("PART_BTN", buttonContent) as ButtonBase;
            }
            if (button != null)
            {
                var command = button.Command as IUICommand;
                if (command != null && command.Id == focusedCommandId)
                {
                    setFocus = true;
                    FocusManager.SetFocusedElement(this, button);
                }
            }
            else
            {
                var buttonTemplate = child as FrameworkElement;
                if (buttonTemplate != null)
                {
                    var command = buttonTemplate.DataContext as IUICommand;
                    if (command != null && command.Id == focusedCommandId)
                    {
                        setFocus = true;
                        FocusManager.SetFocusedElement(this, buttonTemplate);
                    }
                }
            }
            return setFocus;
        }

        /// <summary>
        /// Applies the dialog's size settings only when it is shown modally. That means inside a
        /// PhoenixWindow with an interactive dim layer, or when the nearest ItemsControl ancestor
        /// is named "BigModalWindowRegion". Before the dialog has a visual parent, neither holds
        /// and nothing changes.
        /// </summary>
        private void AdjustWindowDimensions()
        {
            var window = this.FindVisualParent<PhoenixWindow>();
            var createModalForShellWindow = window != null && window.GetHasInteractiveDimlayer();
            var headerRegion = this.FindVisualParent<ItemsControl>();
            if (headerRegion != null && headerRegion.Name == "BigModalWindowRegion")
            {
                createModalForShellWindow = true;
            }

            if (createModalForShellWindow)
            {
                if (window != null)
                {
                    // The window's own maximums are lifted, so the dialog's own limits decide its
                    // size.
                    window.MaxWidth = Double.PositiveInfinity;
                    window.MaxHeight = Double.PositiveInfinity;
                }

                if (DialogDimensions.Width > 0 || Double.IsNaN(DialogDimensions.Width))
                {
                    Width = DialogDimensions.Width;
                }

                if (DialogDimensions.Height > 0 || Double.IsNaN(DialogDimensions.Height))
                {
                    Height = DialogDimensions.Height;
                }

                if (DialogMaximumDimensions.Width > 0)
                {
                    MaxWidth = DialogMaximumDimensions.Width;
                }

                if (DialogMaximumDimensions.Height > 0)
                {
                    MaxHeight = DialogMaximumDimensions.Height;
                }

                // Applied without a positive check, so the default 0 by 0 clears any earlier
                // minimum.
                MinWidth = DialogMinimumDimensions.Width;
                MinHeight = DialogMinimumDimensions.Height;

                var presentingContentPresenter = this.FindVisualParent<ContentPresenter>();
                if (presentingContentPresenter != null)
                {
                    // Caps the minimum height at the space the presenter has. Example: a minimum
                    // of 600 with a presenter ActualHeight of 480 gives MinHeight 480. Before
                    // layout, ActualHeight is 0, which gives MinHeight 0.
                    MinHeight = Math.Min(presentingContentPresenter.ActualHeight, MinHeight);
                }
            }
        }
        #endregion

        // ReSharper disable InconsistentNaming
        #region Private Properties

        public static readonly DependencyProperty FocusedCommandIdsProperty =
            DependencyProperty.Register("FocusedCommandIds", typeof(string), typeof(PhoenixDialogBase),
                new PropertyMetadata(null, OnFocusedCommandIdChanged));

        private static readonly DependencyProperty IsBigModalWindowProperty =
            DependencyProperty.Register("IsBigModalWindow", typeof(bool), typeof(PhoenixDialogBase), new PropertyMetadata(false));

        /// <summary>
        /// The key stays private so only this class can set the value; the public
        /// DefaultCanCancelProperty below exposes it for reading and binding.
        /// </summary>
        private static readonly DependencyPropertyKey DefaultCanCancelPropertyKey =
            DependencyProperty.RegisterReadOnly("DefaultCanCancel", typeof(bool), typeof(PhoenixDialogBase),
                new PropertyMetadata(false));

        public static readonly DependencyProperty DefaultCanCancelProperty =
            DefaultCanCancelPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey DefaultCancelCommandPropertyKey =
            DependencyProperty.RegisterReadOnly("DefaultCancelCommand", typeof(IUICommand), typeof(PhoenixDialogBase),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DefaultCancelCommandProperty =
            DefaultCancelCommandPropertyKey.DependencyProperty;

        /// <summary>
        /// Besides the change callback, AffectsMeasure makes a change of the collection instance
        /// trigger a new measure pass.
        /// </summary>
        public static readonly DependencyProperty CommandsProperty =
              DependencyProperty.Register("Commands", typeof(UICollection<IUICommand>),
                                          typeof(PhoenixDialogBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnCommandsChanged));

        public static readonly DependencyProperty TopBarCommandsProperty =
            DependencyProperty.Register("TopBarCommands", typeof(UICollection<IUICommand>),
                                        typeof(PhoenixDialogBase), new PropertyMetadata(null));

        public static readonly DependencyProperty OptionsCommandsProperty =
            DependencyProperty.Register("OptionsCommands", typeof(UICollection<IUICommand>),
                                        typeof(PhoenixDialogBase), new PropertyMetadata(null));

        /// <summary>
        /// Uses a dedicated callback that also refreshes the collection view after notifying
        /// listeners.
        /// </summary>
        public static readonly DependencyProperty MiniBannersProperty =
              DependencyProperty.Register("MiniBanners", typeof(UICollection<IMiniBanner>),
                                          typeof(PhoenixDialogBase),
                                          new FrameworkPropertyMetadata(null, OnMiniBannersChanged));

        public static readonly DependencyProperty InlineBannerProperty =
              DependencyProperty.Register("InlineBanner", typeof(IInlineBanner),
                                          typeof(PhoenixDialogBase),
                                          new FrameworkPropertyMetadata(null, OnDialogViewPropertyChanged));

        public static readonly DependencyProperty BottomInlineBannerProperty =
            DependencyProperty.Register("BottomInlineBanner", typeof(IInlineBanner),
                                        typeof(PhoenixDialogBase),
                                        new FrameworkPropertyMetadata(null, OnDialogViewPropertyChanged));

        /// <summary>
        /// Defaults to true; a change notifies listeners and re-applies dimensions.
        /// </summary>
        public static readonly DependencyProperty CanResizeProperty =
            DependencyProperty.Register("CanResize", typeof(bool), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(true, OnDialogViewPropertyChanged));

        public static readonly DependencyProperty CanCancelProperty =
            DependencyProperty.Register("CanCancel", typeof(bool), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(true, OnDialogViewPropertyChanged));


        /// <summary>
        /// Defaults to Manual; SizeToContent reads and writes the same value.
        /// </summary>
        public static readonly DependencyProperty DialogSizeToContentProperty =
            DependencyProperty.Register("DialogSizeToContent", typeof(SizeToContent),
                                        typeof(PhoenixDialogBase),
                                        new PropertyMetadata(SizeToContent.Manual, OnDialogViewPropertyChanged));

        /// <summary>
        /// The three size properties default to 0 by 0; see AdjustWindowDimensions for which
        /// components take effect.
        /// </summary>
        public static readonly DependencyProperty DialogMinimumDimensionsProperty =
            DependencyProperty.Register("DialogMinimumDimensions", typeof(Size), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(new Size(), OnDialogViewPropertyChanged));

        public static readonly DependencyProperty DialogMaximumDimensionsProperty =
            DependencyProperty.Register("DialogMaximumDimensions", typeof(Size), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(new Size(), OnDialogViewPropertyChanged));

        public static readonly DependencyProperty DialogDimensionsProperty =
            DependencyProperty.Register("DialogDimensions", typeof(Size), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(new Size(), OnDialogViewPropertyChanged));

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(IUICommand), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(null, OnDialogViewPropertyChanged));

        public static readonly DependencyProperty HelpCommandProperty =
            DependencyProperty.Register("HelpCommand", typeof(IUICommand), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(null, OnDialogViewPropertyChanged));

        /// <summary>
        /// Registered without a change callback, like IsTopmost.
        /// </summary>
        public static readonly DependencyProperty KeepAspectRatioProperty =
            DependencyProperty.Register("KeepAspectRatio", typeof(bool), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty IsTopmostProperty =
            DependencyProperty.Register("IsTopmost", typeof(bool), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty MarginOverrideProperty =
              DependencyProperty.Register("MarginOverride", typeof(Thickness?), typeof(PhoenixDialogBase),
                                          new PropertyMetadata(null, OnDialogViewPropertyChanged));

        public static readonly DependencyProperty WindowStyleOverrideProperty =
            DependencyProperty.Register("WindowStyleOverride", typeof(Style), typeof(PhoenixDialogBase),
                                        new PropertyMetadata(null, OnDialogViewPropertyChanged));
        #endregion

        /// <summary>
        /// Buttons placement customization wizard.
        /// At some point we decided to give tools to dialog designers to allow them to define multi panel button layouts,
        /// but it was too complex to implement and opens way to lots of bugs. This class allows to customize button placements
        /// using same concept but without lots of unneccessary code in dialogs views.
        /// </summary>         
        private class ButtonsPlacementSettings
        {
            /// <summary>
            /// For buttons explicitly assigned to one of sides panels we put them either in top or bottom sub-panel - based on assigned alignment
            /// </summary>
            private Dictionary<ButtonsOrderMode, Dock> explicitButtonsDocking;

            /// <summary>
            /// For regular buttons without explicitly assigned alignment property we don't assign specific docking, it would contradict with
            /// turin requirements that normal buttons should be arranged from left to right regardless of explicit alignment assignment leading to top or bottom
            /// </summary>
            private Dictionary<ButtonsOrderMode, Dock> defaultButtonsDocking;

            /// <summary>
            /// Normally any sorted buttons are inserted after unsorted, in this case this part of layout 
            /// should be reversed for each constructed part of layout.
            /// </summary>
            private Dictionary<ButtonsOrderMode,bool> placeRemainingButtonsBeforeSorted; 

            /// <summary>
            /// All three tables are filled here and never changed afterwards.
            /// </summary>
            public ButtonsPlacementSettings()
            {
                InitializeDefaultLayoutOrientationSettings();
            }

            /// <summary>
            /// Horizontal: LeftTop commands dock Left and the rest dock Right. Vertical: LeftTop
            /// commands dock Top and the rest dock Bottom. In both modes, unnamed commands are
            /// placed before those named in ButtonsOrder.
            /// </summary>
            private void InitializeDefaultLayoutOrientationSettings()
            {
                explicitButtonsDocking = new Dictionary<ButtonsOrderMode, Dock>
                {
                    { ButtonsOrderMode.LeftToRight, Dock.Left },
                    { ButtonsOrderMode.TopToBottom, Dock.Top }
                };
                defaultButtonsDocking = new Dictionary<ButtonsOrderMode, Dock>
                {
                    { ButtonsOrderMode.LeftToRight, Dock.Right },
                    { ButtonsOrderMode.TopToBottom, Dock.Bottom }
                };
                placeRemainingButtonsBeforeSorted = new Dictionary<ButtonsOrderMode, bool>
                {
                    {ButtonsOrderMode.LeftToRight, true}, 
                    {ButtonsOrderMode.TopToBottom, true}
                };
            }

            /// <summary>
            /// Throws KeyNotFoundException only for a mode missing from the tables; both enum
            /// values are present.
            /// </summary>
            internal Dock GetDock(ButtonsOrderMode mode, bool buttonExplicitlyAligned)
            {
                return buttonExplicitlyAligned
                    ? explicitButtonsDocking[mode]
                    : defaultButtonsDocking[mode];
            }

            internal bool ShouldPlaceRemainingItemsBeforeSorted(ButtonsOrderMode mode)
            {
                return placeRemainingButtonsBeforeSorted[mode];
            }

            /// <summary>
            /// True for Right and Bottom, the docks used by the default table, so commands docked
            /// to the far edge are appended in reverse.
            /// </summary>
            internal bool DockItemsInReverseOrder(Dock dock)
            {
                return defaultButtonsDocking.Values.Contains(dock);
            }
        }

    }
}
