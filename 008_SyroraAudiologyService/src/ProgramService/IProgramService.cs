using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.ProgramService
{
    public interface IProgramService
    {
        /// <summary>
        /// Deletes the instruction of a program as well as all references to the program
        /// </summary>
        /// <param name="data"> The data conatining the information needed, to identify program to be deleted.</param>
        /// <param name="slotId">Program slot where the prgoram to be deleted is located.</param>
        /// <returns>A boolean indicating if the program could be deleted.</returns>
        bool Delete(DeleteData data, ProgramSlot slotId);
    }
}
