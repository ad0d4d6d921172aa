/*
 * Lets a view hold a settable ChangeDeviceVm, so its view model can be assigned from outside.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Syrora.SoundStudio.UI.Services;

using Syrora.SoundStudio.UI.Containers;

namespace Syrora.SoundStudio.UI
{
    public interface IChangeDeviceHost
    {
        ChangeDeviceVm ChangeDeviceVm { get; set; }

    }
}
