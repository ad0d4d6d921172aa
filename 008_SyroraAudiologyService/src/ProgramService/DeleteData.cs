using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.ProgramService
{
    /// <summary>
    /// Carries only the inherited Id. The program slot is passed separately to
    /// IProgramService.Delete.
    /// </summary>
    public class DeleteData : AudiologyDataContractBase<DeleteData>
    {
        /// <summary>
        /// Return full copy, including several pointer type data.
        /// </summary>
        /// <returns></returns>
        public override DeleteData Copy() => new DeleteData
        {
            Id = this.Id,
        };
    }
}
