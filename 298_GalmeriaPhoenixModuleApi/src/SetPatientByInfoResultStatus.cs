/*
 * PatientNotFound equals Error (1), so the two cannot be told apart.
 */
namespace Galmeria.Phoenix.ModuleApi
{
    public enum SetPatientByInfoResultStatus : int
    {
        Ok = 0,
        Error = 1,
        Success = Ok,
        PatientNotFound = Error
    }
}
