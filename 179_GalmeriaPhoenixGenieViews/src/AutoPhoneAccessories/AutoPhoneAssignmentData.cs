/*
 * Represents, for one side, which program the auto phone feature switches to, held as a trimmer at
 * the processing path AuxDetection / AssignAutoPhoneProgram. The base class handles the trimmer
 * itself. This class supplies the unit and trimmer names, the resource keys for labels, undo text
 * and sorting, and the graphic for each value. Instances are made one per side through Factory.
 */
namespace Galmeria.Phoenix.GenieViews.AutoPhoneAccessories
{
   using System;
   using Galmeria.Phoenix.Application.ApplicationCore;
   using Galmeria.Phoenix.Application.BusinessTierFacade;
   using Galmeria.Phoenix.BusinessLogic;
   using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
   using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
   using Galmeria.Phoenix.CommonUI;
   using Galmeria.Phoenix.CommonUI.Support;
   using Galmeria.Phoenix.BusinessLogic.ProgramManager;
   using Galmeria.Phoenix.Composition;
   using Galmeria.Phoenix.Configuration.FeatureToggles;

   [Export(typeof(AutoPhoneAssignmentData))]
   public class AutoPhoneAssignmentData: TrimmerBasedHierarchicalUIData
   {
      /// <summary>
      /// Read on each GetGraphicKey call, so the graphic mapping follows the toggle's state at that
      /// moment.
      /// </summary>
      private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;

      [ImportingConstructor]
      public AutoPhoneAssignmentData(StrictSide side,
                                     Lazy<ITrimmerManager> trimmerManager,
                                     Lazy<IUndoRedoManager> undoRedoManager,
                                     Lazy<IProgramManager> programManager,
                                     Lazy<ISideCouplingManager> sideCouplingManager,
                                     Lazy<IEventAggregator> eventAggregator,
                                     Lazy<IFittingSupport> fittingSupport,
                                     Lazy<ISelectionSupport>selectionSupport, 
                                     Lazy<ISortingService> sortingService,
                                     Lazy<IQueryFeatureTogglesConfiguration> featureToggles
      )
         : base(trimmerManager, undoRedoManager, programManager, sideCouplingManager, eventAggregator, fittingSupport, selectionSupport, sortingService, side)
      {
         this.featureToggles = featureToggles;
      }

      /// <summary>
      /// Side is dereferenced with !.Value, so this relies on the side given to the constructor
      /// having reached the base.
      /// </summary>
      public override string Path => TrimmerPath.Create(SystemPart.Processing, this.Side!.Value, "AuxDetection", "AssignAutoPhoneProgram");

      protected override string UnitName => "AuxDetection";
      protected override string TrimmerName => "AssignAutoPhoneProgram";
      protected override string UndoRedoFormatKey => "String.UndoRedo.AutoPhoneAccessories.AssignAutoPhoneProgram.Format(Program)";
      protected override string SortingContext => "Accessories.AutoPhone.SourceBase";

      /// <summary>
      /// For example, the value "P2" yields
      /// "String.AutoPhoneAccessories.AssignAutoPhoneProgram.P2".
      /// </summary>
      protected override string GetValueLabelKey(string value) => $"String.AutoPhoneAccessories.{this.TrimmerName}.{value}";

      /// <summary>
      /// The sorting context prefixes the value, so "P2" yields
      /// "Accessories.AutoPhone.SourceBase.P2".
      /// </summary>
      protected override string GetId(string value) => $"{this.SortingContext}.{value}";

      protected override void InitializeCommands(Trimmer? trimmer)
      {
         base.InitializeCommands(trimmer);
         // Runs after the base has set up the commands. With no trimmer, or a read-only one, the
         // selection is cleared so no value shows as chosen.
         if (trimmer == null || trimmer.IsReadOnly)
         {
            this.SelectedItem = null;
         }
      }

      /// <summary>
      /// Get graphic association for trimmer value
      /// </summary>
      /// <param name="value">Representation value from businesslogic</param>
      /// <returns>Resource key reference to graphic</returns>
      protected override string? GetGraphicKey(string value)
      {
         // With the toggle on, the base class's mapping is used instead of the fixed table below.
         if (this.featureToggles.Value.IsEnabled(FeatureName.Feature2158473_DLabsLia4AccessoryFirmwareUpdate))
         {
            return base.GetGraphicKey(value);
         }
         switch (value)
         {
            // "P1" and "Autophone" both map to Program1. Any value not listed, such as "P5", falls
            // through and gets null.
            case "P1":
            case "Autophone":
               return "Program1";
            case "P2":
               return "Program2";
            case "P3":
               return "Program3";
            case "P4":
               return "Program4";
         }

         return null;
      }

      /// <summary>
      /// Callers pass only the side, as AutoPhoneAccessoriesViewModel does once for Left and once
      /// for Right.
      /// </summary>
      [ImportingFactory]
      public delegate AutoPhoneAssignmentData Factory(StrictSide side);
   }
}
