/*
 * Stores two sound-booster bottom-sheet flags in app preferences: whether the sheet is enabled,
 * and whether it was already shown. One reader-writer lock guards both flags. Setters take the
 * write lock and getters take the read lock, so reads can overlap while each write runs alone.
 * Every method releases its lock in finally, even if the preferences call throws.
 */
using System.Threading;
using Syrora.OneApp.Lib.Storage.Contracts.AppPreferences;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

internal sealed class SoundBoosterAccessingPreferences : ISoundBoosterAccessingPreferences
{
    /// <summary>
    /// These are the preference keys. Changing either string leaves earlier saved values unread,
    /// and the getters fall back to their defaults.
    /// </summary>
    private const string SoundBoosterBottomSheetVisibilitySettings = "SoundBoosterBottomSheetVisibilitySettings";
    private const string SoundBoosterBottomSheetWasShownAlreadySettings = "SoundBoosterBottomSheetWasShownAlreadySettings";

    private readonly IPreferencesWrapper _preferences;
    private readonly ReaderWriterLockSlim _readerWriterLock;

    public SoundBoosterAccessingPreferences(IPreferencesWrapper preferences)
    {
        _preferences = preferences;
        _readerWriterLock = new ReaderWriterLockSlim();
    }

    /// <inheritdoc />
    public void SetBottomSheetEnabled(bool isEnabled)
    {
        _readerWriterLock.EnterWriteLock();
        try
        {
            _preferences.Set(SoundBoosterBottomSheetVisibilitySettings, isEnabled);
        }
        finally
        {
            _readerWriterLock.ExitWriteLock();
        }
    }

    /// <inheritdoc />
    public bool IsBottomSheetEnabled()
    {
        _readerWriterLock.EnterReadLock();
        try
        {
            // The default is true, so the sheet counts as enabled until
            // SetBottomSheetEnabled(false) has been stored.
            return _preferences.Get(SoundBoosterBottomSheetVisibilitySettings, true);
        }
        finally
        {
            _readerWriterLock.ExitReadLock();
        }
    }

    /// <inheritdoc />
    public void SetWasBottomSheetShownBefore()
    {
        _readerWriterLock.EnterWriteLock();
        try
        {
            _preferences.Set(SoundBoosterBottomSheetWasShownAlreadySettings, true);
        }
        finally
        {
            _readerWriterLock.ExitWriteLock();
        }
    }

    /// <inheritdoc />
    public bool GetWasBottomSheetShownBefore()
    {
        _readerWriterLock.EnterReadLock();
        try
        {
            // The default is false, and SetWasBottomSheetShownBefore only ever writes true, so
            // once set the flag stays set.
            return _preferences.Get(SoundBoosterBottomSheetWasShownAlreadySettings, false);
        }
        finally
        {
            _readerWriterLock.ExitReadLock();
        }
    }
}
