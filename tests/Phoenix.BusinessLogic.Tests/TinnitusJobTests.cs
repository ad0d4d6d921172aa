/*
 * Checks how the tinnitus engine raises one ear's upper volume-control limit. Each ear holds one
 * P1 program whose TinnitusVolume unit carries equal local and global max limits: left -6 and
 * right -4. Raising the left to 0 is expected to set both left limits and the right global limit
 * to 0, while the right local limit stays at -4.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TinnitusEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class TinnitusJobTests
{
    /// <summary>
    /// The assertions index ProgramUnits[0].ProgramUnits[0], so TinnitusVolume must stay the first
    /// unit of the first program.
    /// </summary>
    private static ProgramProdRegs TinnitusProgram(double localMax) => new()
    {
        ProgramId = ProgramId.P1,
        ProgramUnits = new[]
        {
            new ProdRegsUnit
            {
                Name = "TinnitusVolume",
                DoubleValue = new[]
                {
                    new DoubleProdRegs { Name = "VolumeControlMaxLimitLocal", Value = localMax },
                    new DoubleProdRegs { Name = "VolumeControlMaxLimitGlobal", Value = localMax },
                },
            },
        },
    };

    [Fact]
    public void RaisingOneEarsTinnitusVolumeLimitRaisesTheBinauralLimitOfBothEars()
    {
        using var provider = PrescriptionComposition.Compose(new System.Xml.Linq.XElement("ProdRegs"), new Dictionary<string, string[]>(),
            _ => { });
        var prodRegs = new SystemProdRegs
        {
            HIProdRegs = new Sideable<HIProdRegs>
            {
                Left = new HIProdRegs { ProgramUnits = new[] { TinnitusProgram(-6) } },
                Right = new HIProdRegs { ProgramUnits = new[] { TinnitusProgram(-4) } },
            },
        };

        // The engine changes prodRegs in place, and the assertions read it afterwards. Only the
        // left per-side result is checked.
        var updated = provider.GetRequiredService<ITinnitusEngine>().AdjustUpperVCLimit(prodRegs, StrictSide.Left, ProgramId.P1, 0);

        Assert.True(updated.Left);
        var left = prodRegs.HIProdRegs.Left.ProgramUnits[0].ProgramUnits[0].DoubleValue;
        var right = prodRegs.HIProdRegs.Right.ProgramUnits[0].ProgramUnits[0].DoubleValue;
        Assert.Equal(0, left.Single(p => p.Name == "VolumeControlMaxLimitLocal").Value);
        Assert.Equal(0, left.Single(p => p.Name == "VolumeControlMaxLimitGlobal").Value);
        Assert.Equal(0, right.Single(p => p.Name == "VolumeControlMaxLimitGlobal").Value);
        // The right local limit keeps its own -4, so only the global limit is binaural.
        Assert.Equal(-4, right.Single(p => p.Name == "VolumeControlMaxLimitLocal").Value);
    }
}
