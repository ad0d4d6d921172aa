/*
 * Creates IMediumUpgrade instances, which are disposable, from no arguments.
 */
namespace Syrora.MpHal.MediumService.Common;

public interface IMediumUpgradeFactory
{
    IMediumUpgrade Create();
}
