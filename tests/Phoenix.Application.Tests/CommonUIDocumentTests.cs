using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.GenieViews;
using Galmeria.Phoenix.GenieViews.FamilyFeaturesOverview;
using Galmeria.Phoenix.GenieViews.FamilySelection;
using Galmeria.Phoenix.GenieViews.Reports;

namespace Phoenix.Application.Tests;

/// <summary>
/// The CommonUI documents the screens read, from the program folder as the program's settings name it, through the start's
/// configuration manager support (174) into the types their view models read (the WPF view models do not run here).
/// </summary>
[Collection("Start")]
public class CommonUIDocumentTests
{
    private static void WithStart(Action<IContainer> test)
    {
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            test(container);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    private static T Load<T>(IContainer container, string document) =>
        container.Resolve<IConfigurationManagerSupport>().LoadConfigurationDocument<T>(document, "CommonUI");

    [Fact]
    public void ANewClientsInstrumentSelectionFallsBackFromTheDefaultFamily() => WithStart(container =>
    {
        // InstrumentSelectionViewModel.GetDefaultFamily: a child takes the pediatric family, else the general one; an id that
        // names no product family gives the first family in the sort order.
        var selection = Load<DefaultFamilySelection>(container, "DefaultFamilySelection");
        Assert.Equal("", selection.FamilyId);
        Assert.Equal("", selection.PediatricFamilyId ?? selection.FamilyId);
    });

    [Fact]
    public void ThePrintDialogOffersTheFittersAndTheClientsReports() => WithStart(container =>
    {
        var reports = Load<ReportConfiguration>(container, "ReportConfiguration");

        Assert.Equal(new[] { PrintoutId.UserInstruction, PrintoutId.UserInstructionsAudioClip, PrintoutId.CareAndMaintenance,
                PrintoutId.CommunicationStrategies, PrintoutId.PairAccessories, PrintoutId.TinnitusGuide },
            reports.PatientReports.Configurations.Cast<SingleReportDefinition>().Select(report => report.PrintoutId));
        var clientReport = Assert.IsType<MultipleReportDefinition>(reports.ClinicReports.Configurations[0]);
        Assert.Equal(new[] { PrintoutId.ClientReportSimple, PrintoutId.ClientReportGraphs, PrintoutId.ClientReportNumbers, PrintoutId.ClientReportFull },
            clientReport.Options.Select(option => option.PrintoutId));
        // The transfer settings report by the id the dialog leaves out while transfer settings are disabled.
        Assert.Equal(new[] { ("TransferSettingsReport", PrintoutId.ClientReportTransferSettings), ("AutoFitReport", PrintoutId.AutoFitReport),
                ("SpeechmappingReport", PrintoutId.SpeechmappingReport), ("VeriFitReport", PrintoutId.VeriFitReport), ("TechnicalData", PrintoutId.TechnicalData) },
            reports.ClinicReports.Configurations.Skip(1).Cast<SingleReportDefinition>().Select(report => (report.Id, report.PrintoutId)));
    });

    [Fact]
    public void TheUserInstructionReportShowsNoWaxFilterAndNoPictureOfAnInstrument() => WithStart(container =>
    {
        // UserInstructionReportViewModel: the wax filters of the instrument's style (none: "None"), the picture mapping of its
        // configuration (none: no picture).
        var waxFilters = Load<WaxProtectionMapping>(container, "WaxProtectionMapping").FilterTypes.Where(filter => filter.KitKey == "Style");
        var graphics = Load<InstrumentGraphicsMapping>(container, "InstrumentGraphicsMapping");

        Assert.Empty(waxFilters);
        Assert.Null(graphics.FindMapping(new HipcConfiguration { Properties = new PropertyBase[] { new StringProperty("HIPC.Style", "HIPC.Style.RIC") } }));
    });

    [Fact]
    public void TheFamilyFeaturesOverviewHasNoFeatureRows() => WithStart(container =>
    {
        Assert.Empty(Load<FamilyFeatureGroups>(container, "FamilyFeatureGroups").Groups);
        Assert.Empty(Load<FamilyFeaturesMapping>(container, "FamilyFeaturesMapping").ProductModels);
    });

    [Fact]
    public void TheInSituNoiseIndicatorCalibratesFromTheNoiseRatingSet() => WithStart(container =>
    {
        // 174's noise level indicator timer over the start's in-situ audiometry manager (233), as it calibrates on starting.
        var timer = new InSituNoiseLevelIndicatorTimer(new Lazy<IInSituAudiometryManager>(() => container.Resolve<IInSituAudiometryManager>()), () => "session", null, 100);
        InSituNoiseLevelCalibrationEventArgs calibration = null;
        timer.Calibrated += (_, args) => calibration = args;

        timer.Calibrate();

        Assert.Equal((0d, 90d, 65d, 65d), (calibration.MinimumPossibleNoiseValue, calibration.MaximumPossibleNoiseValue, calibration.MinimumNoiseValue, calibration.NoiseLevelSafeValue));
    });
}
