/*
 * Computes hearing-instrument prescription results for each selected side. PrescribeProdRegs
 * validates the selection and seeds an empty result per side. It then prescribes every side on its
 * own task through PrescribeSide and applies binaural synchronization to the combined result.
 * PrescribeSide builds a context from the side's first program setup and prescribes the general
 * units, then each program's units in parallel, then appends post-prescribe output.
 * GetPrescribeUnits picks the pediatric or non-pediatric implementation for each requested name.
 * PrescribeProdRegsUnit reuses PrescribeSide to produce one named unit per side and stamps a
 * locator on each of its values.
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Syrora.AudiologyService;

using Syrora.MpConfig;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Task = System.Threading.Tasks.Task;

/// <summary>
/// Exported as a singleton, so one instance serves every caller; its fields are only read after
/// construction, and each call builds its own results and contexts.
/// </summary>
[Export(new[] { typeof(IProdRegsPrescriber) }, IsSingleton = true)]
public class ProdRegsPrescriber : IProdRegsPrescriber, ILoggable
{
    private readonly Lazy<ILogging<ProdRegsPrescriber>> logging;

    private readonly IQueryHardwareAbstractionModel hardwareAbstractionModel;

    private readonly IQueryEndUserSettings queryEndUserSettings;

    private readonly IList<IPostPrescribeUnit> postPrescribeUnits;

    private readonly IPrescribeUnit[] prescribeUnits;

    private readonly IBinauralSynchronization binauralSynchronization;

    private readonly IPediatricConfiguration pediatricConfiguration;

    // Null when no logger was injected, because the lazy logging parameter is optional and
    // defaults to null.
    public ILogging Logging => logging?.Value;

    [ImportingConstructor]
    internal ProdRegsPrescriber(
        IQueryHardwareAbstractionModel hardwareAbstractionModel,
        IQueryEndUserSettings queryEndUserSettings,
        IPrescribeUnit[] prescribeUnits,
        IPostPrescribeUnit[] postPrescribeUnits,
        IPediatricConfiguration pediatricConfiguration,
        IBinauralSynchronization binauralSynchronization,
        [Instance(IsOptional = true)] Lazy<ILogging<ProdRegsPrescriber>> logging = null)
    {
        this.logging = logging;
        this.hardwareAbstractionModel = hardwareAbstractionModel;
        this.queryEndUserSettings = queryEndUserSettings;
        this.postPrescribeUnits = postPrescribeUnits;
        this.pediatricConfiguration = pediatricConfiguration;
        this.prescribeUnits = prescribeUnits;
        this.binauralSynchronization = binauralSynchronization;
    }

    public SystemProdRegs PrescribeProdRegs(
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelectionData,
        PreferenceData preferences,
        AdaptationStep adaptationStep = AdaptationStep.NotSet,
        Sideable<PrescriptionExternalInfo> externalInfo = null)
    {
        return Prescribe(clientData, instrumentSelectionData, preferences, adaptationStep, externalInfo);
    }

    // Without a program id, the name is requested as a general unit; with one, it is requested as
    // a program unit in every program, and the matching program's entry is then picked.
    public Sideable<ProdRegsUnit> PrescribeProdRegsUnit(
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelectionData,
        PreferenceData preferences,
        string unitName,
        ProgramId? programId,
        AdaptationStep adaptationStep = AdaptationStep.NotSet,
        Sideable<PrescriptionExternalInfo> externalInfo = null)
    {
        var sideableResult = new Sideable<ProdRegsUnit>();

        // The pediatric choice is made once and shared by all sides.
        bool usePediatric = pediatricConfiguration.UsePediatricPrescription(clientData, preferences);

        foreach (var side in instrumentSelectionData.StrictSides())
        {
            if (!programId.HasValue)
            {
                // An empty array rather than null is passed for program unit names, so the null
                // fallback in PrescribeSide is skipped and every program's unit list stays empty.
                var sideHaProdRegsResult = PrescribeSide(
                    side,
                    clientData,
                    instrumentSelectionData,
                    preferences,
                    usePediatric,
                    adaptationStep,
                    externalInfo,
                    new[] { unitName },
                    Array.Empty<string>());

                // Last throws if the requested unit was not prescribed, for example when no
                // prescribe unit carries that name.
                sideableResult.Assign(side, sideHaProdRegsResult.HIProdRegs.GeneralUnits.Last(gu => gu.Name == unitName));
                // A null program id in the locator marks these values as belonging to a general
                // unit.
                sideableResult.Value(side).ProdRegs().ForEach(p => p.Locator = new HiProdRegsLocator(SystemPart.HearingInstrument, side, null, unitName, p.Name, false));
            }
            else
            {
                // Empty general names also stop all post-prescribe units, since they are filtered
                // against the general names.
                var sideHaProdRegsResult = PrescribeSide(
                    side,
                    clientData,
                    instrumentSelectionData,
                    preferences,
                    usePediatric,
                    adaptationStep,
                    externalInfo,
                    Array.Empty<string>(),
                    new[] { unitName });

                // Single throws if the side has no setup with this program id; the next Single
                // throws if the unit was not prescribed there, for example when no prescribe unit
                // carries that name.
                var selectedProgramProdRegs = sideHaProdRegsResult.HIProdRegs.ProgramUnits.Single(pu => pu.ProgramId == programId.Value);
                var selectedUnitSpec = selectedProgramProdRegs.ProgramUnits.Single(p => p.Name == unitName);
                sideableResult.Assign(side, selectedUnitSpec);
                sideableResult.Value(side).ProdRegs().ForEach(p => p.Locator = new HiProdRegsLocator(SystemPart.HearingInstrument, side, programId, unitName, p.Name, false));
            }
        }

        return sideableResult;
    }

    private SystemProdRegs Prescribe(
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelectionData,
        PreferenceData preferences,
        AdaptationStep adaptationStep = AdaptationStep.NotSet,
        Sideable<PrescriptionExternalInfo> externalInfo = null)
    {
        if (!instrumentSelectionData.AsEnumerable().Any())
        {
            throw new ArgumentException($"{nameof(Prescribe)} should not be called without instrument selected.", nameof(instrumentSelectionData));
        }

        bool usePediatric = pediatricConfiguration.UsePediatricPrescription(clientData, preferences);

        // Every side gets an empty entry up front; the parallel results overwrite these
        // afterwards.
        SystemProdRegs systemProdRegs = CreateInitialProdRegs(instrumentSelectionData);

        try
        {
            // Assignment happens in ForEach after Result has waited for all side tasks, so Assign
            // runs on the calling thread and never concurrently; Result wraps task failures in an
            // AggregateException.
            Task.WhenAll(
                instrumentSelectionData.StrictSides()
                    .Select(
                        side => Task.Run(
                            () =>
                            {
                                // Every general unit defined for the instrument is requested, and
                                // unitNames stays null, so each program prescribes its own
                                // template's units.
                                var udd = ProdRegsDefinition.GeneralUnits(hardwareAbstractionModel, queryEndUserSettings, instrumentSelectionData.Value(side).InstrumentKey);

                                return PrescribeSide(
                                    side,
                                    clientData,
                                    instrumentSelectionData,
                                    preferences,
                                    usePediatric,
                                    adaptationStep,
                                    externalInfo,
                                    udd.Select(u => u.Name).ToArray());
                            })).ToList()).Result.ForEach(
                r => systemProdRegs.HIProdRegs.Assign(r.Side, r.HIProdRegs));

            // Runs only after both sides are filled in, since it works on the whole system result.
            binauralSynchronization.PerformBinauralSynchronization(systemProdRegs, instrumentSelectionData);
        }
        catch (PrescriptionException e)
        {
            // Logged as fatal, then rethrown unchanged to the caller.
            this.Log().Fatal("Exception during prescription", e);
            throw;
        }

        return systemProdRegs;
    }

    private SideHIProdRegs PrescribeSide(
        StrictSide side,
        ClinicalPatientData clientData,
        Sideable<InstrumentSelectionData> instrumentSelectionData,
        PreferenceData preferences,
        bool usePediatric,
        AdaptationStep adaptationStep,
        Sideable<PrescriptionExternalInfo> externalInfo,
        string[] generalUnitNames,
        string[] unitNames = null)
    {
        var hiProdRegs = new HIProdRegs();

        InstrumentSelectionData instrumentSelection = instrumentSelectionData.Value(side);

        // The first program setup drives the shared context, and First throws if there is none;
        // its template also supplies the program unit specs.
        ProgramSetup firstProgramSetup = instrumentSelection.Programs.ProgramSetups.First();
        UnitSpec[] unitSpecs = ProdRegsDefinition.GeneralUnits(
            hardwareAbstractionModel,
            queryEndUserSettings,
            instrumentSelectionData.Value(side).InstrumentKey);

        string prescriptionProgramTemplateName = firstProgramSetup.ProgramTemplate;

        var programTemplateUnitSpecs = ProdRegsDefinition.ProgramUnits(
            hardwareAbstractionModel,
            instrumentSelectionData.Value(side).InstrumentKey,
            prescriptionProgramTemplateName);

        // allUnits is the general specs followed by the first template's program specs, and the
        // same array is given to every program's context.
        UnitSpec[] allUnits = unitSpecs.Concat(programTemplateUnitSpecs).ToArray();

        PrescribeContext prescribeContextP1 = new(
            clientData,
            side,
            instrumentSelectionData,
            preferences,
            adaptationStep,
            firstProgramSetup,
            externalInfo?.Value(side),
            prescribeUnits,
            allUnits);

        // General units are prescribed in the first program's context.
        hiProdRegs.GeneralUnits = GetPrescribeUnits(generalUnitNames, usePediatric)
            .Select(unit => prescribeContextP1.GetOrPrescribe(unit)).ToArray();

        hiProdRegs.ProgramUnits = Task.WhenAll(instrumentSelection.Programs.ProgramSetups.Select(
            programSetup => Task.Run(
                () =>
                {
                    // Program1 shares the context already used for the general units instead of
                    // getting a new one; every other program gets a fresh context.
                    PrescribeContext prescribeContext = programSetup.ProgramId == ProgramId.Program1
                        ? prescribeContextP1
                        : new PrescribeContext(
                            clientData,
                            side,
                            instrumentSelectionData,
                            preferences,
                            adaptationStep,
                            programSetup,
                            externalInfo?.Value(side),
                            prescribeUnits,
                            allUnits);

                    // Null means each program's own template units; any non-null array, even an
                    // empty one, is used as given.
                    string[] unitNamesToPrescribe = unitNames ?? ProdRegsDefinition.ProgramUnits(
                        hardwareAbstractionModel,
                        instrumentSelectionData.Value(side).InstrumentKey,
                        programSetup.ProgramTemplate).Select(pu => pu.Name).ToArray();

                    var programUnits = GetPrescribeUnits(unitNamesToPrescribe, usePediatric)
                        .Select(unit => prescribeContext.GetOrPrescribe(unit));

                    return new ProgramProdRegs { ProgramId = programSetup.ProgramId, ProgramUnits = programUnits.ToArray() };
                }))).Result;

        // Select is lazy, so Prescribe runs during the ToArray below, after ProgramUnits has been
        // set and can be read from hiProdRegs.
        var postPrescribeUnitTasks = postPrescribeUnits
                .Where(p => generalUnitNames.Contains(p.ProdRegsUnitName))
                .Select(p => p.Prescribe(hiProdRegs, prescribeContextP1));

        // Post-prescribe results come after the general units; if one carries the requested name,
        // Last in PrescribeProdRegsUnit picks it over the general unit.
        hiProdRegs.GeneralUnits = hiProdRegs.GeneralUnits.Concat(postPrescribeUnitTasks).ToArray();
        return new SideHIProdRegs
        {
            HIProdRegs = hiProdRegs,
            Side = side
        };
    }

    private static SystemProdRegs CreateInitialProdRegs(Sideable<InstrumentSelectionData> instrumentSelectionData)
    {
        if (instrumentSelectionData == null)
        {
            throw new ArgumentNullException(nameof(instrumentSelectionData));
        }

        // BinauralUnits starts empty; per-side entries are added below.
        var systemProdRegs = new SystemProdRegs
        {
            HIProdRegs = new Sideable<HIProdRegs>(),
            BinauralUnits = Array.Empty<ProdRegsUnit>()
        };
        foreach (var instrumentSelectiondata in instrumentSelectionData.StrictSides())
        {
            systemProdRegs.HIProdRegs.Assign(instrumentSelectiondata, new HIProdRegs());
        }

        return systemProdRegs;
    }

    // Yields one unit per name found both in the request and among the prescribe units; Intersect
    // removes duplicates and keeps the prescribe units' order, and requested names without a unit
    // are dropped. Example: units A, B and a pediatric A, request A and C, gives only A, the
    // pediatric one when usePediatric is true.
    private IEnumerable<IPrescribeUnit> GetPrescribeUnits(IEnumerable<string> unitNames, bool usePediatric)
    {
        PrescriptionProperty expectedProperty = usePediatric ? PrescriptionProperty.Pediatric : PrescriptionProperty.NonPediatric;
        var namesIntersection = prescribeUnits.Select(u => u.ProdRegsUnitName).Intersect(unitNames);
        foreach (string name in namesIntersection)
        {
            var allUnitsWithName = prescribeUnits.Where(unit => unit.ProdRegsUnitName == name).ToArray();
            IPrescribeUnit prescribeUnit = null;
            // SingleOrDefault throws if two pediatric units share a name; the Single below throws
            // unless exactly one non-pediatric unit has the name, including in pediatric mode when
            // no pediatric unit exists.
            if (expectedProperty == PrescriptionProperty.Pediatric)
            {
                prescribeUnit = allUnitsWithName.SingleOrDefault(unit => unit is IPediatricPrescribeUnit);
            }

            // Incase the pediatric unit doesn't exist or if pediatric == false, get the unit that is not inherited by IPediatricUnit.
            prescribeUnit ??= allUnitsWithName.Single(unit => unit is not IPediatricPrescribeUnit);

            yield return prescribeUnit;
        }
    }
}
