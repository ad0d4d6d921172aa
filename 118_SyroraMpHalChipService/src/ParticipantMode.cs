/*
 * Two participant modes; HcpHost is an alias equal to Hcp (0).
 */
namespace Syrora.MpHal.ChipService
{
    public enum ParticipantMode
    {
        Hcp,
        EndUser,
        HcpHost = Hcp,
    }
}
