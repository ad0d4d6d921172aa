namespace Galmeria.Phoenix.CommonUI.Shell;

/// <summary>
/// Provides configuration that dictates the bevaviour of the application
/// that shouldn't change even if configuration files are changed, 
/// edited or possibly corrupted
/// </summary>
public interface IAppConfiguration
{
    /// <summary>
    /// Name of the market that the application supports
    /// </summary>
    string MarketName { get; }

    /// <summary>
    /// Name of the brand the application supports 
    /// </summary>
    string BrandName { get; }

    /// <summary>
    /// Customer for whom the application is configured
    /// </summary>
    string Customer { get; }

    /// <summary>
    /// Set the default locale for the application, as long as it is among the locales
    /// supported by the application
    /// </summary>
    string DefaultLocale { get; }

    /// <summary>
    /// Set the "movie" to be used for the installation of the application.
    /// </summary>
    string InstallationMediaType { get; }

    /// <summary>
    /// Sets the application locale
    /// </summary>
    /// <param name="localeId">Id of the locale to set. If the locale is not supported by the appication
    /// it is ignored</param>
    void SetLocale(string localeId);
}
