/*
 * Declares a module contract with a single Initialize step, and a version contract that exposes
 * several version strings, a split market version and an expiry date with its presence flag.
 */
using System;

namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface IPhoenixModule
    {
        void Initialize();
    }

    public interface IPhoenixVersion
    {
        string Version { get; }
        string PatchVersion { get; }
        string MarketVersion { get; }
        string[] ShortMarketVersionSplit {get;}
        string TitleMarketVersion { get; }
        DateTime ExpiryDate { get; }
        bool HasExpiryDate { get; }

    }

}
