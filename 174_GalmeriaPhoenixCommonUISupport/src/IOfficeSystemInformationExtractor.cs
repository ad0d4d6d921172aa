/*
 * Produces the office system information in a single call.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IOfficeSystemInformationExtractor
{
    OfficeSystemInformation GetOfficeSystemInformation();
}
