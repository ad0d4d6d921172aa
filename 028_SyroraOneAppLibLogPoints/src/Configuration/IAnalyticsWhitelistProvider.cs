/*
 * Declares an asynchronous source of name and version pairs that make up the analytics whitelist.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.LogPoints.Configuration;

public interface IAnalyticsWhitelistProvider
{
    Task<IEnumerable<(string, Version)>> GetAnalyticsWhitelist();
}
