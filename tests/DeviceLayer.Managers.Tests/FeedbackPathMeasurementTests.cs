using System.Globalization;
using System.Xml.Linq;
using Syrora.MpHal.FeedbackPathAnalyzerManager;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HIConnectionManager;

namespace DeviceLayer.Managers.Tests;

public class FeedbackPathMeasurementTests
{
    [Fact]
    public async Task Feedback_path_is_measured_from_the_loop_the_instrument_holds()
    {
        var host = new Host(model: Model);
        // The instrument sits in a loop of one tap (front 0.5, rear 0.25); quiet surroundings in every band.
        host.Device.FeedbackPathAnalysisAddress = 56;
        host.Device.FeedbackPathFilterAddress = 64;
        host.Device.FeedbackPath = [128, 0, 0, 0, 64, 0, 0, 0];
        host.Device.WriteRam([1, 2], 48, [30, 30, 30, 30]);
        var port = await host.ConnectAsync(ConnectionOption.Exclusive);
        // Over the wire each transfer takes its time.
        host.Medium.TransferTime = TimeSpan.FromMilliseconds(10);
        var analyzer = host.Get<IFeedbackPathAnalyzerManager>();
        var results = new List<FeedbackPathMeasuredEventArgs>();
        var statuses = new List<MeasurementStatus>();
        analyzer.FeedbackPathMeasured += (_, e) => { lock (results) { results.Add(e); } };
        analyzer.FeedbackPathStatusChanged += (_, e) => statuses.Add(e.Status);

        await analyzer.StartAsync("session", [new AnalyzerSettings { Port = port, DeviceData = Data() }]);

        // The final estimate is the loop's frequency response, flat: -6 dB front, -12 dB rear; measured in quiet surroundings it
        // is good. The analysis is off again.
        var final = results.Single(r => r.Result.FinalResult).Result;
        Assert.Equal((MeasurementStatus.Done, MeasurementQuality.Good), (statuses.Last(), final.MeasurementQuality));
        Assert.All(final.FeedbackPathEstimateFront[1], level => Assert.Equal(20 * Math.Log10(0.5), level, 3));
        Assert.All(final.FeedbackPathEstimateRear[1], level => Assert.Equal(20 * Math.Log10(0.25), level, 3));
        Assert.Equal(0, host.Device.ReadRam([1, 2], 56, 1)[0]);
    }

    /// <summary>
    /// The instrument model with what the measurement reads besides the analyzer's actions: the constants of its release
    /// package (ASTHI: the gain/MPO bands, the white noise, the open-ear gain) and the compression map effect.
    /// </summary>
    private static void Model(DeviceLayer.Engines.Tests.ModelFixture m)
    {
        m.ReleaseDocuments["ASTHI"] = new XElement("ASTHI",
            Constant("GainMPOInterfaceCenterFrequencies", [500.0, 2000.0]),
            Constant("GainMPOInterfaceCrossoverFrequencies", [250.0, 1000.0, 4000.0]),
            Constant("WhiteNoise", [[500.0, 2000.0], [60.0, 60.0]]),
            Constant("OEG0Deg", [[500.0, 2000.0], [0.0, 0.0]]));
        m.EffectsInterface = XElement.Parse("""
            <EffectsInterface>
              <Effect Name="CompressionMap" Scope="Program">
                <Parameters>
                  <Parameter Name="gainValues" Type="MatrixDouble" />
                  <Parameter Name="kneePoints" Type="MatrixDouble" />
                  <Parameter Name="maxGainValues" Type="VectorDouble" />
                  <Parameter Name="minGainValues" Type="VectorDouble" />
                </Parameters>
              </Effect>
            </EffectsInterface>
            """);
    }

    /// <summary>
    /// The fitting's device data with the prod-regs the measurement starts from: program P1's gain map (gain per band at
    /// each of the four knee-point levels), anti-feedback on, and the applied vent compensation (none).
    /// </summary>
    private static DeviceData Data() =>
        new()
        {
            // The instrument's model, release package and microphones, as the fitting software names them.
            HipcConfiguration = new Dictionary<string, object>
            {
                ["HIPC.InternalInstrumentModel"] = "HIPC.InternalInstrumentModel.Alpha",
                ["ReleasePackageVersion"] = InstrumentModel.ReleasePackageVersion,
                ["HIPC.Microphone"] = "HIPC.Microphone.Dual",
            },
            HiidSelection = new HiidData { Version = InstrumentModel.HiidVersion, Properties = new Dictionary<string, object> { ["HIID.ApplicationStagingInfo.FittedSide"] = "Left" } },
            ProdRegs = new ProdRegs
            {
                Units = [new Unit("VentCompensation") { Properties = new Dictionary<string, object> { ["AppliedNonLinear"] = new double[][] { [0, 0], [0, 0], [0, 0], [0, 0] } } }],
                Programs =
                [
                    new Program
                    {
                        ProgramSlot = "P1",
                        Units =
                        [
                            new Unit("Gain")
                            {
                                Properties = new Dictionary<string, object>
                                {
                                    ["Map"] = new double[][] { [20, 20], [20, 20], [20, 20], [20, 20] },
                                    ["KP"] = new double[] { 40, 40 },
                                    ["KpMedium"] = new double[] { 60, 60 },
                                    ["KpLoud"] = new double[] { 80, 80 },
                                    ["KpVeryLoud"] = new double[] { 100, 100 },
                                },
                            },
                            new Unit("AntiFeedback") { Properties = new Dictionary<string, object> { ["On"] = true } },
                        ],
                    },
                ],
            },
        };

    /// <summary>A constant of the constants document without dependencies (a matrix is written column by column).</summary>
    private static XElement Constant(string id, double[] vector) => Constant(id, "VectorDouble", Vector(vector), vector.Length);

    private static XElement Constant(string id, double[][] matrix) => Constant(id, "MatrixDouble",
        "[" + string.Join(",", Enumerable.Range(0, matrix[0].Length).Select(column => Vector(matrix.Select(row => row[column])))) + "]", matrix[0].Length, matrix.Length);

    private static XElement Constant(string id, string type, string text, int columns, int? rows = null) =>
        new("Constant", new XAttribute("Id", id), new XAttribute("Type", type),
            new XElement("ValueGroups", new XElement("ValueGroup", new XElement("Value", rows == null ? null : new XAttribute("Rows", rows), new XAttribute("Cols", columns), text))));

    private static string Vector(IEnumerable<double> values) => "[" + string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture))) + "]";
}
