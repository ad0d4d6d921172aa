/*
 * Stands in for keyboard tracking: it never reports the keyboard as visible and never emits
 * changes.
 */
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using System;
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.MobileDevice.Android
{
    public class EmptyKeyboardTracker : IKeyboardTracker
    {
        public bool IsKeyboardVisible => false;

        public IObservable<bool> KeyboardVisibilityChanges => Observable.Empty<bool>();
    }
}
