/*
 * Backs the phone program accessories screen. It exposes per-side auto phone and AutoPhoneMT
 * balance data, a per-side auto phone program assignment, and one shared shadow program
 * attenuation item. The auto phone and balance data objects are created once, and their Left and
 * Right parts are copied into the public sideables during Initialize, so those sideables stay
 * empty until then. Subscription, unsubscription and settings requery are passed on to every data
 * object after the base class runs. The screen reports content to show only when a selected
 * instrument has a magnet detector.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AutoPhoneAccessories
{
   using Galmeria.Phoenix.Application.BusinessTierFacade;
   using Galmeria.Phoenix.CommonUI;
   using Galmeria.Phoenix.CommonUI.Support;
   using Galmeria.Phoenix.ApplicationService.LoggingService;
   using Galmeria.Phoenix.BusinessLogic.SessionManager;
   using Galmeria.Phoenix.BusinessLogic.TrimmerManager;

   /// <summary>
   /// Provides means for the user to adjust the AutoPhone and AutoPhoneMT Balance Trimmer
   /// as well as to associate phone programs with the auto phone
   /// </summary>
   [Export(typeof(AutoPhoneAccessoriesViewModel))]
   public class AutoPhoneAccessoriesViewModel: PhoenixViewModelBase, IContentAware
   {
      /// <summary>
      /// Kept lazy and read only in HasContentToShow, so the selection is resolved when the view
      /// asks whether there is content.
      /// </summary>
      private readonly Lazy<ISelectionSupport> selectionSupport;
      private readonly AutoPhoneData autoPhoneData;
      private readonly AutoPhoneMTBalanceData autoPhoneMTBalanceData;
      private readonly GlobalPhoneProgramAttenuationData shadowProgramAttenuationData;

      [ImportingConstructor]
      public AutoPhoneAccessoriesViewModel(IViewModelSupport viewModelSupport,
         Lazy<ISelectionSupport> selectionSupport,
         GlobalPhoneProgramAttenuationData.Factory globalPhoneProgramAttenuationDataFactory,
         AutoPhoneMTBalanceData.Factory autoPhoneMTBalanceDataFactory,
         AutoPhoneData.Factory autoPhoneDataFactory,
         AutoPhoneAssignmentData.Factory autoPhoneAssignmentDataFactory):
         base(viewModelSupport)
      {
         this.selectionSupport = selectionSupport;
         this.autoPhoneData = autoPhoneDataFactory();
         this.autoPhoneMTBalanceData = autoPhoneMTBalanceDataFactory();
         this.shadowProgramAttenuationData = globalPhoneProgramAttenuationDataFactory();
         // Created empty; Initialize fills both sides from autoPhoneData.
         this.AutoPhone = new ObservableSideable<HierarchicalUIData>();
         // Created empty; Initialize fills both sides from autoPhoneMTBalanceData.
         this.AutoPhoneMTBalance = new ObservableSideable<HierarchicalUIData>();
         // Unlike the other data, assignment items are built here, one factory call per side.
         this.AutoPhoneAssignment = new ObservableSideable<AutoPhoneAssignmentData>
         {
            Left = autoPhoneAssignmentDataFactory(StrictSide.Left),
            Right = autoPhoneAssignmentDataFactory(StrictSide.Right),
         };
      }

      public ObservableSideable<HierarchicalUIData> AutoPhone
      {
         get;
      }

      public ObservableSideable<HierarchicalUIData> AutoPhoneMTBalance
      {
         get;
      }

      public ObservableSideable<AutoPhoneAssignmentData> AutoPhoneAssignment
      {
         get;
      }

      /// <summary>
      /// Exposed as the base type. The single shadow attenuation object serves both sides.
      /// </summary>
      public HierarchicalUIData ShadowProgramAttenuation => this.shadowProgramAttenuationData;

      /// <summary>
      /// Sets up the initial values of the view, and the data store
      /// </summary>
      public override void Initialize()
      {
         base.Initialize();

         // The data objects are initialized before their Left and Right parts are copied into the
         // sideables below.
         this.autoPhoneData.Initialize();
         this.autoPhoneMTBalanceData.Initialize();
         this.shadowProgramAttenuationData.Initialize();
         this.AutoPhone[StrictSide.Left] = this.autoPhoneData.Left;
         this.AutoPhone[StrictSide.Right] = this.autoPhoneData.Right;
         this.AutoPhoneMTBalance.Left = this.autoPhoneMTBalanceData.Left;
         this.AutoPhoneMTBalance.Right = this.autoPhoneMTBalanceData.Right;
         // Each side's assignment item loads its own trimmer.
         this.AutoPhoneAssignment.ForEach(c => c.Initialize());
      }

      /// <summary>
      /// Performs the subscription to the relevant events
      /// </summary>
      protected override void SubscribeToEvents()
      {
         base.SubscribeToEvents();
         this.autoPhoneData.SubscribeToEvents();
         this.autoPhoneMTBalanceData.SubscribeToEvents();
         this.shadowProgramAttenuationData.SubscribeToEvents();
         this.AutoPhoneAssignment.ForEach(c => c.SubscribeToEvents());
      }

      /// <summary>
      /// Unsubscribes from the events previously subscribed to
      /// </summary>
      protected override void UnsubscribeFromEvents()
      {
         base.UnsubscribeFromEvents();
         this.autoPhoneData.UnsubscribeFromEvents();
         this.autoPhoneMTBalanceData.UnsubscribeFromEvents();
         this.shadowProgramAttenuationData.UnsubscribeFromEvents();
         this.AutoPhoneAssignment.ForEach(c => c.UnsubscribeFromEvents());
      }

      /// <summary>
      /// React to instrument settings required
      /// </summary>
      protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
      {
         base.OnInstrumentSettingsRequerySuggested(eventData);
         this.shadowProgramAttenuationData.Initialize();
         // Unlike Initialize, this re-initializes the two sides of autoPhoneData directly and does
         // not reassign the AutoPhone or AutoPhoneMTBalance slots.
         this.autoPhoneData.Left.Initialize();
         this.autoPhoneData.Right.Initialize();
         this.autoPhoneMTBalanceData.Initialize();
         this.AutoPhoneAssignment.ForEach(c => c.Initialize());
      }

      public override string HelpId => "Help.30_EndFitting_Accessories_PhonePrograms";

      /// <summary>
      /// True when at least one selected instrument has a magnet detector. With no instruments
      /// selected it is false.
      /// </summary>
      public bool HasContentToShow => this.selectionSupport.Value.Instruments.Any(InstrumentFeatures.HasMagnetDetector);

      public bool IsEnabled { get; }

      public event EventHandler IsEnabledChanged = (a, b) => { };
   }
}
