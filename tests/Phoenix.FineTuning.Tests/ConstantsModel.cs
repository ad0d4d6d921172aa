using Syrora.MpConfig;

namespace Phoenix.FineTuning.Tests;

/// <summary>
/// The product constants the tests' instruments have: a key-to-value table, the same for every
/// instrument (the program reads them from the installed configuration model).
/// </summary>
internal sealed class ConstantsModel : IQueryConstantsModel
{
    private readonly Dictionary<string, object> constants;

    public ConstantsModel(Dictionary<string, object> constants)
    {
        this.constants = constants;
    }

    public T GetConstant<T>(string key, HearingDeviceConfiguration instrument) =>
        TryGetConstant<T>(key, instrument, out var value) ? value : throw new KeyNotFoundException(key);

    public T GetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates) => GetConstant<T>(key, instrument);

    public T GetConstant<T>(string key, HearingDeviceConfiguration instrument, string effectName, string effectState) => GetConstant<T>(key, instrument);

    public bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, out T constant)
    {
        if (constants.TryGetValue(key, out var value) && value is T typed)
        {
            constant = typed;
            return true;
        }

        constant = default;
        return false;
    }

    public bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, SelectionGate[] selectionGates, out T constant) => TryGetConstant(key, instrument, out constant);

    public bool TryGetConstant<T>(string key, HearingDeviceConfiguration instrument, string effectName, string effectState, out T constant) => TryGetConstant(key, instrument, out constant);

    public T GetSelectionFrame<T>(string key, HearingDeviceConfiguration instrument) => GetConstant<T>(key, instrument);

    public bool TryGetSelectionFrame<T>(string key, HearingDeviceConfiguration instrument, out T selectionFrame) => TryGetConstant(key, instrument, out selectionFrame);
}
