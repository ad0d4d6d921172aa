/*
 * Checks that the composed acoustical transformation turns a free-field aided gain into insertion
 * gain by subtracting the client's measured real-ear unaided gain, band by band. The test composes
 * the prescription services with a single acoustical model document. It then builds three inputs:
 * a left-ear patient with a manually measured REUG, a field simulation environment carrying an
 * instrument key, and an aided transfer function. It asks the transformation for the insertion
 * function and compares its values with the expected differences.
 */
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Microsoft.Extensions.DependencyInjection;
using Syrora.AudiologyService;

namespace Phoenix.BusinessLogic.Tests;

public class AcousticalTransformationJobTests
{
    /// <summary>
    /// The acoustical model document in its plainest working form: every instrument uses one free-field model whose
    /// unaided gain is the client's real-ear unaided gain.
    /// </summary>
    private static readonly XElement AcousticalModelDocument = XElement.Parse(
        "<AcousticalModel><ConcreteAcousticalModelSelection><InstrumentFilters>" +
        "<InstrumentFilter ProductModelPattern='.*' ConcreteModelName='Plain'/></InstrumentFilters></ConcreteAcousticalModelSelection>" +
        "<ConcreteAcousticalModel Name='Plain' SimulationEnvironmentType='Field'><TransferFunctionProviders>" +
        "<ClinicalPatientTransferFunctionProvider><TransferFunction Name='REUG'><Source Data='REUG'/></TransferFunction></ClinicalPatientTransferFunctionProvider>" +
        "</TransferFunctionProviders><UnaidedGain><TransferFunction Name='REUG'/></UnaidedGain></ConcreteAcousticalModel></AcousticalModel>");

    [Fact]
    public void AidedGainConvertsToInsertionGainOverTheClientsRealEarUnaidedGain()
    {
        // The third argument maps (component, document) names to XML, and only the acoustical
        // model is given, so the transformation takes its model from AcousticalModelDocument. The
        // string-array dictionary is empty.
        using var provider = PrescriptionComposition.Compose(new XElement("ProdRegs"), new Dictionary<string, string[]>(),
            new Dictionary<(string, string), XElement>
            {
                [("AcousticalTransformation", "AcousticalModel")] = AcousticalModelDocument,
            },
            _ => { });
        // The REUG and the aided gain share these four frequencies, so each aided value lines up
        // with the REUG value at the same position.
        var frequencies = new double[] { 500, 1000, 2000, 4000 };
        // Only the left ear has real-ear data, which matches the environment's Side of Left, so
        // the REUG source in the model document finds a measurement.
        var patient = new ClinicalPatientData
        {
            AgeInMonths = 600,
            Gender = GenderId.Male,
            RealEarData = new Sideable<RealEarData>
            {
                Left = new RealEarData
                {
                    DataOriginREUG = RealEarDataOrigin.ManualMeasurement,
                    FreeFieldAngle = FreeFieldAngle.Zero,
                    MeasuredREUG = new Spectrum { Frequencies = frequencies, Values = new double[] { 2, 3, 12, 14 } },
                },
            },
        };
        // EnvironmentType Field agrees with the model's SimulationEnvironmentType='Field'. The
        // filter pattern '.*' matches any HIPC.ProductModel, so Model1 selects the 'Plain' model.
        var env = new SimulationEnvironment
        {
            Side = StrictSide.Left,
            EnvironmentType = SimulationEnvironmentType.Field,
            FittingRationaleName = "FVM.FittingRationale.NALNL2",
            InstrumentKey = new HipcConfiguration { Properties = new PropertyBase[]
            {
                new StringProperty { Name = "HIPC.InternalInstrumentModel", Value = ProductModels.InternalInstrumentModel },
                new StringProperty { Name = "HIPC.ProductModel", Value = "HIPC.ProductModel.Model1" },
                new VersionProperty { Name = "ReleasePackageVersion", Value = ProductModels.ReleasePackageVersion },
            } },
        };
        var aided = new AcousticalTransferFunction
        {
            Name = AcousticalTransferFunctionName.Aided,
            EnvironmentType = SimulationEnvironmentType.Field,
            Unit = AcousticalUnit.Decibel,
            Values = new PhaseSpectrum(new Spectrum { Frequencies = frequencies, Values = new double[] { 20, 25, 30, 30 } }),
        };

        var insertion = provider.GetRequiredService<IAcousticalTransformation>().ConvertGain(env, patient, new[] { aided }, AcousticalTransferFunctionName.Insertion);

        // Aided minus REUG at each frequency: 20−2=18, 25−3=22, 30−12=18, 30−14=16.
        Assert.Equal(new double[] { 18, 22, 18, 16 }, insertion.Single().Values.Values);
    }
}
