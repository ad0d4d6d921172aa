/*
 * Supplies the application brand and customer names as read-only strings.
 */
namespace Syrora.MpConfig
{
    public interface IBrandInfoProvider
    {
        string ApplicationBrand { get; }

        string Customer { get; }
    }
}
