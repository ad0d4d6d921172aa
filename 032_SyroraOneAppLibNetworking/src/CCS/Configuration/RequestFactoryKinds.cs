namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

/// <summary>
/// Requests in the UI language with the user's country.
/// </summary>
internal interface IDefaultRequestFactory : ICcsRequestFactory
{
}

/// <summary>
/// Requests in the language without region and without a country, as the data location is not
/// known yet.
/// </summary>
internal interface IDataLocationRequestFactory : ICcsRequestFactory
{
}

/// <summary>
/// Requests in the UI language with the device's country, before the user has signed in.
/// </summary>
internal interface ISignInRequestFactory : ICcsRequestFactory
{
}
