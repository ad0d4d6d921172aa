using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    /// <summary>
    /// Input for finding which source programs the destination instrument cannot support.
    /// </summary>
    public class ProgramsData : AudiologyDataContractBase<ProgramsData>
    {
        /// <summary>
        /// Gets or sets the source instrument to analyzed for compatibility
        /// </summary>
        public ProgramSetup[] SourceProgramSetups { get; set; }

        /// <summary>
        /// Gets or sets the destination instrument to analyzed for compatibility
        /// </summary>
        public HearingDeviceConfiguration DestinationInstrument { get; set; }

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override ProgramsData Copy()
        => new ProgramsData
        {
            Id = this.Id,
            SourceProgramSetups = SourceProgramSetups.Select(x => x.Copy()).ToArray(),
            DestinationInstrument = HearingDeviceConfiguration.Create(DestinationInstrument.Properties.ToArray()),
        };
    }
}
