/*
 * Backs the RECD page. It moves per-side RECD data between the clinical data manager, keyed by the
 * current session id, and the inherited DataSource, which the left and right graphs, grids and
 * origin selectors are set up to show. The base class calls the overridden hooks to set up the
 * setup selectors, value range, graphs, grids and origins, to load stored data into DataSource,
 * and to save changed sides back. A snapshot taken in Initialize is compared with the stored data
 * to report changes. Picking a measurement setup writes straight to the store instead of waiting
 * for SaveData.
 */
using System;
using System.Linq;
using System.Text;
// using Galmeria.Phoenix.ApplicationService.Persistence.ClientData;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
// using Galmeria.Phoenix.BusinessLogic.Events;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using UIDataItem = Galmeria.Phoenix.CommonUI.UIDataItem;
using ClientRECDData = Galmeria.Phoenix.BusinessLogic.ClientRECDData;
using RECDMeasurementSetup = Galmeria.Phoenix.BusinessLogic.RECDMeasurementSetup;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
   [Export(typeof(AudiometricRecdViewModel))]
   public class AudiometricRecdViewModel : AudiometricRecdReugViewModel
   {
      /// <summary>
      /// Read once in Initialize; RemDataChanged compares the stored data with this snapshot.
      /// </summary>
      private Sideable<ClientRECDData> _initialState;
      private readonly Lazy<ISortingService> _sortingService;

      /// <summary>
      /// Holds one hierarchical selector per side, created in InitializeMeasurementSetup;
      /// LoadRecdDataSource sets the selected values and GetClientRecdData reads them.
      /// </summary>
      public RecdMeasurementSetup MeasurementSetup { get; private set; }

      [ImportingConstructor]
      public AudiometricRecdViewModel(Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
                                      Lazy<IConfirmationService> confirmationService,
                                      Lazy<IFittingSupport> fittingSupport, 
                                      Lazy<IClinicalDataManager> clinicalDataManager,
                                      Lazy<ISessionManager> sessionManager, 
                                      Lazy<IOfficeClientManager> officeClientManager, 
                                      Lazy<IPreferenceManager> preferenceManager,
                                      IViewModelSupport viewModelSupport, 
                                      Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport,
                                      Lazy<IReprescriptionModule> represcriptionModule, 
                                      Lazy<ISortingService> sortingService,
                                      Lazy<IUsageLogger> usageLogger) : 
         base(remoteAssistanceStatus, confirmationService, fittingSupport, clinicalDataManager, sessionManager, officeClientManager, preferenceManager, viewModelSupport, audiogramPreferenceSupport, represcriptionModule, usageLogger)
      {
         _sortingService = sortingService;

         // The data type and default origin are pushed into every graph and grid, and both origins
         // are offered to the origin selectors.
         DataType = RealEarDataType.RealEarToCoupler;
         DataOrigin = RealEarDataOrigin.Measured;
         AvailableDataOrigins = new[] { RealEarDataOrigin.Predicted, RealEarDataOrigin.Measured };
      }


      public override void Initialize()
      {
         base.Initialize();

         UpdateTitle();
         DataTypeLabelKey = "String.AudiometricRecd.DataTypeLabel";
         // Taken after base.Initialize, so later reads of the store can be compared against it.
         _initialState = ClinicalDataManager.Value.GetClientRECDData(FittingSupport.Value.SessionId);
      }

      public override string HelpId => "Help.14_Selection_RECD";

      /// <summary>
      /// Reads the store again on every call, so it shows saved changes, not edits still held only
      /// in DataSource.
      /// </summary>
      protected override bool RemDataChanged => !ClinicalDataManager.Value.GetClientRECDData(FittingSupport.Value.SessionId).AreEqual(_initialState);

      protected override string RealEarDataTool => "RECDTool";

      protected override void InitializeMeasurementSetup()
      {
         MeasurementSetup = new RecdMeasurementSetup();
         // Each side gets its own selector, and its commands capture that side.
         InitializeMeasurementSetupCommands(StrictSide.Left);
         InitializeMeasurementSetupCommands(StrictSide.Right);
      }

      private void InitializeMeasurementSetupCommands(StrictSide side)
      {
         // For each setup value the factory builds a command that applies that value to this side
         // only; the remaining arguments are null.
         MeasurementSetup[side] =
            new EnumHierarchicalUIData<RECDMeasurementSetup>(_sortingService,
                                                             ms => new UICommand(() => ApplyMeasurementSetup(side, ms)),
                                                             null, null, null, x => null);
      }

      private void ApplyMeasurementSetup(StrictSide side, RECDMeasurementSetup setup)
      {
         // Picking the value that is already selected writes nothing to the store.
         if (MeasurementSetup[side].SelectedValue == setup)
         {
            return;
         }

         // Builds both sides from the current DataSource, not only the changed side, then replaces
         // this side's setup before storing the whole pair.
         var clientRecdData = GetClientRecdData();
         clientRecdData.Value(side).MeasurementSetup = setup;
         ClinicalDataManager.Value.SetClientRECDData(FittingSupport.Value.SessionId, clientRecdData);
      }

      protected override void InitializeDataSource()
      {
         // The graph axes set in InitializeGraph run from -65 to 45, leaving 5 units of margin on
         // each side of this range.
         DataSource.SetRange(-60d, 40d);
      }

      protected override void InitializeGraphs()
      {
         InitializeGraph(LeftGraph);
         InitializeGraph(RightGraph);
      }

      protected override void InitializeGrids()
      {
         InitializeGrid(LeftGrid);
         InitializeGrid(RightGrid);
      }

      protected override void InitializeOrigins()
      {
         LeftOrigins.InitializeDataOrigins(AvailableDataOrigins);
         RightOrigins.InitializeDataOrigins(AvailableDataOrigins);
      }

      protected override void LoadDataSource()
      {
         var recdData = ClinicalDataManager.Value.GetClientRECDData(FittingSupport.Value.SessionId);
         // With no stored data both sides stay unloaded, but SaveChanges still runs on DataSource.
         if (recdData != null)
         {
            LoadRecdDataSource(StrictSide.Left, recdData);
            LoadRecdDataSource(StrictSide.Right, recdData);
         }

         DataSource.SaveChanges();
      }

      protected override void SaveData()
      {
         // A side that DataSource does not report as changed is passed as null.
         var changedRecdData = GetChangedClientRecdData();
         ClinicalDataManager.Value.SetClientRECDData(FittingSupport.Value.SessionId, changedRecdData);
      }

      protected override Sideable<bool> DetectRemDataToImport(Sideable<OfficeRealEarMeasurement> remData)
      {
         // A side counts as importable only if it is present, has an RECD entry, and that entry
         // has at least one frequency and at least one value.
         return new Sideable<bool>
                {
                   Right =
                      remData.HasSide(StrictSide.Right) && remData.Right.RECD != null && remData.Right.RECD.Frequencies.Any() && remData.Right.RECD.Values.Any(),
                   Left =
                      remData.HasSide(StrictSide.Left) && remData.Left.RECD != null && remData.Left.RECD.Frequencies.Any() && remData.Left.RECD.Values.Any()
                };
      }

      protected override void TriggerImportRemData()
      {
         // Passes a one-element array holding the default RemDataType value; a null client id
         // becomes a null string.
         SessionManager.Value.LoadREMDataByType(FittingSupport.Value.SessionId, FittingSupport.Value.ClientId?.ToString(), new RemDataType[1]);
      }

      protected override string GetImportRemMessage(Sideable<bool> availability)
      {
         var messageBuilder = new StringBuilder();
         // With only the right side available, the message is the header line, an empty line, then
         // the right-side text. When both are available, right comes before left. When neither is,
         // only the error text is returned.
         if (availability.Right || availability.Left)
         {
            messageBuilder.AppendLine(GetLocalizedString("String.AudiometricRecdReug.Confirmation.ImportRem.Header"));

            if (availability.Right)
            {
               messageBuilder.AppendLine();
               messageBuilder.Append(GetLocalizedString("String.AudiometricRecdReug.Confirmation.ImportRem.Recd.Right"));
            }

            if (availability.Left)
            {
               messageBuilder.AppendLine();
               messageBuilder.Append(GetLocalizedString("String.AudiometricRecdReug.Confirmation.ImportRem.Recd.Left"));
            }
         }
         else
         {
            messageBuilder.Append(GetLocalizedString("String.AudiometricRecdReug.Confirmation.ImportRem.Recd.Error"));
         }

         return messageBuilder.ToString();
      }


      [LanguageChangeAware]
      private void UpdateTitle()
      {
         // Re-read from the localization key, so the title follows the current language.
         Title = GetLocalizedString("String.AudiometricRecd.Title");
      }

      private void InitializeGraph(RealEarGraphData graph)
      {
         // All properties are set before graph.Initialize so it starts from the page's data type,
         // origins and axis range.
         graph.DataType = DataType;
         graph.AvailableDataOrigins = AvailableDataOrigins;
         graph.DataOrigin = DataOrigin;
         graph.YAxis.Minimum = -65;
         graph.YAxis.Maximum = 45;

         graph.Initialize();
      }

      private void InitializeGrid(RealEarGridData grid)
      {
         // Grids get the same origins as the graphs but no data type or axis range.
         grid.AvailableDataOrigins = AvailableDataOrigins;
         grid.DataOrigin = DataOrigin;

         // Called only after the origins are assigned.
         grid.Initialize();
      }

      private void LoadRecdDataSource(StrictSide side, Sideable<ClientRECDData> data)
      {
         var recdData = data.Value(side);
         if (recdData == null)
         {
            return;
         }

         // Measured and predicted curves are loaded separately; if one is missing, DataSource
         // keeps whatever it already held for that origin.
         if (recdData.Measured != null)
         {
            DataSource.SetRealEarData(side, RealEarDataOrigin.Measured, SpectrumToAudiologicalPoints(recdData.Measured.Data));
         }

         if (recdData.Predicted != null)
         {
            DataSource.SetRealEarData(side, RealEarDataOrigin.Predicted, SpectrumToAudiologicalPoints(recdData.Predicted.Data));
         }

         // Only a stored Predicted choice selects Predicted; any other value falls back to
         // DataOrigin, which the constructor sets to Measured.
         var origin = recdData.SelectedDataOrigin == BusinessLogic.RealEarDataOrigin.Predicted
                         ? RealEarDataOrigin.Predicted
                         : DataOrigin;
         DataSource.RealEarData[side].SetRealEarDataOrigin(origin, false);
         // Without a measured curve the date falls back to default(DateTime).
         DataSource.RealEarData[side].ModificationDate = recdData.Measured?.ModificationDate ?? new DateTime();

         // Same object as recdData; the selector shows the stored setup for this side.
         MeasurementSetup[side].SelectedValue = data.Value(side).MeasurementSetup;
      }

      private Sideable<ClientRECDData> GetClientRecdData()
      {
         // Fills both sides whether or not they changed.
         return new Sideable<ClientRECDData>
                {
                   Left = GetClientRecdData(StrictSide.Left),
                   Right = GetClientRecdData(StrictSide.Right)
                };
      }
      
      private Sideable<ClientRECDData> GetChangedClientRecdData()
      {
         // An unchanged side is left null.
         return new Sideable<ClientRECDData>
                {
                   Left = DataSource.IsSideChanged(StrictSide.Left) ? GetClientRecdData(StrictSide.Left) : null,
                   Right = DataSource.IsSideChanged(StrictSide.Right) ? GetClientRecdData(StrictSide.Right) : null
                };
      }

      private ClientRECDData GetClientRecdData(StrictSide side)
      {
         // Maps back the opposite way from LoadRecdDataSource: Predicted stays Predicted and every
         // other origin is stored as Measured.
         var result = DataSource.RealEarData[side];
         var recdData = new ClientRECDData
                        {
                           SelectedDataOrigin = result.SelectedRealEarDataOrigin == RealEarDataOrigin.Predicted
                                                   ? BusinessLogic.RealEarDataOrigin.Predicted
                                                   : BusinessLogic.RealEarDataOrigin.Measured,
                        };

         var measured = result[RealEarDataOrigin.Measured];
         // With no measured points, Measured stays null; the predicted curve is never copied into
         // the result.
         if (measured.Any())
         {
            // Frequencies and values are split into two parallel arrays in the same order as the
            // points. The date comes from the inherited ModificationDate for this side.
            recdData.Measured = new BusinessLogic.RECDData
                                {
                                   Data = new Spectrum
                                          {
                                             Frequencies = measured.Select(p => p.Frequency).ToArray(), 
                                             Values = measured.Select(p => p.Value).ToArray()
                                          },
                                   ModificationDate = ModificationDate[side]
                                };

         }

         // The setup comes from the selector rather than DataSource, so ApplyMeasurementSetup must
         // overwrite it after this call to store a new choice.
         recdData.MeasurementSetup = MeasurementSetup[side].SelectedValue;
         return recdData;
      }
   }
}
