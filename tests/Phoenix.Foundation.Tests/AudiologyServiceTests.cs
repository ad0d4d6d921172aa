using Galmeria.Phoenix.BusinessLogic;
using Syrora.AudiologyService.ProgramService;

namespace Phoenix.Foundation.Tests;

public class AudiologyServiceTests
{
    private static StringProdRegs Value(string name, string value) => new() { Name = name, Value = value };

    [Fact]
    public void ProgramServiceCarriesTheTinnitusStateOfEachProgramIntoTheProgramInfo()
    {
        var programInfo = new[] { Value("InfoTSGOnP1", "On"), Value("InfoTSGOnP2", "Off"), Value("InfoTSGOnP3", "On") };
        var prodRegs = new HIProdRegs
        {
            GeneralUnits = new[] { new ProdRegsUnit { Name = "ProgramInfo", StringValue = programInfo } },
            ProgramUnits = new[]
            {
                new ProgramProdRegs { ProgramId = ProgramId.P2, ProgramUnits = new[] { new ProdRegsUnit { Name = "TinnitusSound", StringValue = new[] { Value("SignalGeneratorOn", "On") } } } },
                new ProgramProdRegs { ProgramId = ProgramId.P3, ProgramUnits = new[] { new ProdRegsUnit { Name = "Gain", StringValue = Array.Empty<StringProdRegs>() } } },
            }
        };

        new ProgramInfoHandler().SynchronizeTinnitusState(prodRegs);

        Assert.Equal(new[] { "Off", "On", "Off" }, programInfo.Select(p => p.Value));
    }
}
