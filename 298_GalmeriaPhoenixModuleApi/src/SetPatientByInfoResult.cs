/*
 * Outcome of SetPatientByInfo; PatientId is nullable, so it may be absent.
 */
namespace Galmeria.Phoenix.ModuleApi
{
    public class SetPatientByInfoResult
    {
        public SetPatientByInfoResultStatus Status { get; set; }
        public int? PatientId { get; set; }
    }
}
