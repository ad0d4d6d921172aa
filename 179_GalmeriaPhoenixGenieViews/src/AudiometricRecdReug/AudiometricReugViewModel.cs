/*
 * Connects the view's left/right real-ear data source to the clinical data manager for the current
 * session. It offers both a measured and a predicted origin and lets the user pick a measurement
 * setup. Initialize reads two snapshots of the stored client data, one with the flag true
 * (initialState) and one with false (initialFullResolutionState). RemDataChanged compares the
 * stored data with initialState, and GetClientReugData compares the edited data with it.
 * LoadDataSource copies stored curves into the data source and selects the setup. SaveData and
 * ApplyMeasurementSetup build per-side records from the data source and write them back. The REM
 * import methods check which sides hold REUR curves, build the confirmation text and request
 * loading of Reug data only.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.CommonUI.Preferences;
    using ClientREUGData = Galmeria.Phoenix.BusinessLogic.ClientREUGData;
    using REMData = Galmeria.Phoenix.BusinessLogic.REMData;
    using REUGData = Galmeria.Phoenix.BusinessLogic.REUGData;
    using REUGMeasurementSetup = Galmeria.Phoenix.BusinessLogic.REUGMeasurementSetup;

    /// <summary>
    /// Defines the <see cref="AudiometricReugViewModel" />
    /// </summary>
    [Export(typeof(AudiometricReugViewModel))]
    public class AudiometricReugViewModel : AudiometricRecdReugViewModel
    {
        /// <summary>
        /// Defines the sortingService
        /// </summary>
        private readonly Lazy<ISortingService> sortingService;

        /// <summary>
        /// Defines the initialState
        /// </summary>
        private Sideable<ClientREUGData> initialState;

        /// <summary>
        /// Defines the initialFullResolutionState
        /// </summary>
        private Sideable<ClientREUGData> initialFullResolutionState;

        /// <summary>
        /// Gets the MeasurementSetup
        /// </summary>
        public ReugMeasurementSetup MeasurementSetup { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiometricReugViewModel"/> class.
        /// </summary>
        /// <param name="remoteAssistanceStatus">The remoteAssistanceStatus<see cref="Lazy{IRemoteAssistanceStatus}"/></param>
        /// <param name="confirmationService">The confirmationService<see cref="Lazy{IConfirmationService}"/></param>
        /// <param name="fittingSupport">The fittingSupport<see cref="Lazy{IFittingSupport}"/></param>
        /// <param name="clinicalDataManager">The clinicalDataManager<see cref="Lazy{IClinicalDataManager}"/></param>
        /// <param name="sessionManager">The sessionManager<see cref="Lazy{ISessionManager}"/></param>
        /// <param name="officeClientManager">The officeClientManager<see cref="Lazy{IOfficeClientManager}"/></param>
        /// <param name="preferenceManager">The preferenceManager<see cref="Lazy{IPreferenceManager}"/></param>
        /// <param name="viewModelSupport">The viewModelSupport<see cref="IViewModelSupport"/></param>
        /// <param name="audiogramPreferenceSupport">The audiogramPreferenceSupport<see cref="Lazy{IAudiogramPreferenceSupport}"/></param>
        /// <param name="represcriptionModule">The represcriptionModule<see cref="Lazy{IReprescriptionModule}"/></param>
        /// <param name="sortingService">The sortingService<see cref="Lazy{ISortingService}"/></param>
        /// <param name="usageLogger">The usageLogger<see cref="Lazy{IUsageLogger}"/></param>
        [ImportingConstructor]
        public AudiometricReugViewModel(
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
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
            Lazy<IUsageLogger> usageLogger
            ) : base(remoteAssistanceStatus, confirmationService, fittingSupport, clinicalDataManager, sessionManager, officeClientManager, preferenceManager, viewModelSupport, audiogramPreferenceSupport, represcriptionModule, usageLogger)
        {
            // Only used later, when InitializeMeasurementSetup builds the setup selector.
            this.sortingService = sortingService;

            // These defaults are read by InitializeGraph, InitializeGrid, InitializeOrigins and
            // LoadReugDataSource, so they must be set before any of those run.
            DataType = RealEarDataType.Pure;
            DataOrigin = RealEarDataOrigin.Measured;
            // Both origins are offered on every graph, grid and origin selector, while Measured
            // stays the active origin unless stored data selects Predicted.
            AvailableDataOrigins = new List<RealEarDataOrigin> { RealEarDataOrigin.Predicted, RealEarDataOrigin.Measured };
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        public override void Initialize()
        {
            // The base class runs first, and the snapshots are read after it returns.
            base.Initialize();

            UpdateTitle();

            DataTypeLabelKey = "String.AudiometricReug.DataTypeLabel";

            // Baseline for change detection: RemDataChanged and
            // MeasurementDataDifferFromInitialOnes compare against this snapshot, read with the
            // same true flag that LoadDataSource uses.
            initialState = ClinicalDataManager.Value.GetClientREUGData(FittingSupport.Value.SessionId, true);
            // Read with the flag false. GetClientReugData copies its measured curve back when a
            // side's measurement is unchanged, so untouched data is written back as this snapshot
            // held it.
            initialFullResolutionState = ClinicalDataManager.Value.GetClientREUGData(FittingSupport.Value.SessionId, false);
        }

        /// <summary>
        /// Gets the HelpId
        /// </summary>
        public override string HelpId
        {
            get
            {
                return "Help.15_Selection_REUG";
            }
        }

        /// <summary>
        /// Gets a value indicating whether RemDataChanged
        /// </summary>
        protected override bool RemDataChanged
        {
            get
            {
                // The stored data is read again on every access, so the result also reflects
                // writes made by ApplyMeasurementSetup, not only edits waiting in the data source.
                Sideable<ClientREUGData> finalState = ClinicalDataManager.Value.GetClientREUGData(
                    FittingSupport.Value.SessionId,
                    true);

                // ReSharper disable once PossibleUnintendedReferenceComparison
                return finalState.AreEqual(initialState) == false;
            }
        }

        /// <summary>
        /// Gets the RealEarDataTool
        /// </summary>
        protected override string RealEarDataTool
        {
            get
            {
                return "REUGTool";
            }
        }

        /// <summary>
        /// The InitializeDataSource
        /// </summary>
        protected override void InitializeDataSource()
        {            
            // Value range of the data source; the graph axes set in InitializeGraph reach 5
            // further on each side (-45 to 65).
            DataSource.SetRange(-40, 60);
        }

        /// <summary>
        /// The InitializeGraphs
        /// </summary>
        protected override void InitializeGraphs()
        {
            InitializeGraph(LeftGraph);
            InitializeGraph(RightGraph);
        }

        /// <summary>
        /// The InitializeGrids
        /// </summary>
        protected override void InitializeGrids()
        {
            InitializeGrid(LeftGrid);
            InitializeGrid(RightGrid);
        }

        /// <summary>
        /// The InitializeOrigins
        /// </summary>
        protected override void InitializeOrigins()
        {
            LeftOrigins.InitializeDataOrigins(AvailableDataOrigins);
            RightOrigins.InitializeDataOrigins(AvailableDataOrigins);
        }

        /// <summary>
        /// The InitializeMeasurementSetup
        /// </summary>
        protected override void InitializeMeasurementSetup()
        {      
            // Read once, and both lambdas below capture this array, so enabled state and
            // descriptions only follow a new set of valid setups after this method runs again.
            var validMeasurementSetups = ClinicalDataManager.Value.GetValidReugMeasurementSetup(FittingSupport.Value.SessionId);

            // Every setup gets a command that applies it, which can execute only while the setup
            // is in the valid array; the description callback returns a key only for invalid
            // setups.
            MeasurementSetup = new ReugMeasurementSetup(sortingService, setup => new UICommand(
                () => ApplyMeasurementSetup(setup), 
                () => validMeasurementSetups.Contains(setup)),
                null,
                item => getDescriptionKey(item, validMeasurementSetups));
        }

        /// <summary>
        /// The getDescriptionKey
        /// </summary>
        /// <param name="setup">The setup<see cref="REUGMeasurementSetup"/></param>
        /// <param name="validMeasurementSetups">The validMeasurementSetups<see cref="REUGMeasurementSetup[]"/></param>
        /// <returns>The <see cref="string"/></returns>
        private static string getDescriptionKey(REUGMeasurementSetup setup, REUGMeasurementSetup[] validMeasurementSetups)
        {
            // An invalid setup gets an explanatory string key; a valid one gets null.
            if (!validMeasurementSetups.Contains(setup))
            {
                return "String.AudiometricAudiogram.Settings.AvailableOnlyWithDslRationale";
            }

            return null;
        }

        /// <summary>
        /// The ApplyMeasurementSetup
        /// </summary>
        /// <param name="setup">The setup<see cref="REUGMeasurementSetup"/></param>
        private void ApplyMeasurementSetup(REUGMeasurementSetup setup)
        {
            // Picking the setup that is already selected writes nothing.
            if (MeasurementSetup.SelectedValue == setup)
            {
                return;
            }

            // The new setup is passed down so the comparison with initialState uses it. If the
            // initial setup differs from the new one, the edited curve is kept instead of the
            // full-resolution snapshot.
            var clientREUGData = GetClientReugData(setup);
            // GetClientReugData always stamps MeasurementSetup.SelectedValue, which is still the
            // old value here, so both sides are overwritten with the new setup.
            clientREUGData.Left.MeasurementSetup = setup;
            clientREUGData.Right.MeasurementSetup = setup;

            // Writes both sides straight to the clinical data manager, changed or not, without
            // going through SaveData.
            ClinicalDataManager.Value.SetClientREUGData(FittingSupport.Value.SessionId, clientREUGData);
        }

        /// <summary>
        /// The LoadDataSource
        /// </summary>
        protected override void LoadDataSource()
        {
            // Read with the true flag, the same as initialState, so loaded curves match the
            // baseline used for change detection.
            var data = ClinicalDataManager.Value.GetClientREUGData(
                    FittingSupport.Value.SessionId,
                    true);

            if (data != null)
            {
                LoadReugDataSource(StrictSide.Left, data);
                LoadReugDataSource(StrictSide.Right, data);

                // A side counts as measured only if it has a Measured record with non-null Data.
                var hasLeftMeasuredData = data.Left.Measured?.Data != null;
                var hasRightMeasuredData = data.Right.Measured?.Data != null;

                // Differing setups are only rejected when both sides hold measurements; a side
                // without measured data may carry any setup.
                if (hasLeftMeasuredData && hasRightMeasuredData
                    && data.Left.MeasurementSetup != data.Right.MeasurementSetup)
                {
                    throw new InvalidDataException("Measurement setup on the left side differs from the measurement setup on the right side");
                }

                // Left wins when it has measured data; otherwise right's setup is used even if
                // right has none. Example: left unmeasured with setup A, right unmeasured with
                // setup B, gives B.
                MeasurementSetup.SelectedValue = hasLeftMeasuredData ? data.Left.MeasurementSetup : data.Right.MeasurementSetup;
            }

            // Runs whether or not any stored data was found.
            DataSource.SaveChanges();
        }

        /// <summary>
        /// The SaveData
        /// </summary>
        protected override void SaveData()
        {
            // Sides the data source reports as unchanged are passed as null.
            var data = GetChangedClientReugData();
            ClinicalDataManager.Value.SetClientREUGData(FittingSupport.Value.SessionId, data);
        }

        /// <summary>
        /// The DetectRemDataToImport
        /// </summary>
        /// <param name="remData">The remData<see cref="Sideable{OfficeRealEarMeasurement}"/></param>
        /// <returns>The <see cref="Sideable{bool}"/></returns>
        protected override Sideable<bool> DetectRemDataToImport(Sideable<OfficeRealEarMeasurement> remData)
        {
            // A side qualifies only if it is present, has an REUR record, and that record has at
            // least one frequency and at least one value; lengths are not compared.
            return new Sideable<bool>
            {
                Right = remData.HasSide(StrictSide.Right)
                        && remData.Right.REUR != null
                        && remData.Right.REUR.Frequencies.Any()
                        && remData.Right.REUR.Values.Any(),
                Left = remData.HasSide(StrictSide.Left)
                        && remData.Left.REUR != null
                        && remData.Left.REUR.Frequencies.Any()
                        && remData.Left.REUR.Values.Any()
            };
        }

        /// <summary>
        /// The TriggerImportRemData
        /// </summary>
        protected override void TriggerImportRemData()
        {
            // Only the Reug data type is requested; a null ClientId is passed on as null.
            SessionManager.Value.LoadREMDataByType(FittingSupport.Value.SessionId, FittingSupport.Value.ClientId?.ToString(), new[] { RemDataType.Reug });
        }

        /// <summary>
        /// The GetImportRemMessage
        /// </summary>
        /// <param name="availability">The availability<see cref="Sideable{bool}"/></param>
        /// <returns>The <see cref="string"/></returns>
        protected override string GetImportRemMessage(Sideable<bool> availability)
        {
            // Header, then one line per available side (right before left); with neither side
            // available, only the error text.
            var message = new StringBuilder();

            if (availability.Right || availability.Left)
            {
                message.AppendLine("String.AudiometricRecdReug.Confirmation.ImportRem.Header".GetString());

                if (availability.Right)
                {
                    // The empty line break ends the previous text, so each side's text starts on
                    // its own line under the header.
                    message.AppendLine();
                    message.Append("String.AudiometricRecdReug.Confirmation.ImportRem.Reug.Right".GetString());
                }

                if (availability.Left)
                {
                    message.AppendLine();
                    message.Append("String.AudiometricRecdReug.Confirmation.ImportRem.Reug.Left".GetString());
                }
            }
            else
            {
                message.Append("String.AudiometricRecdReug.Confirmation.ImportRem.Reug.Error".GetString());
            }

            return message.ToString();
        }

        /// <summary>
        /// The UpdateTitle
        /// </summary>
        [LanguageChangeAware]
        private void UpdateTitle()
        {
            // The title is a string key resolved through GetString.
            Title = "String.AudiometricReug.Title".GetString();
        }

        /// <summary>
        /// The InitializeGraph
        /// </summary>
        /// <param name="graph">The graph<see cref="RealEarGraphData"/></param>
        private void InitializeGraph(RealEarGraphData graph)
        {
            // The graph takes the view's type, origins and active origin, so these must already
            // hold their constructor values.
            graph.DataType = DataType;
            graph.AvailableDataOrigins = AvailableDataOrigins;
            graph.DataOrigin = DataOrigin;
            // Axis limits reach 5 beyond the data source range of -40 to 60 set in
            // InitializeDataSource.
            graph.YAxis.Minimum = -45;
            graph.YAxis.Maximum = 65;
            // Initialize is called only after all properties are assigned.
            graph.Initialize();
        }

        /// <summary>
        /// The InitializeGrid
        /// </summary>
        /// <param name="grid">The grid<see cref="RealEarGridData"/></param>
        private void InitializeGrid(RealEarGridData grid)
        {
            // Grids get the same origins and active origin as the graphs, but no data type or axis
            // limits.
            grid.AvailableDataOrigins = AvailableDataOrigins;
            grid.DataOrigin = DataOrigin;
            grid.Initialize();
        }

        /// <summary>
        /// The LoadReugDataSource
        /// </summary>
        /// <param name="side">The side<see cref="StrictSide"/></param>
        /// <param name="data">The data<see cref="Sideable{ClientREUGData}"/></param>
        private void LoadReugDataSource(StrictSide side, Sideable<ClientREUGData> data)
        {
            // A side with no stored record is skipped completely, so its curves, origin and date
            // stay as they were.
            var sideData = data.Value(side);
            if (sideData != null)
            {
                if (sideData.Measured != null)
                {
                    // Each stored spectrum is converted into audiological points before it goes
                    // into the data source for its origin.
                    DataSource.SetRealEarData(
                        side,
                        RealEarDataOrigin.Measured,
                        SpectrumToAudiologicalPoints(sideData.Measured.Data));
                }
                
                if (sideData.Predicted != null)
                {
                    DataSource.SetRealEarData(
                        side,
                        RealEarDataOrigin.Predicted,
                        SpectrumToAudiologicalPoints(sideData.Predicted.Data));
                }
                
                // Only a stored Predicted selection chooses Predicted; any other value falls back
                // to the view's DataOrigin, which the constructor sets to Measured.
                var activeOrigin = sideData.SelectedDataOrigin == Galmeria.Phoenix.BusinessLogic.RealEarDataOrigin.Predicted
                        ? RealEarDataOrigin.Predicted
                        : DataOrigin;

                DataSource.RealEarData[side].SetRealEarDataOrigin(activeOrigin, false);

                // Without a measured record the date becomes default(DateTime), that is
                // DateTime.MinValue.
                DataSource.RealEarData[side].ModificationDate = sideData.Measured?.ModificationDate ?? default(DateTime);
            }
        }

        /// <summary>
        /// The GetClientReugData
        /// </summary>
        /// <param name="setup">The setup<see cref="REUGMeasurementSetup?"/></param>
        /// <returns>The <see cref="Sideable{ClientREUGData}"/></returns>
        private Sideable<ClientREUGData> GetClientReugData(REUGMeasurementSetup? setup = null)
        {
            // Both sides are always built, whether changed or not; used by ApplyMeasurementSetup.
            return new Sideable<ClientREUGData>
            {
                Left = GetClientReugData(StrictSide.Left, setup),
                Right = GetClientReugData(StrictSide.Right, setup)
            };
        }

        /// <summary>
        /// The GetChangedClientReugData
        /// </summary>
        /// <returns>The <see cref="Sideable{ClientREUGData}"/></returns>
        private Sideable<ClientREUGData> GetChangedClientReugData()
        {
            // Used by SaveData so that only edited sides carry a record and the other side stays
            // null.
            return new Sideable<ClientREUGData>
            {
                Left = DataSource.IsSideChanged(StrictSide.Left) ? GetClientReugData(StrictSide.Left) : null,
                Right = DataSource.IsSideChanged(StrictSide.Right) ? GetClientReugData(StrictSide.Right) : null
            };
        }

        /// <summary>
        /// The GetClientReugData
        /// </summary>
        /// <param name="side">The side<see cref="StrictSide"/></param>
        /// <param name="setup">The setup<see cref="REUGMeasurementSetup?"/></param>
        /// <returns>The <see cref="ClientREUGData"/></returns>
        private ClientREUGData GetClientReugData(StrictSide side, REUGMeasurementSetup? setup = null)
        {
            // Everything below is built from the data source as it stands now, not from the stored
            // data.
            var dataSet = DataSource.RealEarData[side];
            var clientREUGData = new ClientREUGData
            {
                SelectedDataOrigin = dataSet.SelectedRealEarDataOrigin == RealEarDataOrigin.Predicted
                        ? BusinessLogic.RealEarDataOrigin.Predicted
                        : BusinessLogic.RealEarDataOrigin.Measured
            };

            var measurements = dataSet[RealEarDataOrigin.Measured];
            // With no measured points, Measured stays null and only the origin and setup are
            // filled in.
            if (measurements.Any())
            {
                clientREUGData.Measured = new REUGData
                {
                    Data = new Spectrum
                    {
                        Frequencies = measurements.Select(p => p.Frequency).ToArray(),
                        Values = measurements.Select(p => p.Value).ToArray()
                    },

                    ModificationDate = ModificationDate[side]
                };
                
                // When neither the curve nor the setup differs from initialState, the curve built
                // from the view's points is replaced. Example: an untouched left side whose setup
                // is still the initial one is written back with the measured data of the
                // false-flag snapshot instead.
                if (!MeasurementDataDifferFromInitialOnes(side, clientREUGData, setup ?? MeasurementSetup.SelectedValue))
                {
                    // Data is copied with Copy(), and the snapshot's modification date is kept
                    // instead of ModificationDate[side].
                    clientREUGData.Measured = new REUGData
                    {
                        Data = ((REMData)initialFullResolutionState.Value(side).Measured).Data.Copy(),
                        ModificationDate = ((REMData)initialFullResolutionState.Value(side).Measured).ModificationDate
                    };
                }
            }

            // Always the selected setup, whatever setup was passed; ApplyMeasurementSetup
            // overwrites it afterwards with the new one.
            clientREUGData.MeasurementSetup = MeasurementSetup.SelectedValue;

            return clientREUGData;
        }

        /// <summary>
        /// The MeasurementDataDifferFromInitialOnes
        /// </summary>
        /// <param name="side">The side<see cref="StrictSide"/></param>
        /// <param name="currentState">The currentState<see cref="ClientREUGData"/></param>
        /// <param name="setup">The setup<see cref="REUGMeasurementSetup"/></param>
        /// <returns>The <see cref="bool"/></returns>
        private bool MeasurementDataDifferFromInitialOnes(StrictSide side, ClientREUGData currentState, REUGMeasurementSetup setup)
        {
            // Data counts as changed when the measured curve differs from the reduced initial
            // snapshot or the initial setup differs from the given one.
            return
                currentState.Measured.AreEqual(initialState.Value(side).Measured) == false
                || initialState.Value(side).MeasurementSetup != setup;
        }
    }
}
