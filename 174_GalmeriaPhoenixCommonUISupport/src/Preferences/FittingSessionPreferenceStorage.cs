using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    /// <summary>
    /// IPreferenceStorage implementation that has no backing store outside the module, making this
    /// class suitable for storing preferences specific to a fitting session when dependency injection
    /// may make it difficult to garantuee that the preference storage is disposed when the session ends.
    /// </summary>
    [Export(typeof(IPreferenceStorage), typeof(IPhoenixModule), IsSingleton = true)]
    class FittingSessionPreferenceStorage : Module, IPreferenceStorage
    {
        /// <summary>
        /// Session scope means these values are never written outside this in-memory dictionary.
        /// </summary>
        public StorageScope StorageScope { get { return StorageScope.Session; } }

        /// <summary>
        /// Keyed by the full preference path, so category and element together form one entry; a
        /// later save to the same path replaces the earlier value.
        /// </summary>
        private readonly Dictionary<string, object> storage = new Dictionary<string, object>();

        private readonly Lazy<IFittingSupport> fittingSupport;

        [ImportingConstructor]
        public FittingSessionPreferenceStorage(IModuleSupport moduleSupport, Lazy<IFittingSupport> fittingSupport)
            : base(moduleSupport)
        {
            this.fittingSupport = fittingSupport;
        }

        public override void Initialize()
        {
            // Both handlers run on the main thread, which keeps Clear from interleaving with reads
            // and writes made from the UI.
            SubscribeToEvent<FittingContextChangedEvent>(OnFittingContextChanged, EventThread.MainThread);
            SubscribeToEvent<SessionClosedEvent>(OnSessionClosed, EventThread.MainThread);
        }

        public bool TryLoadValue<T>(PreferencePath path, out T value)
        {
            object boxedValue;
            if (storage.TryGetValue(path.FullPath, out boxedValue))
            {
                // The cast throws InvalidCastException if the caller asks for a type other than
                // the one that was saved under this path.
                value = (T)boxedValue;
                return true;
            }
            // An absent path yields default(T) and false, so callers can fall back to another
            // source.
            value = default(T);
            return false;
        }

        public void SaveValue<T>(PreferencePath path, T value)
        {
            storage[path.FullPath] = value;
        }

        public void Commit()
        {
            // No actual backing store to commit to.
        }

        public void RegisterType(Type type)
        {
            // No actual serialization is required.
        }

        void OnFittingContextChanged(FittingContextChangedEvent e)
        {
            // Any change of fitting context discards every session value, whatever the session id.
            storage.Clear();
        }

        void OnSessionClosed(SessionClosedEvent e)
        {
            // Remove fitting-specific preferences when the session has been closed and has been replaced with another session. 
            if (e.FittingSessionId == fittingSupport.Value.SessionId)
            {
                // Only a close of the session currently held by fitting support clears the values;
                // closing some other session leaves them in place.
                storage.Clear();
            }
        }
    }
}
