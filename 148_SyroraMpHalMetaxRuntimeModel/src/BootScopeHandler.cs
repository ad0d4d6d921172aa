namespace Syrora.MpHal.MetaxRuntimeModel
{
    using System;

    /// <summary>
    /// Defines the <see cref="BootScopeHandler" />.
    /// </summary>
    internal class BootScopeHandler : IDisposable
    {
        /// <summary>
        /// Restored on Dispose; only the first value seen by SetBootScope is kept, so nested or
        /// repeated calls still restore the value held before the first change.
        /// </summary>
        private readonly IVariable bootScopePointer;
        private string originalValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="BootScopeHandler"/> class.
        /// </summary>
        /// <param name="container">The container<see cref="IMemoryMapContainer"/>.</param>
        /// <param name="nvRam">The nvRam<see cref="bool"/>.</param>
        public BootScopeHandler(IMemoryMapContainer container, bool nvRam = true)
        {
            // With nvRam true the pointer comes from the General scope's "Fixed" record instance,
            // otherwise from the General scope definition itself; the chosen control vector is
            // assumed to have a pointer.
            IControlVector boot = nvRam ? container.Scope[ScopeTypes.General, "Fixed"].ControlVector : container.Scope[ScopeTypes.General].ControlVector;
            this.bootScopePointer = boot.Pointer.PointerVariable;
            this.originalValue = null;
        }

        /// <summary>
        /// The Dispose.
        /// </summary>
        public void Dispose()
        {
            // Null means SetBootScope never changed the pointer, so nothing is written back and an
            // unset pointer stays unset.
            if (this.originalValue != null)
            {
                this.bootScopePointer.SetEnumValue(this.originalValue, Array.Empty<int>());
            }
        }

        /// <summary>
        /// The SetBootScope.
        /// </summary>
        /// <param name="bootScopeRecord">The bootScopeRecord<see cref="string"/>.</param>
        internal void SetBootScope(string bootScopeRecord)
        {
            // An unset pointer is left alone and no original is captured, so Dispose will not
            // write anything either.
            if (!this.bootScopePointer.HasValue())
            {
                return;
            }

            // Captures the value only on the first change, so later calls cannot overwrite what
            // Dispose restores.
            if (this.originalValue == null)
            {
                this.originalValue = this.bootScopePointer.ToEnumValue(Array.Empty<int>());
            }

            this.bootScopePointer.SetEnumValue(bootScopeRecord, Array.Empty<int>());
        }
    }
}
