using System.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.RestoreSettingsService
{
    /// <summary>
    /// Records, per side, which programs were removed as incompatible and whether session data is
    /// used. Both properties start non-null, with empty arrays and a default Sideable.
    /// </summary>
    public class IncompatibleProgramsData : AudiologyDataContractBase<IncompatibleProgramsData>
    {
        /// <summary>
        /// Gets or sets the data used for incompatible programs, i.e. removed programs and select session settings.
        /// </summary>
        public Sideable<ProgramSetup[]> RemovedPrograms { get; set; } = new Sideable<ProgramSetup[]> { Left = System.Array.Empty<ProgramSetup>(), Right = System.Array.Empty<ProgramSetup>() };

        /// <summary>
        /// Gets or sets the data used for incompatible programs, i.e. removed programs and select session settings.
        /// </summary>
        public Sideable<bool> UsesSessionData { get; set; } = new Sideable<bool>();

        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override IncompatibleProgramsData Copy()
        {
            var data = new IncompatibleProgramsData
            {
                Id = this.Id,
            };

            // RemovedPrograms is used without a null check, so setting it to null, or making
            // either side's array null, makes Copy throw. Each ProgramSetup is copied, so the
            // arrays of the copy share no elements with the original.
            data.RemovedPrograms = RemovedPrograms.Select(x => x.Select(y => y.Copy()).ToArray());
            data.UsesSessionData = UsesSessionData?.Select(x => x);
            return data;
        }
    }
}
