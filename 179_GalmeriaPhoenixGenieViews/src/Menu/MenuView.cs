/*
 * Registers a menu view with its view model, and supplies the view model that the menu binds to.
 * The module's Initialize pairs MenuView with MenuViewModel under the name "MenuView" in
 * "MenuRegion". The view model collects menu commands by key into MenuCommands and exposes enable
 * flags that all read one "IsInQuickTools" condition. It also builds a localized resource-center
 * link from the product version. Its Initialize must run before any enable flag is read, because
 * the flags call a delegate that is null until then; quick-tools change events then tell bindings
 * to re-read them.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using System.Windows.Input;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.Menu
{
    /// <summary>
    /// Exported as a singleton, so the view registration in Initialize is done by one shared module
    /// instance.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class MenuModule : Module
    {
        [ImportingConstructor]
        public MenuModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        /// <summary>
        /// Initializes the module
        /// </summary>
        public override void Initialize()
        {
            // Register UI composite item factories
            this.RegisterViewFactory<MenuView, MenuViewModel>("MenuView", "MenuRegion");
        }

    }

    /// <summary>
    /// Exported as non-singleton, so each resolution yields a fresh view model with its own command
    /// dictionary and condition delegate.
    /// </summary>
    [Export(typeof(MenuViewModel), IsSingleton = false)]
    public class MenuViewModel : PhoenixViewModelBase
    {
        #region Constructor

        private readonly IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration;
        /// <summary>
        /// Lazy defers resolving the version service until ResourceCenterLink is first read.
        /// </summary>
        private readonly Lazy<IPhoenixVersion> phoenixVersion;

        /// <summary>
        /// Constructor for import
        /// </summary>
        [ImportingConstructor]
        public MenuViewModel(IViewModelSupport viewModelSupport, 
            IQueryFeatureTogglesConfiguration queryFeatureTogglesConfiguration, 
            Lazy<IPhoenixVersion> phoenixVersion) : base(viewModelSupport)
        {
            this.queryFeatureTogglesConfiguration = queryFeatureTogglesConfiguration;
            this.phoenixVersion = phoenixVersion;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Assigned once in Initialize and then invoked with null on every read of the enable flags
        /// below, so they reflect the condition at the time of reading rather than a cached value.
        /// </summary>
        private Func<object, bool> isInQuickTools;

        #endregion

        #region Public members

        /// <summary>
        /// AddCommands fills this with 34 entries; 30 is only the initial capacity, and the
        /// dictionary grows past it. Keys are the names the menu looks up, and values are commands
        /// resolved by their toolbar ids.
        /// </summary>
        public Dictionary<string, ICommand> MenuCommands { get; } = new Dictionary<string, ICommand>(30);

        /// <summary>
        /// All five enable flags follow the same rule: each is true exactly when the quick-tools
        /// condition is false, so each is false while in quick tools.
        /// </summary>
        public bool IsApplicationEnabled => !isInQuickTools(null);

        public bool IsEditEnabled => !isInQuickTools(null);

        public bool IsHearingInstrumentEnabled => !isInQuickTools(null);

        public bool IsPreferencesEnabled => !isInQuickTools(null);

        public bool IsToolsEnabled => !isInQuickTools(null);

        /// <summary>
        /// True if the Transfer Settings feature is available and enabled
        /// </summary>
        public bool IsTransferSettingsAvailable { get; private set; }

        [LanguageChangeAware]
        public string ResourceCenterLink
        {
            get
            {
                var format = this.GetLocalizedString("String.Shell.TaskPane.Task.ResourceCenter.Link.Format(major.minor)");
                // The version fills the {0} placeholder of the localized format: for example, a
                // format ending in "/{0}" with version 5.2 ends in "/5.2". string.Format throws
                // FormatException if the format refers to an index above zero.
                var marktingVersion = this.phoenixVersion.Value.ShortMarketVersionSplit;

                // Replace place holder in link with software version in major.minor format
                return string.Format(format, marktingVersion);
            }
        }

        #endregion

        /// <summary>
        /// Interface method for module initialization.
        /// </summary>
        public override void Initialize()
        {
            // The condition is kept as a delegate rather than a value so that later reads
            // re-evaluate it; it is assigned before base.Initialize runs.
            this.isInQuickTools = this.GetCondition("IsInQuickTools");
            // Evaluated only once, here, with true as the second argument; nothing else assigns
            // this property, so a later change in the condition is not reflected.
            this.IsTransferSettingsAvailable = this.EvaluateCondition("IsTransferSettingsEnabled", true);

            base.Initialize();
        }


        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            // The same method group is passed in UnsubscribeFromEvents, and delegates made from it
            // compare equal, so that call removes exactly this handler.
            this.SubscribeToEvent<IsInQuickToolsChangedEvent>(OnIsInQuickToolsChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<IsInQuickToolsChangedEvent>(OnIsInQuickToolsChanged);
        }

        /// <summary>
        /// The event payload is unused: the handler only notifies bindings that the five enable
        /// flags changed, and the flags re-query the condition delegate when read.
        /// </summary>
        private void OnIsInQuickToolsChanged(IsInQuickToolsChangedEvent e)
        {
            this.RaisePropertyChanged(nameof(this.IsApplicationEnabled), nameof(this.OnIsInQuickToolsChanged));
            this.RaisePropertyChanged(nameof(this.IsEditEnabled), nameof(this.OnIsInQuickToolsChanged));
            this.RaisePropertyChanged(nameof(this.IsHearingInstrumentEnabled), nameof(this.OnIsInQuickToolsChanged));
            this.RaisePropertyChanged(nameof(this.IsPreferencesEnabled), nameof(this.OnIsInQuickToolsChanged));
            this.RaisePropertyChanged(nameof(this.IsToolsEnabled), nameof(this.OnIsInQuickToolsChanged));
        }

        /// <summary>
        /// Adds all the commands in the MenuAndToolbar.xml file, so that they will be available to the menu.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            // Indexer assignment replaces an existing entry, so running AddCommands again
            // overwrites keys instead of throwing on duplicates.
            MenuCommands["About"] = GetCommand("MenuAndToolBar.About");   
            MenuCommands["InstructionsForUse"] = GetCommand("MenuAndToolBar.InstructionsForUse");                                     
            MenuCommands["CalculatePrescribedSettings"] = GetCommand("MenuAndToolBar.CalculatePrescribedSettings");                                     
            MenuCommands["CompanyWebsite"] = GetCommand("MenuAndToolBar.CompanyWebsite");
            MenuCommands["ConnectInstruments"] = GetCommand("MenuAndToolBar.Connect");            
            MenuCommands["DetectInstruments"] = GetCommand("MenuAndToolBar.Detect");            
            MenuCommands["DisconnectInstruments"] = GetCommand("MenuAndToolBar.Disconnect");            
            MenuCommands["EditPreferences"] = GetCommand("MenuAndToolBar.EditPreferences");           
            MenuCommands["Exit"] = GetCommand("MenuAndToolBar.Exit");            
            MenuCommands["ExportAllClients"] = GetCommand("MenuAndToolBar.ExportClients.ExportAll");            
            MenuCommands["ExportAllClientActivityLog"] = GetCommand("MenuAndToolBar.ExportActivityLog.ExportAll");            
            MenuCommands["ExportSelectedClients"] = GetCommand("MenuAndToolBar.ExportClients.ExportSelected");            
            MenuCommands["ExportSelectedClientActivityLog"] = GetCommand("MenuAndToolBar.ExportActivityLog.ExportSelected");
            
            MenuCommands["GeneralHelp"] = GetCommand("MenuAndToolBar.GeneralHelp");
            MenuCommands["HattoriLaunch"] = GetCommand("MenuAndToolBar.Hattori.Launch");
            MenuCommands["AccessoryUpdater"] = GetCommand("Launch_AccessoryUpdater");
            // The as cast stores null under this key whenever the resolved command is not an
            // IUICommand.
            MenuCommands["UpdateCheck"] = GetCommand("MenuAndToolBar.UpdateCheck") as IUICommand;

            MenuCommands["ImportClients"] = GetCommand("MenuAndToolBar.ImportClients");
            MenuCommands["MuteLeft"] = GetCommand("MenuAndToolBar.MuteLeft");
            MenuCommands["MuteRight"] = GetCommand("MenuAndToolBar.MuteRight");
            MenuCommands["Print"] = GetCommand("MenuAndToolBar.PrintFromMenu");         
            MenuCommands["ProductInformation"] = GetCommand("MenuAndToolBar.ProductInformation");
            MenuCommands["ProductSupport"] = GetCommand("MenuAndToolBar.ProductSupport");            
            MenuCommands["Redo"] = GetCommand("MenuAndToolBar.Redo");            
            MenuCommands["OnlineRemoteAssistance"] = GetCommand("MenuAndToolBar.OnlineRemoteAssistance");            
            MenuCommands["Save"] = GetCommand("MenuAndToolBar.Save");
            MenuCommands["SaveSupportFile"] = GetCommand("MenuAndToolBar.SaveSupportFile");
            MenuCommands["BatteryProtectionMode"] = GetCommand("MenuAndToolBar.BatteryProtectionMode");
            MenuCommands["TechnicalMeasurements"] = GetCommand("MenuAndToolBar.TechnicalMeasurements");
            MenuCommands["TransferSettingsS2T"] = GetCommand("MenuAndToolBar.TransferSettings.S2T");
            MenuCommands["Undo"] = GetCommand("MenuAndToolBar.Undo");      
            MenuCommands["RemoveAutoFitResults"] = GetCommand("MenuAndToolBar.RemoveAutoFitResults");
            MenuCommands["TermsAndConditions"] = GetCommand("MenuAndToolBar.TermsAndConditions");
            MenuCommands["DemoFlex"] = GetCommand("MenuAndToolBar.DemoFlex");
        }
    }
}
