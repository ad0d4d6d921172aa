/*
 * Disposable controller factory that can also asynchronously release a given controller.
 */
using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

public interface IReleasableMediumControllerFactory : IMediumControllerFactory, IDisposable
{
    Task ReleaseAsync(IMediumController mediumController);
}
