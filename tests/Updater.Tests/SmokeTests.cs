using Galmeria.Genesis.SoftwareUpdater.Common;
using Xunit;
public class SmokeTests { [Fact] public void ConfigRead() { Assert.Equal("/tmp/Updater.Tests/data/FittingData", Config.FittingDataDir()); } }
