namespace Galmeria.Phoenix.BusinessLogic.TrimmerManager
{
	using Syrora.AudiologyService;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Galmeria.Phoenix.ApplicationService.LoggingService;
	using Galmeria.Phoenix.BusinessLogic.EventBroker;
	using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
	using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
	using Galmeria.Phoenix.BusinessLogic.SessionStorage;
	using Galmeria.Phoenix.BusinessLogic.SettingsValidationEngine;
	using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
	using Galmeria.Phoenix.Composition;
	using Engine = Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

	/// <summary>
	/// A single shared instance serves all sessions. Per-session state is kept only in session
	/// storage, never in fields.
	/// </summary>
	[Export("Implementation", typeof(ITrimmerManager), IsSingleton = true)]
	public sealed class TrimmerManager : ITrimmerManager, ILoggable
	{
		private const string SensorName = "TrimmerManager";

		/// <summary>
		/// The dependencies are lazy, so each engine is resolved on first use rather than at
		/// construction.
		/// </summary>
		private readonly Lazy<ISessionStorage> sessionStorage;
		private readonly Lazy<ITrimmerEngine> trimmerEngine;
		private readonly Lazy<IPrescriptionEngine> prescriptionEngine;
		private readonly Lazy<IProgramEngine> programEngine;
		private readonly Lazy<IBinauralSettingsValidationEngine> binauralSettingsValidationEngine;
		private readonly IFittingEngineEventBroker callback;


		public ILogging Logging { get; private set; }

		[ImportingConstructor]
		public TrimmerManager(Lazy<ISessionStorage> sessionStorage,
			Lazy<ITrimmerEngine> trimmerEngine,
			Lazy<IPrescriptionEngine> prescriptionEngine,
			Lazy<IProgramEngine> programEngine,
			Lazy<IBinauralSettingsValidationEngine> binauralSettingsValidationEngine,
			IFittingEngineEventBroker callback,
			[Instance(IsOptional = true)] ILogging<TrimmerManager> logging = null)
		{
			this.sessionStorage = sessionStorage;
			this.trimmerEngine = trimmerEngine;
			this.prescriptionEngine = prescriptionEngine;
			this.programEngine = programEngine;
			this.binauralSettingsValidationEngine = binauralSettingsValidationEngine;
			this.callback = callback;
			this.Logging = logging;
		}

		/// <summary>
		/// Get available paths, for a given query
		///      * Behaviour:
		/// * if no trimmer data is present for HISystemConfiguration then return empty list
		///  * if no trimmers pass the query then return empty list
		///  * if more than 1 trimmer pass the query return list with all trimmer paths.
		///  * otherwise return list with 1 trimmer path.
		///      * Example queries:
		/// * Name=Dummy
		///  * Name~=.
		///  * Name~=Dummy$&&Value==Dum
		///  * Name=MaskingFilter,Value==Normal,Mode==Manual
		///  * \Program=VC1\Value==Strong
		///  * \Program=VC1\TrimmerPath
		///  * \Program=$ActiveProgram\TrimmerPath
		///      * Locator elements:
		///  * \{ProgramName}\{Global or NormalizedSideFM}/{FineTuneInteraction}/{Name}\{Value or Property name}
		/// </summary>
		/// <param name="query">Query, locator with locator element name</param>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <returns>List of matching Trimmer paths</returns>
		public string[] QueryTrimmerPaths(string fittingSessionId, string query)
		{
			if (string.IsNullOrEmpty(query))
			{
				this.Log().Error("QueryTrimmerPaths: Invalid query:<{0}>", query);
				return Array.Empty<string>();
			}

			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			if (sessionData == null)
			{
				return Array.Empty<string>();
			}

			// Replace $ActiveProgram with program name
			query = ProgramHelper.ReplaceActiveProgram(query, ProgramHelper.GetActiveProgramId(sessionData));
			TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionData);
			TrimmerLocator[] locators = this.trimmerEngine.Value.QueryTrimmerLocator(
				trimmerParameter,
				new string[] { query });

			// A null result from the engine is treated the same as no matches.
			if (locators == null)
			{
				return Array.Empty<string>();
			}

			string[] paths = new string[locators.Length];
			for (int index = 0; index < locators.Length; index++)
			{
				paths[index] = locators[index].ToString();
			}

			return paths;
		}

