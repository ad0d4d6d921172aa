/*
 * Disposable upgrade contract: a Boolean info query with an out parameter, then an async upgrade
 * taking a callback handler.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

public interface IMediumUpgrade : IDisposable
{
    bool GetMediumUpgradeInfo(out MediumUpgradeInfo mediumUpgradeInfo);

    Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler);
}
