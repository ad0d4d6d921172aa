namespace GALMERIA.RemoteAssistance.ClientInterfaces
{
    using System.Net.Http.Headers;
    using System.Threading.Tasks;

    /// <summary>
    /// Supplies the bearer header the cloud connection signs in with.
    /// </summary>
    public interface IIdentityTokenProvider
    {
        Task<AuthenticationHeaderValue> GetToken();
    }
}