		/// <summary>
		/// Get available trimmers, duplicates are not allowed.
		///      * Behaviour:
		/// * if no trimmers pass the queries then return empty list
		///  * if more than 1 trimmer data element pass the queries then return a list with all matching trimmers
		///  * otherwise return a list containing 1 trimmer data element
		///      * Example queries:
		/// * Name=Dummy
		///  * Name~=.
		///  * Name~=Dummy$&&Value==Dum
		///  * Name=MaskingFilter,Value==Normal,Mode==Manual
		///  * \Program=VC1\Value==Strong
		///  * \Program=VC1\TrimmerPath
		///  * \Program=VisualFittingData\TrimmerPath
		///      * Locator elements:
		///  * \{ProgramName}\{Global or NormalizedSideFM}/{FineTuneInteraction}/{Name}\{Value or Property name}
		/// </summary>
		/// <param name="queries">Complete locator with name element</param>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <returns>List containing 1 or more trimmer data element</returns>
		public Trimmer[] GetTrimmers(string fittingSessionId, string[] queries)
		{
			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			if (sessionData == null)
			{
				return Array.Empty<Trimmer>();
			}

			List<TrimmerLocator> locators = ConvertToLocators(sessionData, queries);
			TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionData);
			// Engine results may contain nulls for locators that resolve to nothing, and these are
			// dropped. The result can therefore be shorter than the query list.
			Trimmer[] trimmers = this.trimmerEngine.Value.GetTrimmers(trimmerParameter, locators.ToArray())
				.Where(trimmer => trimmer != null)
				.Select(trimmer => Convert(trimmer))
				.ToArray();
			this.LogSensorData(fittingSessionId, queries, trimmers, "GetTrimmers");
			return trimmers;
		}

		/// <summary>
		/// Updates the value of a trimmer.
		/// Error is log msg for each of these scenarios:
		///      * No trimmers pass the queries
		///      * No possible value is matching
		/// </summary>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <param name="trimmers">List of trimmers to modify</param>
		public void ModifyTrimmer(string fittingSessionId, Trimmer[] trimmers)
		{
			if (this.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction sessionDataTransaction))
			{
				using (sessionDataTransaction)
				{
					ProgramId activeProgramId = ProgramHelper.GetActiveProgramId(sessionDataTransaction.Session);
					// Ordering must happen before conversion, because the engine executes the
					// actions in the order they are given.
					trimmers = Prioritize(trimmers);
					List<TrimmerAction> changes = trimmers.Select(e => Convert(e, activeProgramId)).ToList();
					// Blocked-gain data must exist before Execute runs, so that the engine sees it
					// in the session the parameter is built from.
					this.CreateGainsBlockedDataIfNecessary(changes, sessionDataTransaction);
					// The parameter is built after the blocked-gain step, so it carries that
					// session state.
					TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionDataTransaction.Session);
					TrimmerActionResult actionResult = this.trimmerEngine.Value.Execute(trimmerParameter, changes.ToArray());
					this.ApplyTrimmerActionResult(sessionDataTransaction, actionResult);
					this.LogSensorData(fittingSessionId, null, trimmers, "ModifyTrimmer");
				}
			}
		}

		/// <summary>
		/// Get available matrix trimmers (trimmers que have a list of values).
		///      * Behaviour:
		/// * if no trimmer data is present for HISystemConfiguration then return empty list
		///  * if no trimmers pass the queries then return empty list
		///  * if more than 1 trimmer pass the query return list with all trimmer paths.
		///  * otherwise return list with 1 trimmer path.
		///      * Example queries:
		/// * Name=Dummy
		///  * Name~=.
		///  * Name~=Dummy$&&Value==Dum
		///  * Name=MaskingFilter,Value==Normal,Mode==Manual
		///  * \Program=VC1\Value==Strong
		///  * \Program=VC1\TrimmerPath
		///  * \Program=$ActiveProgram\TrimmerPath
		///      * Locator elements:
		///  * \{ProgramName}\{Global or NormalizedSideFM}/{FineTuneInteraction}/{Name}\{Value or Property name}
		/// </summary>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <param name="queries">Queries for path of the requested trimmers</param>
		/// <returns>List of matching MatrixTrimmer</returns>
		public MatrixTrimmer[] GetMatrixTrimmers(string fittingSessionId, string[] queries)
		{
			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			if (sessionData == null)
			{
				return Array.Empty<MatrixTrimmer>();
			}

			List<TrimmerLocator> loctors = ConvertToLocators(sessionData, queries);
			TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionData);
			MatrixTrimmer[] trimmers = this.trimmerEngine.Value.GetMatrixTrimmers(trimmerParameter, loctors.ToArray())
				.Where(trimmer => trimmer != null)
				.Select(trimmer => Convert(trimmer))
				.ToArray();

			this.LogSensorData(fittingSessionId, queries, trimmers, "GetMatrixTrimmers");
			return trimmers;
		}

		/// <summary>
		/// Get available matrix trimmers (trimmers que have a list of values).
		///      * Behaviour:
		/// * if no trimmer data is present for HISystemConfiguration then return empty list
		///  * if no trimmers pass the queries then return empty list
		///  * if more than 1 trimmer pass the query return list with all trimmer paths.
		///  * otherwise return list with 1 trimmer path.
		///      * Example queries:
		/// * Name=Dummy
		///  * Name~=.
		///  * Name~=Dummy$&&Value==Dum
		///  * Name=MaskingFilter,Value==Normal,Mode==Manual
		///  * \Program=VC1\Value==Strong
		///  * \Program=VC1\TrimmerPath
		///  * \Program=$ActiveProgram\TrimmerPath
		///      * Locator elements:
		///  * \{ProgramName}\{Global or NormalizedSideFM}/{FineTuneInteraction}/{Name}\{Value or Property name}
		/// </summary>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <param name="queries">Queries for path of the requested trimmers</param>
		/// <returns>List of matching MatrixTrimmer</returns>
		public MatrixTrimmer<T>[] GetMatrixTrimmers<T>(string fittingSessionId, string[] queries) where T : TrimmerPropertiesBase
		{
			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			if (sessionData == null)
			{
				return Array.Empty<MatrixTrimmer<T>>();
			}

			List<TrimmerLocator> loctors = ConvertToLocators(sessionData, queries);
			TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionData);
			MatrixTrimmer<T>[] trimmers = this.trimmerEngine.Value.GetMatrixTrimmers<T>(trimmerParameter, loctors.ToArray())
				.Where(trimmer => trimmer != null)
				.Select(trimmer => Convert<T>(trimmer))
				.ToArray();

			this.LogSensorData(fittingSessionId, queries, trimmers, "GetMatrixTrimmers");
			return trimmers;
		}

		/// <summary>
		/// Updates the value of a matrix trimmer.
		/// Error is log msg for each of these scenarios:
		///      * No matrix trimmers pass the queries
		///      * No possible value is matching
		/// </summary>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <param name="deltas">Matrix trimmer deltas to modify</param>
		public void ModifyMatrixTrimmer(string fittingSessionId, MatrixTrimmerDelta[] deltas)
		{
			if (this.TryGetSessionForWrite(fittingSessionId, out ISessionDataTransaction sessionDataTransaction))
			{
				using (sessionDataTransaction)
				{
					ProgramId activeProgramId = ProgramHelper.GetActiveProgramId(sessionDataTransaction.Session);
					List<MatrixTrimmerAction> trimmerActions = deltas.Select(e => Convert(e, activeProgramId)).ToList();
					// Blocked-gain data is reset from the requested Gain delta before the engine
					// executes it, while the session still holds the pre-change state.
					this.ResetGainsBlockedDataIfNecessary(trimmerActions, sessionDataTransaction);

					TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionDataTransaction.Session);
					TrimmerActionResult actionResult = this.trimmerEngine.Value.Execute(trimmerParameter, trimmerActions.ToArray());
					this.ApplyTrimmerActionResult(sessionDataTransaction, actionResult);
					this.LogSensorData(fittingSessionId, deltas, "ModifyMatrixTrimmer");
				}
			}
		}

		/// <summary>
		/// Query to get MetaData for trimmers with the specified identities
		/// </summary>
		/// <param name="fittingSessionId">Identity of the session for which to fetch the data</param>
		/// <param name="queries">Queries for path of the requested trimmers</param>
		/// <returns>Trimmer metadata</returns>
		public TrimmerMetaData[] GetTrimmerMetaData(string fittingSessionId, string[] queries)
		{
			// The session id and queries are validated up front here so that each failure gets its
			// own error message.
			if (string.IsNullOrEmpty(fittingSessionId))
			{
				this.Log().Error("GetTrimmerMetaData: Invalid fittingSessionId:<{0}>", fittingSessionId);
				return Array.Empty<TrimmerMetaData>();
			}

			if (queries == null || !queries.Any())
			{
				this.Log().Error("GetTrimmerMetaData: empty query");
				return Array.Empty<TrimmerMetaData>();
			}

			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			if (sessionData == null)
			{
				this.Log().Error("GetTrimmerMetaData: No valid session for sesssionId:<{0}>", fittingSessionId);
				return Array.Empty<TrimmerMetaData>();
			}

			TrimmerLocator[] locators = ConvertToLocators(sessionData, queries).ToArray();

			TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionData);

			TrimmerMetaData[] metadata = this.trimmerEngine.Value.GetTrimmerMetaData(trimmerParameter, locators)
				.GroupBy(m => m.Locator)
				.Select(g => new TrimmerMetaData()
				{
					Path = g.Key.ToString(),
					TrimmerMetaDataMapping = g.Select(mapping => new TrimmerMetaDataMapping()
					{
						PossibleValue = mapping.PossibleValue,
						Metadata = mapping.Metadata,
					}).ToArray(),
				}).ToArray();

			this.LogSensorData(fittingSessionId, queries, metadata, "GetTrimmerMetaData");

			return metadata;
		}

		/// <summary>
		/// Get prescribed trimmer values from Prescription Engine
		/// </summary>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <param name="queries">Queries for path of the requested trimmers</param>
		/// <returns> List of matching Trimmers </returns>
		public Trimmer[] GetPrescribedTrimmers(string fittingSessionId, string[] queries)
		{
			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			// A null or empty query list returns empty here before any prescription is computed.
			if (sessionData == null || queries.IsNullOrEmpty())
			{
				return Array.Empty<Trimmer>();
			}

			TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionData);
			// The session's current configuration is replaced by a first-fit prescription for the
			// same patient, instruments and preferences. The trimmers are then read from that
			// prescribed state, and the session is left unchanged.
			trimmerParameter.HISystemConfiguration = this.prescriptionEngine.Value.PrescribeProdRegs(
				sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
				sessionData.InstrumentSelection,
				sessionData.HcpPreferences,
				AdaptationStep.FirstFit,
				null);

			List<TrimmerLocator> locators = ConvertToLocators(sessionData, queries);
			Trimmer[] trimmers = this.trimmerEngine.Value.GetTrimmers(trimmerParameter, locators.ToArray())
				.Where(trimmer => trimmer != null)
				.Select(trimmer => Convert(trimmer))
				.ToArray();

			this.LogSensorData(fittingSessionId, queries, trimmers, "GetPrescribedTrimmers");
			return trimmers;
		}

		/// <summary>
		/// Get prescribed matrix trimmer values from Prescription Engine
		/// </summary>
		/// <param name="fittingSessionId">Unique id for underlying session</param>
		/// <param name="queries">Queries for path of the requested trimmers</param>
		/// <returns> List of matching MatrixTrimmers </returns>
		public MatrixTrimmer[] GetPrescribedMatrixTrimmers(string fittingSessionId, string[] queries)
		{
			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			if (sessionData == null)
			{
				return Array.Empty<MatrixTrimmer>();
			}

			TrimmerParameter trimmerParameter = GetTrimmerParameter(sessionData);
			trimmerParameter.HISystemConfiguration = this.prescriptionEngine.Value.PrescribeProdRegs(
				sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
				sessionData.InstrumentSelection,
				sessionData.HcpPreferences,
				AdaptationStep.FirstFit,
				null);

			List<TrimmerLocator> locators = ConvertToLocators(sessionData, queries);
			MatrixTrimmer[] trimmers = this.trimmerEngine.Value.GetMatrixTrimmers(trimmerParameter, locators.ToArray())
				.Where(trimmer => trimmer != null)
				.Select(trimmer => Convert(trimmer))
				.ToArray();

			this.LogSensorData(fittingSessionId, queries, trimmers, "GetPrescribedMatrixTrimmers");
			return trimmers;
		}

		/// <summary>
		/// The trimmers of each side that do not go together with the other side, as the binaural
		/// settings validation finds them; each side's values are read as the other side would get them.
		/// </summary>
		public Sideable<Trimmer[]> GetIncompatibleTrimmers(string fittingSessionId)
		{
			return GetIncompatibleTrimmers<Trimmer, Engine.Trimmer>(
				fittingSessionId,
				sessionData => this.binauralSettingsValidationEngine.Value.GetIncompatibleBinauralTrimmers(sessionData),
				(trimmerParameter, locators) => this.trimmerEngine.Value.GetTrimmers(trimmerParameter, locators),
				Convert);
		}

		/// <summary>
		/// The matrix trimmers of each side that do not go together with the other side.
		/// </summary>
		public Sideable<MatrixTrimmer[]> GetIncompatibleMatrixTrimmers(string fittingSessionId)
		{
			return GetIncompatibleTrimmers<MatrixTrimmer, Engine.MatrixTrimmer>(
				fittingSessionId,
				sessionData => this.binauralSettingsValidationEngine.Value.GetIncompatibleBinauralMatrixTrimmers(sessionData),
				(trimmerParameter, locators) => this.trimmerEngine.Value.GetMatrixTrimmers(trimmerParameter, locators),
				Convert);
		}

		private Sideable<T1[]> GetIncompatibleTrimmers<T1, T2>(string fittingSessionId, Func<SessionData, string[]> getIncompatibleTrimmerPaths, Func<TrimmerParameter, TrimmerLocator[], T2[]> getTrimmers, Func<T2, T1> convert)
		{
			Sideable<T1[]> sideableTrimmers = new Sideable<T1[]>()
			{
				Left = Array.Empty<T1>(),
				Right = Array.Empty<T1>()
			};

			SessionData sessionData = this.GetSessionForRead(fittingSessionId);
			if (sessionData == null)
			{
				return sideableTrimmers;
			}

			string[] paths = getIncompatibleTrimmerPaths(sessionData);
			foreach (StrictSide strictSide in new StrictSide[] { StrictSide.Left, StrictSide.Right })
			{
				SessionData sessionDataWithOppositeSideAssignedToHiProdRegs = sessionData.Copy();
				HIProdRegs hiProdRegsCopy = sessionDataWithOppositeSideAssignedToHiProdRegs.HISystemConfiguration.HIProdRegs.Value(strictSide).Copy();
				sessionDataWithOppositeSideAssignedToHiProdRegs.HISystemConfiguration.HIProdRegs.Assign(strictSide.Flip(), hiProdRegsCopy);

				InstrumentSelectionData instrumentSelectionDataCopy = sessionDataWithOppositeSideAssignedToHiProdRegs.InstrumentSelection.Value(strictSide).Copy();
				sessionDataWithOppositeSideAssignedToHiProdRegs.InstrumentSelection.Assign(strictSide.Flip(), instrumentSelectionDataCopy);

				sessionDataWithOppositeSideAssignedToHiProdRegs.HISystemConfiguration?.GenerateLocators();

				TrimmerParameter oppositeSideTrimmerParameter = GetTrimmerParameter(sessionDataWithOppositeSideAssignedToHiProdRegs);
				TrimmerLocator[] trimmerLocators = this.ConvertToLocators(sessionDataWithOppositeSideAssignedToHiProdRegs, paths).ToArray();

				T2[] oppositeSideTrimmers = getTrimmers(oppositeSideTrimmerParameter, trimmerLocators);
				sideableTrimmers.Assign(strictSide, oppositeSideTrimmers.Where(p => p != null).Select(convert).ToArray());
			}

			return sideableTrimmers;
		}

		private void ApplyTrimmerActionResult(ISessionDataTransaction tx, TrimmerActionResult actionResult)
		{
			string fittingSessionId = tx.Session.SessionId;
			// The new configuration is stored and committed only when the engine reports both a
			// configuration and at least one modified trimmer. Otherwise the transaction is
			// disposed without a commit.
			if ((actionResult.HISystemConfiguration != null) && (actionResult.ModifiedTrimmers != null) && actionResult.ModifiedTrimmers.Any())
			{
				tx.Session.HISystemConfiguration = actionResult.HISystemConfiguration;
				CommitSession(tx);
				this.OnTrimmerChanged(fittingSessionId, actionResult.ModifiedTrimmers);
			}

			// Response-curve changes are announced independently of the trimmer commit, so a
			// listener can receive ResponseChanged without a TrimmerChanged.
			var modifiedCurves = actionResult.ModifiedCurves;
			if ((modifiedCurves != null) && modifiedCurves.AsEnumerable().Any())
			{
				this.OnResponseChanged(fittingSessionId, modifiedCurves);
			}
		}

		private static TrimmerParameter GetTrimmerParameter(SessionData session) => new TrimmerParameter(session);

		private List<TrimmerLocator> ConvertToLocators(SessionData sessionData, IEnumerable<string> queries)
		{
			List<TrimmerLocator> trimmerLocators = new List<TrimmerLocator>();
			List<string> parsingFailedLocators = new List<string>();
			ProgramId activeProgramId = ProgramHelper.GetActiveProgramId(sessionData);
			// Each query is first tried as a direct locator after $ActiveProgram is substituted.
			// Only the queries that do not parse as valid locators go to the engine's query
			// search, in a single batch.
			foreach (string query in queries)
			{
				string modifiedLocator = ProgramHelper.ReplaceActiveProgram(query, activeProgramId);
				// The parse result is checked with IsValid instead of relying on an exception, so
				// a malformed query falls through to query search.
				TrimmerLocator trimmerLocator = Locator<ProgramSlot, TrimmerLocator>.Parse(modifiedLocator);

				if (trimmerLocator.IsValid())
				{
					trimmerLocators.Add(trimmerLocator);
				}
				else
				{
					parsingFailedLocators.Add(modifiedLocator);
				}
			}

			if (parsingFailedLocators.Any())
			{
				var trimmerParameter = GetTrimmerParameter(sessionData);
				TrimmerLocator[] locators = this.trimmerEngine.Value.QueryTrimmerLocator(
					trimmerParameter,
					parsingFailedLocators.ToArray());
				// Locators found by query search are appended after all the directly parsed ones,
				// so the output order can differ from the input query order.
				trimmerLocators.AddRange(locators ?? Array.Empty<TrimmerLocator>());
			}

			return trimmerLocators;
		}

		private static MatrixTrimmerAction Convert(MatrixTrimmerDelta matrixTrimmer, ProgramId activeProgramId)
		{
			return new MatrixTrimmerAction
			{
				Locator = TrimmerLocator.Parse(ProgramHelper.ReplaceActiveProgram(matrixTrimmer.Path, activeProgramId)),
				Levels = matrixTrimmer.Grid.Levels,
				Frequencies = matrixTrimmer.Grid.Frequencies,
				CrossoverFrequencies = matrixTrimmer.Grid.BandFrequencies,
				Delta = CreateDelta(matrixTrimmer.GridSelection, matrixTrimmer.StepNumber),
			};
		}

		/// <summary>
		/// Every selected grid cell gets the whole step number, and every unselected cell gets 0.
		/// For example, the selection [[true,false]] with step 2 gives [[2,0]]. Rows may have
		/// different lengths, and each output row matches its input row.
		/// </summary>
		private static double[][] CreateDelta(bool[][] gridSelection, int stepNumber)
		{
			int rows = gridSelection.Length;
			double[][] gridDelta = new double[rows][];

			for (int row = 0; row < rows; row++)
			{
				int columns = gridSelection[row].Length;
				gridDelta[row] = new double[columns];

				for (int column = 0; column < columns; column++)
				{
					gridDelta[row][column] = gridSelection[row][column] ? stepNumber : 0;
				}
			}

			return gridDelta;
		}

		private MatrixTrimmer<T> Convert<T>(Engine.MatrixTrimmer<T> matrixTrimmer)
			where T : TrimmerPropertiesBase
		{
			if (matrixTrimmer is null)
			{
				return null;
			}

			MatrixTrimmer<T> businessLayerMatrixTrimmer = new MatrixTrimmer<T>();
			businessLayerMatrixTrimmer.Path = matrixTrimmer.Locator.ToString();
			businessLayerMatrixTrimmer.IsReadOnly = matrixTrimmer.IsReadOnly;
			businessLayerMatrixTrimmer.Value = matrixTrimmer.Value;
			businessLayerMatrixTrimmer.MaxLimit = matrixTrimmer.MaxLimit;
			businessLayerMatrixTrimmer.MinLimit = matrixTrimmer.MinLimit;
			businessLayerMatrixTrimmer.MinDelta = matrixTrimmer.MinDelta;
			businessLayerMatrixTrimmer.Grid = new FrequencyLevelGrid
			{
				BandFrequencies = matrixTrimmer.CrossoverFrequencies,
				Levels = matrixTrimmer.Levels,
				Frequencies = matrixTrimmer.Frequencies,
				FittingBandContext = matrixTrimmer.FittingBandContext,
			};
			businessLayerMatrixTrimmer.TrimmerProperties = matrixTrimmer.TrimmerProperties;
			return businessLayerMatrixTrimmer;
		}

		private static MatrixTrimmer Convert(Engine.MatrixTrimmer matrixTrimmer)
		{
			if (matrixTrimmer is null)
			{
				return null;
			}

			return new MatrixTrimmer()
			{
				Path = matrixTrimmer.Locator.ToString(),
				IsReadOnly = matrixTrimmer.IsReadOnly,
				Value = matrixTrimmer.Value,
				MaxLimit = matrixTrimmer.MaxLimit,
				MinLimit = matrixTrimmer.MinLimit,
				MinDelta = matrixTrimmer.MinDelta,
				Grid = new FrequencyLevelGrid
				{
					BandFrequencies = matrixTrimmer.CrossoverFrequencies,
					Levels = matrixTrimmer.Levels,
					Frequencies = matrixTrimmer.Frequencies,
					FittingBandContext = matrixTrimmer.FittingBandContext,
				},
			};
		}

		private static Trimmer Convert(Engine.Trimmer trimmer)
		{
			if (trimmer == null)
			{
				return null;
			}

			return new Trimmer()
			{
				Path = trimmer.Locator.ToString(),
				IsReadOnly = trimmer.IsReadOnly,
				Value = trimmer.Value,
				PossibleValues = trimmer.PossibleValues == null ? Array.Empty<string>() : (trimmer.PossibleValues.Clone() as string[]),
				DisabledValues = trimmer.DisabledValues == null ? Array.Empty<string>() : (trimmer.DisabledValues.Clone() as string[]),
			};
		}

		private static TrimmerAction Convert(Trimmer trimmer, ProgramId activeProgramId)
		{
			return new TrimmerAction
			{
				Locator = TrimmerLocator.Parse(ProgramHelper.ReplaceActiveProgram(trimmer.Path, activeProgramId)),
				Value = trimmer.Value,
			};
		}

		/// <summary>
		/// We need to prioritize some trimmers because the action on one trimmer may cause others somehow.
		/// </summary>
		/// <param name="trimmers">The trimmer list to be ordered</param>
		/// <returns>The new ordered trimmer list</returns>
		private static Trimmer[] Prioritize(Trimmer[] trimmers)
		{
			// A null array or one with a single element has nothing to reorder and is returned as
			// it is.
			if (trimmers == null || trimmers.Count() <= 1)
			{
				return trimmers;
			}

			// The order of this list is the order in which the engine receives these trimmers.
			// Trimmers whose path contains none of these keywords keep their original relative
			// order and follow after the matched ones.
			List<string> pathKeyWords = new List<string>() { "BinauralBroadbandOnOff", "NoiseManagement", "BeamFormerPattern" };
			List<Trimmer> restTrimmer = trimmers.ToList();
			List<Trimmer> prioritizesTrimmers = new List<Trimmer>();
			while (pathKeyWords.Any() && restTrimmer.Any())
			{
				// A keyword matches only as a substring after "\Name=" in the path. For example, a
				// path containing "\Name=NoiseManagementX" also matches "NoiseManagement".
				string expectedPath = @"\Name=" + pathKeyWords[0];

				int index = 0;
				while (index < restTrimmer.Count)
				{
					Trimmer trimmer = restTrimmer[index];
					// Null entries and entries without a path never match, so they stay in the
					// remaining list and are passed on at the end unchanged.
					if (((Trimmer)null != trimmer) && (null != trimmer.Path) && trimmer.Path.Contains(expectedPath))
					{
						prioritizesTrimmers.Add(trimmer);
						restTrimmer.RemoveAt(index);
					}
					else
					{
						index++;
					}
				}

				pathKeyWords.RemoveAt(0);
			}

			// Add reamined in the end
			prioritizesTrimmers.AddRange(restTrimmer);

			return prioritizesTrimmers.ToArray();
		}

		/// <summary>
		/// The caller's member name is filled in by the compiler, so log entries name the public
		/// method that failed.
		/// </summary>
		private SessionData GetSessionForRead(string fittingSessionId, [CallerMemberName] string callerMemberName = null)
		{
			SessionData session = this.sessionStorage.Value.GetSessionForRead(fittingSessionId);
			if (session == null)
			{
				this.Log().Error("{0}: Session data for fittingSessionId:<{1}> is null", callerMemberName, fittingSessionId);
				return null;
			}

			if (!IsSessionValid(session, callerMemberName))
			{
				return null;
			}

			return session;
		}

		private bool TryGetSessionForWrite(string fittingSessionId, out ISessionDataTransaction tx, [CallerMemberName] string callerMemberName = null)
		{
			if (!this.sessionStorage.Value.TryGetSessionForWrite(fittingSessionId, out tx))
			{
				this.Log().Error("{0}: Session data for fittingSessionId:<{1}> is null", callerMemberName, fittingSessionId);
				return false;
			}

			// An invalid session must not keep the write transaction open. It is rolled back and
			// disposed, and null is returned through the out parameter, so callers use the
			// transaction only when this returns true.
			if (!IsSessionValid(tx.Session, callerMemberName))
			{
				tx.Rollback();
				tx.Dispose();
				tx = null;
				return false;
			}

			return true;
		}

		private void CommitSession(ISessionDataTransaction tx)
		{
			// prepare for ISessionStorage hash kv-store
			tx.Session.IsSaved = false;
			tx.Commit();
		}

		private bool IsSessionValid(SessionData session, string callerMemberName)
		{
			// A session counts as usable only when it has at least one instrument selection and a
			// fitting configuration. Otherwise every public call returns empty or does nothing.
			if (session?.InstrumentSelection == null || !session.InstrumentSelection.AsEnumerable().Any())
			{
				this.Log().Warn("({0}): No selection data are there. session id:<{1}>", callerMemberName, (session == null) ? null : session.SessionId);
				return false;
			}

			if (session.HISystemConfiguration == null)
			{
				this.Log().Warn("{0}: No fitting data are there. session id:<{1}>", callerMemberName, session.SessionId);
				return false;
			}

			return true;
		}

		private void CreateGainsBlockedDataIfNecessary(List<TrimmerAction> trimmerActions, ISessionDataTransaction tx)
		{
			trimmerActions
				.Where(action => action.Locator.Unit == "BiModal" && action.Locator.Side.HasValue)
				.ForEach(action =>
				{
					GainsBlockedData gainsBlocked = tx.Session.GainsBlockedData?.Value(action.Locator.Side.Value);
					var activeProgramId = this.programEngine.Value.GetActiveProgram(tx.Session);
					if (gainsBlocked == null)
					{
						// Init gains blocked with false for all frequencies
						gainsBlocked = new GainsBlockedData();
						tx.Session.GainsBlockedData = tx.Session.GainsBlockedData ?? new Sideable<GainsBlockedData>();
						tx.Session.GainsBlockedData.Assign(action.Locator.Side.Value, gainsBlocked);
					}

					// Each program gets its blocked-gain entry added only once, so repeated calls
					// on the same program add nothing.
					if (!gainsBlocked.HasGainsBlockedForProgram(activeProgramId))
					{
						gainsBlocked.AddProgram(activeProgramId);
					}
				});
		}

		private void ResetGainsBlockedDataIfNecessary(List<MatrixTrimmerAction> trimmerActions, ISessionDataTransaction tx)
		{
			// Only the first action with unit and name "Gain" is used. Any later Gain actions do
			// not take part in the reset.
			var gainTrimmerAction = trimmerActions.FirstOrDefault(action => (action.Locator.Unit == "Gain" && action.Locator.Name == "Gain"));
			if (gainTrimmerAction == null)
			{
				return;
			}

			double[] frequencies = gainTrimmerAction.Frequencies;
			double[][] delta = gainTrimmerAction.Delta;

			var program = this.programEngine.Value.GetActiveProgram(tx.Session);
			Sideable<GainsBlockedData> gainsBlockedData = tx.Session.GainsBlockedData;
			if (gainsBlockedData == null)
			{
				return;
			}

			// The reset is applied to every side present in the sideable, not only to the side
			// named by the action's locator.
			gainsBlockedData.AsEnumerable().ForEach(gainsBlockedData =>
			{
				gainsBlockedData.Reset(program, delta, frequencies);
			});
		}

		private void OnTrimmerChanged(string fittingSessionId, IEnumerable<TrimmerLocator> trimmerLocators)
		{
			// There may be no event broker. In that case no change is announced, but the session
			// is still committed.
			if (trimmerLocators == null || this.callback is null)
			{
				return;
			}

			string[] paths = trimmerLocators.Select(locator => locator.ToString()).ToArray();
			this.callback.TrimmerChanged(fittingSessionId, paths);
		}

		private void OnResponseChanged(string fittingSessionId, Sideable<ResponseCurveScope[]> rawModifiedCurves)
		{
			if (rawModifiedCurves is null || this.callback is null)
			{
				return;
			}

			Sideable<ChangedResponseCurve[]> modifiedCurves =
				rawModifiedCurves.Select(curves => curves.ToLookup(curve => curve.CurveType, curve => curve.Program))
					.Select((changedCurves) =>
						changedCurves
							.Select(data => new ChangedResponseCurve
							{
								CurveType = data.Key,
								Programs = data.Distinct().ToArray(),
							})
							.ToArray());

			// The event is raised only when at least one side has a changed curve.
			if (modifiedCurves.AsEnumerable().Any(curves => curves.Any()))
			{
				this.callback.ResponseChanged(fittingSessionId, modifiedCurves);
			}
		}

		private void LogSensorData<T>(T sensorData, string description)
		{
			// Sensor payloads are built by the callers, but they are sent only when the
			// TrimmerManager sensor is enabled.
			if (!this.Log().IsSensorEnabled(SensorName))
			{
				return;
			}

			this.Log().Sensor(sensorData, SensorName, description);
		}

		#region SensorDataMethods

		private void LogSensorData(string fittingSessionId, string[] queries, Trimmer[] trimmers, string description)
		{
			var sensorData = new TrimmerSensorData
			{
				SessionId = fittingSessionId,
				Queries = queries,
				Trimmers = trimmers,
			};

			this.LogSensorData(sensorData, description);
		}

		private void LogSensorData(string fittingSessionId, string[] queries, MatrixTrimmer[] trimmers, string description)
		{
			var sensorData = new MatrixTrimmerSensorData
			{
				SessionId = fittingSessionId,
				Queries = queries,
				Trimmers = trimmers,
			};

			this.LogSensorData(sensorData, description);
		}

		private void LogSensorData(string fittingSessionId, MatrixTrimmerDelta[] deltas, string description)
		{
			var sensorData = new MatrixTrimmerDeltaSensorData
			{
				SessionId = fittingSessionId,
				MatrixDeltas = deltas,
			};

			this.LogSensorData(sensorData, description);
		}

		private void LogSensorData(string fittingSessionId, string[] queries, TrimmerMetaData[] metadata, string description)
		{
			var sensorData = new TrimmerMetaDataSensorData
			{
				SessionId = fittingSessionId,
				Queries = queries,
				MetaData = metadata,
			};

			this.LogSensorData(sensorData, description);
		}

		#endregion
	}
}
