using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Phoenix.UI.Tests;

/// <summary>
/// The UI data (174 TrimmerBasedHierarchicalUIData, TrimmerBasedVolumeData, tinnitus) read the parts of a trimmer path
/// under other key names (Program, TrimmerName, TrimmerId, Device); each must read the same part as the key it stands for.
/// </summary>
public class TrimmerPathPartTests
{
    [Fact]
    public void Other_key_names_read_the_same_parts_of_a_path()
    {
        var path = TrimmerPath.Create(SystemPart.Processor, StrictSide.Left, ProgramSlot.Prime, "Tinnitus", "OverallVolume");

        Assert.NotNull(TrimmerPath.GetPart(path, TrimmerPathKey.Program));
        Assert.Equal(TrimmerPath.GetPart(path, TrimmerPathKey.ProgramSlot), TrimmerPath.GetPart(path, TrimmerPathKey.Program));
        Assert.Equal("OverallVolume", path.GetPart(TrimmerPathKey.TrimmerName));
        Assert.Equal("Tinnitus", path.GetPart(TrimmerPathKey.TrimmerId));
        Assert.Equal("Left", path.GetPart(TrimmerPathKey.Device));
        Assert.Equal("*", TrimmerPath.GetPart(TrimmerPath.Create(SystemPart.Processor, null, ProgramSlot.Prime, "Tinnitus"), TrimmerPathKey.Name));
    }
}
