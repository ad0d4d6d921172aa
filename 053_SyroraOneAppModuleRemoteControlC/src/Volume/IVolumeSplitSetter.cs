using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

public interface IVolumeSplitSetter
{
    /// <summary>
    /// Sets the split state; persist tells whether the user's choice is stored.
    /// </summary>
    Task SetValue(bool isSplit, bool persist);
}
