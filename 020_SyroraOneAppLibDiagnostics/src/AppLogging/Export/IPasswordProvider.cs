/*
 * Creates a random password of the requested number of characters.
 */
namespace Syrora.OneApp.Lib.Diagnostics.AppLogging.Export;

public interface IPasswordProvider
{
    string GeneratePassword(int length);
}
